/*
 * Shows a "Stage Lost" window over the gameplay screen with two items, replaying the stage or
 * leaving for the menu. Init lays out the window from the title, button textures and fonts, so
 * they must be set first; it also puts a new Input in place of the game's IInputService and
 * prepares three sounds. The first Update creates an InputListener with this screen as observer,
 * and the stick, D-pad and A-button callbacks move a wrapping selection or act on it. Moves count
 * only on the edge from released to pressed, using the previous stick and D-pad states.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

using Integrity.Screen;
using Integrity.Component;
using EldaNor.CommonDescription;
using Integrity.Work;

namespace EldaNor.GameScreen
{
    public class StageLostScreen : GameScreen, InputObserver
    {
        public GamePlayScreen GamePlayScreen;

        IInputService inputService;
        InputListener inputListener;

        Rectangle windowRec;
        Vector2 titlePos;
        List<string> menuItems;
        int menuItemIndex;
        Vector2 menuPos;

        Rectangle aButtonRec;
        Rectangle bButtonRec;
        Vector2 selectPos;
        Vector2 backPos;

        GamePadDPad prevDPad;
        Vector2 prevLeftStick = Vector2.Zero;

        WorkEventSoundPlay selectSound;
        WorkEventSoundPlay nextMenuSound;
        WorkEventSoundPlay backSound;

        Texture2D shadowTexture;

        public StageLostScreen(Microsoft.Xna.Framework.Game g) : base(g)
        {
        
        }

        public void Init()
        {
            // Midpoint of the viewport: with origin 0 and a 1280 by 720 viewport, center is 640
            // and middle is 360.
            var center = Game.GraphicsDevice.Viewport.X + Game.GraphicsDevice.Viewport.Width;
            var middle = Game.GraphicsDevice.Viewport.Y + Game.GraphicsDevice.Viewport.Height;
            middle /= 2;
            center /= 2;

            // The window is a third of the title texture's width and half its height minus 50,
            // centered on that midpoint.
            windowRec.Width = titleTexture.Width / 3;
            windowRec.Height = (titleTexture.Height / 2) - 50;
            windowRec.X = center - (windowRec.Width / 2);
            windowRec.Y = middle - (windowRec.Height / 2);

            var titleSize = Font24pt.MeasureString("Stage Lost");
            titlePos.X = center - (titleSize.X / 2);
            titlePos.Y = windowRec.Y + 20;

            menuItems = new List<string>();
            menuItems.Add("Re-play Stage");
            menuItems.Add("Exit to menu");
            menuItemIndex = 0;

            // Items start 130 below the window top; Draw puts each one 50 below the last.
            menuPos.X = windowRec.X + 30;
            menuPos.Y = windowRec.Y + 130;

            // Button icons are drawn at a third of their texture size, with the A icon 10 pixels
            // in from the window's bottom-left corner.
            aButtonRec.Width = aButtonTexture.Width / 3;
            aButtonRec.Height = aButtonTexture.Height / 3;
            aButtonRec.X = windowRec.X + 10;
            aButtonRec.Y = windowRec.Y + windowRec.Height - aButtonRec.Height - 10;

            selectPos.X = aButtonRec.X + aButtonRec.Width + 3;
            selectPos.Y = aButtonRec.Y - 3;

            bButtonRec.Width = bButtonTexture.Width / 3;
            bButtonRec.Height = bButtonTexture.Height / 3;
            var selectTextSize = Font14pt.MeasureString("Select");
            // The B icon starts 15 pixels after the measured width of the "Select" text.
            bButtonRec.X = (int)(selectPos.X + selectTextSize.X + 15);
            bButtonRec.Y = aButtonRec.Y;

            backPos.X = bButtonRec.X + bButtonRec.Width + 3;
            backPos.Y = bButtonRec.Y - 3;

            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            screenManagerService = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));

            // A new input service replaces the registered one and is added to this screen so it
            // updates with it.
            var iserv = new Input(Game);
            iserv.Initialize(new IntegrityDescription());
            Game.Services.RemoveService(typeof(IInputService));
            Game.Services.AddService(typeof(IInputService), iserv);
            Add(iserv);

            var aservice = (IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService));

            selectSound = new WorkEventSoundPlay();
            selectSound.SoundBank = aservice.SoundBank;
            selectSound.SoundName = "Select";
            selectSound.AddToWorkQueueMethod = Worker.AddNormal;

            nextMenuSound = new WorkEventSoundPlay();
            nextMenuSound.SoundBank = aservice.SoundBank;
            nextMenuSound.SoundName = "Next Menu";
            nextMenuSound.AddToWorkQueueMethod = Worker.AddNormal;

            backSound = new WorkEventSoundPlay();
            backSound.SoundBank = aservice.SoundBank;
            backSound.SoundName = "Back";
            backSound.AddToWorkQueueMethod = Worker.AddNormal;

            borderTexture = Game.Content.Load<Texture2D>("Border");
            shadowTexture = Game.Content.Load<Texture2D>("DarkBox");

            // Stops any vibration on the primary player's pad.
            GamePad.SetVibration(screenManagerService.PrimaryPlayerIndex, 0.0f, 0.0f);
        }

        public override void Update()
        {
            base.Update();

            // Created on the first Update, after Init has put the new input service in place, so
            // the listener uses it.
            if(inputListener == null)
            {
                inputService = (IInputService)Game.Services.GetService(typeof(IInputService));

                inputListener = new InputListener(Game, this);
                Add(inputListener);
            }
        }

        public override void Draw()
        {     
            base.Draw();
            var menuY = menuPos.Y;

            spriteBatch.Begin();

            // The gameplay screen is drawn first so the shadow, border and text sit over it.
            GamePlayScreen.Draw();
            spriteBatch.Draw(shadowTexture, windowRec, Color.White);
            spriteBatch.Draw(borderTexture, windowRec, Color.White);
            spriteBatch.DrawString(Font24pt, "Stage Lost", titlePos, Color.White);
            for (int i = 0; i < menuItems.Count; i++)
            {
                // The selected item is white, the others gray.
                if(i == menuItemIndex)
                {
                    spriteBatch.DrawString(Font18pt, menuItems[i], new Vector2 (menuPos.X, menuY), Color.White);
                }
                else
                {
                    spriteBatch.DrawString(Font18pt, menuItems[i], new Vector2 (menuPos.X, menuY), Color.Gray);
                }

                menuY += 50;
            }

            spriteBatch.Draw(aButtonTexture, aButtonRec, Color.White);
            spriteBatch.DrawString(Font14pt, "Select", selectPos, Color.White);

            spriteBatch.End();
        }

        /// <summary>
        /// Wraps to the top: with two items, index 1 becomes 2 and then 0.
        /// </summary>
        void IncrementIndex()
        {
            nextMenuSound.AddToQueue();
            menuItemIndex++;
            if (menuItemIndex >= menuItems.Count)
            {
                menuItemIndex = 0;
            }
        }

        /// <summary>
        /// Wraps to the bottom: index 0 becomes -1 and then 1.
        /// </summary>
        void DecrementIndex()
        {
            nextMenuSound.AddToQueue();
            menuItemIndex--;
            if(menuItemIndex < 0)
            {
                menuItemIndex = menuItems.Count - 1;
            }
        }

        public void LeftStickComplete()
        {
            // Only crossing from zero or below to above zero counts, so a held stick moves one
            // step; pushing up selects the item above.
            if(inputService.LeftStick.Y > 0.0f && prevLeftStick.Y <= 0.0f)
            {
                DecrementIndex();
            }
            if (inputService.LeftStick.Y < 0.0f && prevLeftStick.Y >= 0.0f)
            {
                IncrementIndex();
            }
            prevLeftStick = inputService.LeftStick;
        }

        public void DPadComplete()
        {
            var dpad = inputService.DPad;

            // Acts only on the press edge, so a held button moves the selection once.
            if(dpad.Up == ButtonState.Pressed
                && prevDPad.Up != ButtonState.Pressed)
            {
                DecrementIndex();
            }
            if (inputService.DPad.Down == ButtonState.Pressed
                && prevDPad.Down != ButtonState.Pressed)
            {
                IncrementIndex();
            }

            prevDPad = inputService.DPad;
        }

        public void AButtonPress()
        {
            selectSound.AddToQueue();

            // The gameplay screen's services are removed and it is disposed before a new
            // StageScreen is built and a transition from this screen to it is made current.
            if (menuItemIndex == 0)
            {
                GamePlayScreen.RemoveServices();
                GamePlayScreen.Dispose();
                StageScreen ng = new StageScreen(Game);               

                TransitionScreen nscreen = new TransitionScreen(Game, this, ng);
                screenManagerService.CurrentScreen = nscreen;
            }

            // Textures, fonts and both screens are passed to the confirmation screen before its
            // Init runs.
            if(menuItemIndex == 1)
            {
                var ns = new AreYouSureScreen(Game);
                ns.AButtonTexture = aButtonTexture;
                ns.BButtonTexture = bButtonTexture;
                ns.TitleTexture = titleTexture;
                ns.GamePlayScreen = this.GamePlayScreen;
                ns.PauseScreen = this;
                ns.Font14pt = Font14pt;
                ns.Font18pt = Font18pt;
                ns.Font24pt = Font24pt;
                ns.Init();
                screenManagerService.CurrentScreen = ns;
            }
        }

        public void BButtonPress()
        {
        }
    }
}
