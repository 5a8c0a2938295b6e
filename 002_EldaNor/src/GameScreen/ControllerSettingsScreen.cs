/*
 * A menu screen for choosing Y-axis inversion and look sensitivity. Init must run after the public
 * textures and fonts are assigned. It lays out the window, menu rows and A-button hint, copies the
 * current settings into local indexes, installs a new Input as the game's IInputService, and loads
 * sounds and art. The first Update creates an InputListener with this screen as its observer. The
 * stick, D-pad and button methods move the indexes and queue sounds. Only A on the Exit row writes
 * the indexes back to the screen manager and returns to PauseScreen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Integrity.Screen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Integrity.Component;
using Integrity.Work;
namespace EldaNor.GameScreen
{
    public class ControllerSettingsScreen : Screen, InputObserver
    {
        public PauseScreen PauseScreen;

        public Texture2D TitleTexture;
        public SpriteFont Font24pt;
        public SpriteFont Font18pt;
        public SpriteFont Font14pt;
        public Texture2D BButtonTexture;
        public Texture2D AButtonTexture;
        private Texture2D borderTexture;

        IInputService oldInputService;
        private IInputService inputService;
        private InputListener inputListener;


        private Rectangle windowRec;

        private Rectangle aButtonRec;

        private Rectangle bButtonRec;

        private Vector2 backPos;

        private Vector2 selectPos;

        private SpriteBatch spriteBatch;

        private IScreenManagerService screenManagerService;


        private WorkEventSoundPlay backSound;
        private WorkEventSoundPlay nextMenuSound;
        private WorkEventSoundPlay selectSound;

        Texture2D shadowTexture;

        //List of all the items in the menu.
        private List<string> menuItems;
        //Current menu item the user has selected.
        private int menuItemIndex;
        //Position of the first item in the menu.
        private Vector2 menuPos;
        //Position of the label of the settings.
        private Vector2 settingsLabelPos;

        //Previous direction pad of the user last call.
        GamePadDPad prevDPad;
        /// <summary>
        /// Holds the previous stick value, so a stick move acts only on the call where a direction
        /// is first entered; holding the stick does not repeat.
        /// </summary>
        private Vector2 prevLeftStick = Vector2.Zero;

        //Vector for the y-axis
        private Vector2 yAxisPos;
        //List of seetting for the y-axis
        private List<string> yAxisMenu;
        //Current y-axis the user has choosen.
        private int yAxisIndex;

        //Vector for the sensitivity
        private Vector2 sensitivityPos;
        //List of setting for the sensitivity
        private List<string> sensitivityMenu;
        //Current sensitivity the user has choosen.
        private int sensitivityIndex;        


        public ControllerSettingsScreen(Game g)
            : base(g)
        {
            // Read in the constructor, before Init replaces the IInputService.
            oldInputService = (IInputService)g.Services.GetService(typeof(IInputService));
        }

        public void Init()
        {            
            Vector2 acceptSize;
            

            // The window takes the title texture's size at the top-left corner; Draw stretches
            // both the shadow and the border into it.
            windowRec.Width = TitleTexture.Width;
            windowRec.Height = TitleTexture.Height;
            windowRec.X = 0;
            windowRec.Y = 0;

            settingsLabelPos.X = Game.GraphicsDevice.Viewport.TitleSafeArea.X + 40;
            settingsLabelPos.Y = Game.GraphicsDevice.Viewport.TitleSafeArea.Y + 70;

            menuItems = new List<string>();            
            menuItems.Add("Y-Axis");
            menuItems.Add("Look Sensitivity");
            menuItems.Add("Exit");

            menuItemIndex = 0;
            menuPos.X = Game.GraphicsDevice.Viewport.TitleSafeArea.X + 40;
            menuPos.Y =  Game.GraphicsDevice.Viewport.TitleSafeArea.Y + 150;

            aButtonRec.Width = AButtonTexture.Width / 3;
            aButtonRec.Height = AButtonTexture.Height / 3;
            aButtonRec.X = Game.GraphicsDevice.Viewport.TitleSafeArea.X + 15;
            // The A button sits at the bottom of the title-safe area, less its height and a
            // 15-pixel margin: safe Y 36, Height 648 and a 30-pixel button give Y = 639.
            aButtonRec.Y = Game.GraphicsDevice.Viewport.TitleSafeArea.Height + Game.GraphicsDevice.Viewport.TitleSafeArea.Y - aButtonRec.Height - 15;

            selectPos.X = aButtonRec.X + aButtonRec.Width + 3;
            selectPos.Y = aButtonRec.Y - 3;
            

            bButtonRec.Width = BButtonTexture.Width / 3;
            bButtonRec.Height = BButtonTexture.Height / 3;
            acceptSize = Font14pt.MeasureString("Accept");
            bButtonRec.X = (int)(selectPos.X + acceptSize.X + 15);
            bButtonRec.Y = aButtonRec.Y;

            backPos.X = bButtonRec.X + bButtonRec.Width + 3;
            backPos.Y = bButtonRec.Y - 3;
            


            screenManagerService = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));

            yAxisIndex = 0;
            // Index 0 means Normal and 1 means Inverted, the order of yAxisMenu below.
            if (screenManagerService.YAxisInverted) yAxisIndex = 1;

            
            yAxisMenu = new List<string>();
            yAxisMenu.Add("Normal");
            yAxisMenu.Add("Inverted");            
            yAxisPos.Y = menuPos.Y;
            // The value labels sit 400 pixels right of the menu. The Y-axis value is on the first
            // row and sensitivity 50 pixels lower, matching the 50-pixel row step in Draw.
            yAxisPos.X = menuPos.X + 400;
            


            // Low and Medium map to 0 and 1, and any other value maps to 2, the order of
            // sensitivityMenu. AButtonPress reverses the same mapping.
            if (screenManagerService.ControllerSensitivity == ControllerSensitivity.Low) sensitivityIndex = 0;
            else if (screenManagerService.ControllerSensitivity == ControllerSensitivity.Medium) sensitivityIndex = 1;
            else sensitivityIndex = 2;

            sensitivityMenu = new List<string>();
            sensitivityMenu.Add("Low");
            sensitivityMenu.Add("Medium");
            sensitivityMenu.Add("High");            
            sensitivityPos.Y = menuPos.Y + 50;
            sensitivityPos.X = menuPos.X + 400;

            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            
            

            // A fresh Input replaces the game-wide IInputService, so later lookups of the service,
            // including the one in Update, return this instance. It is also added to the screen as
            // a child.
            Input input = new Input(Game);
            input.Initialize(new IntegrityDescription());
            Game.Services.RemoveService(typeof(IInputService));
            Game.Services.AddService(typeof(IInputService), input);
            base.Add(input);


            IAudioEngineService audioEngineService = (IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService));

            selectSound = new WorkEventSoundPlay();
            selectSound.SoundBank = audioEngineService.SoundBank;
            selectSound.SoundName = "Select";
            // All three sounds share the audio engine's sound bank and go on the normal worker
            // queue whenever AddToQueue is called.
            selectSound.AddToWorkQueueMethod = Worker.AddNormal;

            backSound = new WorkEventSoundPlay();
            backSound.SoundBank = audioEngineService.SoundBank;
            backSound.SoundName = "Back";
            backSound.AddToWorkQueueMethod = Worker.AddNormal;

            nextMenuSound = new WorkEventSoundPlay();
            nextMenuSound.SoundBank = audioEngineService.SoundBank;
            nextMenuSound.SoundName = "Next Menu";
            nextMenuSound.AddToWorkQueueMethod = Worker.AddNormal;

            borderTexture = Game.Content.Load<Texture2D>("Border");

            shadowTexture = Game.Content.Load<Texture2D>("DarkBox");


        }

        public override void Update()
        {
            base.Update();

            // The listener is created on the first Update, not in Init. Once Init has run, this
            // lookup returns the Input that Init installed, which the callbacks below read.
            if (this.inputListener == null)
            {
                inputService = (IInputService)Game.Services.GetService(typeof(IInputService));
                this.inputListener = new InputListener(this.Game, this);
                this.Add(inputListener);
            }
        }

        public override void Draw()
        {
            base.Draw();

            float menuY;
            
            // Rows are drawn 50 pixels apart from menuPos: white for the selected row, gray for
            // the others.
            menuY = menuPos.Y;
            spriteBatch.Begin();
            spriteBatch.Draw(shadowTexture, windowRec, Color.White);
            spriteBatch.Draw(borderTexture, windowRec, Color.White);
            

            spriteBatch.DrawString(Font24pt, "Controller Settings", settingsLabelPos, Color.White);
            for (int i = 0; i < menuItems.Count; i++)
            {
                if (i == menuItemIndex)
                {
                    spriteBatch.DrawString(Font18pt, menuItems[i], new Vector2(menuPos.X, menuY), Color.White);
                }
                else
                {
                    spriteBatch.DrawString(Font18pt, menuItems[i], new Vector2(menuPos.X, menuY), Color.Gray);
                }
                menuY += 50;
            }

            // A value label is white only while its own row is selected; on the Exit row both are
            // gray.
            if (menuItemIndex == 0)
            {
                spriteBatch.DrawString(Font18pt, yAxisMenu[yAxisIndex], yAxisPos, Color.White);    
                spriteBatch.DrawString(Font18pt, sensitivityMenu[sensitivityIndex], sensitivityPos, Color.Gray);    
            }
            else if (menuItemIndex == 1)
            {
                spriteBatch.DrawString(Font18pt, yAxisMenu[yAxisIndex], yAxisPos, Color.Gray);
                spriteBatch.DrawString(Font18pt, sensitivityMenu[sensitivityIndex], sensitivityPos, Color.White);  
            }
            else
            {
                spriteBatch.DrawString(Font18pt, yAxisMenu[yAxisIndex], yAxisPos, Color.Gray);
                spriteBatch.DrawString(Font18pt, sensitivityMenu[sensitivityIndex], sensitivityPos, Color.Gray);  
            }

            spriteBatch.Draw(AButtonTexture, aButtonRec, Color.White);
            spriteBatch.DrawString(Font14pt, "Select", selectPos, Color.White);

            spriteBatch.End();
        }

        /// <summary>
        /// Wraps around: moving down from Exit (2) returns to Y-Axis (0).
        /// </summary>
        private void IncrementIndex()
        {           
            nextMenuSound.AddToQueue();

            menuItemIndex++;
            if (menuItemIndex >= menuItems.Count) menuItemIndex = 0;
        }

        /// <summary>
        /// Wraps around: moving up from Y-Axis (0) goes to Exit (Count - 1 = 2).
        /// </summary>
        private void DecrementIndex()
        {
            nextMenuSound.AddToQueue();
            menuItemIndex--;
            if (menuItemIndex < 0) menuItemIndex = menuItems.Count - 1;

        }

        /// <summary>
        /// With two entries, increment and decrement both toggle between Normal and Inverted.
        /// </summary>
        private void IncrementYAxis()
        {
            nextMenuSound.AddToQueue();
            yAxisIndex++;
            if (yAxisIndex >= yAxisMenu.Count) yAxisIndex = 0;
        }

        private void DecrementYAxis()
        {
            nextMenuSound.AddToQueue();
            yAxisIndex--;
            if (yAxisIndex < 0) yAxisIndex = yAxisMenu.Count - 1;

        }

        /// <summary>
        /// The three sensitivity steps wrap both ways, so High plus one is Low and Low minus one is
        /// High.
        /// </summary>
        private void IncrementSensitivity()
        {
            nextMenuSound.AddToQueue();
            sensitivityIndex++;
            if (sensitivityIndex >= sensitivityMenu.Count) sensitivityIndex = 0;
        }

        private void DecrementSensitivity()
        {
            nextMenuSound.AddToQueue();
            sensitivityIndex--;
            if (sensitivityIndex < 0) sensitivityIndex = sensitivityMenu.Count - 1;
        }

        
        /// <summary>
        /// Acts only when an axis component turns positive or negative compared with the previous
        /// call. X changes the value of the selected row, and the Exit row ignores it. Positive Y
        /// moves up to the previous row and negative Y moves down. A diagonal can do both in one
        /// call.
        /// </summary>
        public void LeftStickComplete()
        {
            if ((inputService.LeftStick.X > 0) && (!(prevLeftStick.X > 0)))
            {
                if (menuItemIndex == 0) IncrementYAxis();
                else if (menuItemIndex == 1) IncrementSensitivity();
            }
            else if ((inputService.LeftStick.X < 0) && (!(prevLeftStick.X < 0)))
            {
                if (menuItemIndex == 0) DecrementYAxis();
                else if (menuItemIndex == 1) DecrementSensitivity();
            }

            if ((inputService.LeftStick.Y > 0) && (!(prevLeftStick.Y > 0)))
            {
                DecrementIndex();
            }
            else if ((inputService.LeftStick.Y < 0) && (!(prevLeftStick.Y < 0)))
            {
                IncrementIndex();
            }

            prevLeftStick = inputService.LeftStick;
        }

        /// <summary>
        /// Each call with a direction held acts once. Only the first pressed direction counts,
        /// checked in the order Up, Down, Right, Left. Left and right change a value only on the
        /// first two rows.
        /// </summary>
        public void DPadComplete()
        {

            if (inputService.DPad.Up == ButtonState.Pressed)
            {
                DecrementIndex();
            }
            else if (inputService.DPad.Down == ButtonState.Pressed)
            {
                IncrementIndex();
            }
            else if (inputService.DPad.Right == ButtonState.Pressed)
            {
                if (menuItemIndex == 0) IncrementYAxis();
                else if (menuItemIndex == 1) IncrementSensitivity();
            }
            else if (inputService.DPad.Left == ButtonState.Pressed)
            {
                if (menuItemIndex == 0) DecrementYAxis();
                else if (menuItemIndex == 1) DecrementSensitivity();
            }

            prevDPad = inputService.DPad;
        }

        /// <summary>
        /// Settings are applied only from the Exit row; A on any other row does nothing. The Y
        /// index turns into the inversion flag and the sensitivity index into Low, Medium or High.
        /// Then the current screen switches to PauseScreen.
        /// </summary>
        public void AButtonPress()
        {
            if (menuItemIndex == 2)
            {
                selectSound.AddToQueue();
                if (yAxisIndex == 0) screenManagerService.YAxisInverted = false;
                else screenManagerService.YAxisInverted = true;

                if (sensitivityIndex == 0) screenManagerService.ControllerSensitivity = ControllerSensitivity.Low;
                else if (sensitivityIndex == 1) screenManagerService.ControllerSensitivity = ControllerSensitivity.Medium;
                else screenManagerService.ControllerSensitivity = ControllerSensitivity.High;

                screenManagerService.CurrentScreen = PauseScreen;
            }
        }

        /// <summary>
        /// B is ignored, so leaving the screen takes Exit and A.
        /// </summary>
        public void BButtonPress()
        {
        }
    }
}
