/*
 * Shows a pause menu on top of the frozen gameplay screen and switches screens based on the item
 * the player picks. The constructor saves the input service that is active at that moment. Init
 * then installs a fresh Input as the game's IInputService. Update creates an InputListener on the
 * first frame and passes this screen as its observer; the stick, D-pad and button handlers below
 * use it to move the highlight and act on the choice. Returning to gameplay puts the saved input
 * service back before switching the current screen. The public textures and fonts must be assigned
 * before Init runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;

namespace EldaNor.GameScreen
{
    public class PauseScreen : Screen, InputObserver
    {
        /// <summary>
        /// These assets are set by the creating code. Init reads TitleTexture, Font24pt, Font14pt
        /// and both button textures, so a null field throws a NullReferenceException there;
        /// Font18pt is read only in Draw.
        /// </summary>
        public GamePlayScreen GamePlayScreen;
        public Texture2D TitleTexture;
        public SpriteFont Font24pt;
        public SpriteFont Font18pt;
        public SpriteFont Font14pt;
        public Texture2D AButtonTexture;
        public Texture2D BButtonTexture;
        private Texture2D borderTexture;
        /// <summary>
        /// Holds the gameplay input service captured by the constructor. Return and B re-register
        /// it, undoing the swap made in Init.
        /// </summary>
        private IInputService oldInputService;
        /// <summary>
        /// Fetched on the first Update, after Init registered the new Input, so the stick and D-pad
        /// handlers read that instance.
        /// </summary>
        private IInputService inputService;
        private InputListener inputListener;
        private Rectangle windowRec;
        private Vector2 pausePos;
        private List<string> menuItems;
        /// <summary>
        /// Always in the range 0 to menuItems.Count - 1, because IncrementIndex and DecrementIndex
        /// wrap around. AButtonPress uses this value to choose the action.
        /// </summary>
        private int menuItemIndex;
        private Vector2 menuPos;
        private Rectangle aButtonRec;
        private Rectangle bButtonRec;
        private Vector2 selectPos;
        private Vector2 backPos;
        private SpriteBatch spriteBatch;
        private IScreenManagerService screenManagerService;
        private WorkEventSoundPlay selectSound;
        private WorkEventSoundPlay nextMenuSound;
        private WorkEventSoundPlay backSound;
        private Texture2D shadowTexture;
        public PauseScreen(Game g) : base(g)
        {
            // Runs before Init swaps services, so the value captured here is the service that was
            // active when pausing began.
            oldInputService = (IInputService)g.Services.GetService(typeof(IInputService));
        }
        public void Init()
        {
            Vector2 size;
            // The shadow and border are stretched over this rectangle at the origin, sized to the
            // title texture.
            windowRec.Width = TitleTexture.Width;
            windowRec.Height = TitleTexture.Height;
            windowRec.X = 0;
            windowRec.Y = 0;

            size = Font24pt.MeasureString("Pause");
            pausePos.X = Game.GraphicsDevice.Viewport.TitleSafeArea.X + 40;
            pausePos.Y = Game.GraphicsDevice.Viewport.TitleSafeArea.Y + 70;

            menuItems = new List<string>();
            menuItems.Add("Return");
            menuItems.Add("Re-start Stage");
            menuItems.Add("Controller Settings");
            menuItems.Add("View Controller");
            menuItems.Add("Exit to Main Menu");
            menuItemIndex = 0;

            menuPos.X = Game.GraphicsDevice.Viewport.TitleSafeArea.X + 40;
            menuPos.Y = Game.GraphicsDevice.Viewport.TitleSafeArea.Y + 150;

            // Button icons are drawn at a third of their texture size. The A icon sits 15 px in
            // from the left and bottom edges of the title-safe area; for example, a 96 px tall
            // texture gives Height 32 and Y = safeY + safeHeight - 47.
            aButtonRec.Width = AButtonTexture.Width / 3;
            aButtonRec.Height = AButtonTexture.Height / 3;
            aButtonRec.X = Game.GraphicsDevice.Viewport.TitleSafeArea.X + 15;
            aButtonRec.Y = Game.GraphicsDevice.Viewport.TitleSafeArea.Height + Game.GraphicsDevice.Viewport.TitleSafeArea.Y - aButtonRec.Height - 15;

            // Each label sits 3 px right of its icon and is raised 3 px.
            selectPos.X = aButtonRec.X + aButtonRec.Width + 3;
            selectPos.Y = aButtonRec.Y - 3;

            bButtonRec.Width = BButtonTexture.Width / 3;
            bButtonRec.Height = BButtonTexture.Height / 3;
            size = Font14pt.MeasureString("Select");
            // The B icon follows the measured width of "Select" plus a 15 px gap, so changing that
            // text or Font14pt moves the B icon and the "Back" label.
            bButtonRec.X = (int)(selectPos.X + size.X + 15);
            bButtonRec.Y = aButtonRec.Y;

            backPos.X = bButtonRec.X + bButtonRec.Width + 3;
            backPos.Y = bButtonRec.Y - 3;

            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            screenManagerService = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));
            Input input = new Input(Game);
            input.Initialize(new IntegrityDescription());
            // GameServiceContainer.AddService throws if the type is already registered, so the old
            // entry is removed first.
            Game.Services.RemoveService(typeof(IInputService));
            Game.Services.AddService(typeof(IInputService), input);
            Add(input);
            IAudioEngineService audioEngineService = (IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService));
            // The three sounds share one sound bank and are queued through Worker.AddNormal each
            // time AddToQueue is called.
            selectSound = new WorkEventSoundPlay();
            selectSound.SoundBank = audioEngineService.SoundBank;
            selectSound.SoundName = "Select";
            selectSound.AddToWorkQueueMethod = Worker.AddNormal;
            nextMenuSound = new WorkEventSoundPlay();
            nextMenuSound.SoundBank = audioEngineService.SoundBank;
            nextMenuSound.SoundName = "Next Menu";
            nextMenuSound.AddToWorkQueueMethod = Worker.AddNormal;
            backSound = new WorkEventSoundPlay();
            backSound.SoundBank = audioEngineService.SoundBank;
            backSound.SoundName = "Back";
            backSound.AddToWorkQueueMethod = Worker.AddNormal;

            borderTexture = this.Game.Content.Load<Texture2D>("Border");
            shadowTexture = this.Game.Content.Load<Texture2D>("DarkBox");
            // Stops rumble on the primary pad while the game is paused.
            GamePad.SetVibration(screenManagerService.PrimaryPlayerIndex, 0f, 0f);
        }
        public override void Update()
        {
            base.Update();
            // The listener is created on the first Update rather than in Init, so the input
            // handlers run only after at least one Update.
            if (inputListener == null)
            {
                inputService = (IInputService)Game.Services.GetService(typeof(IInputService));
                inputListener = new InputListener(Game, this);
                Add(inputListener);
            }
        }
        public override void Draw()
        {
            // Running Y position: each item is placed 50 px below the previous one, so the five
            // items sit at menuPos.Y + 0, 50, 100, 150 and 200.
            float menuY = menuPos.Y;

            base.Draw();
            spriteBatch.Begin();
            // Gameplay is drawn first so the shadow, border and menu appear over it.
            GamePlayScreen.Draw();
            spriteBatch.Draw(shadowTexture, windowRec, Color.White);
            spriteBatch.Draw(borderTexture, windowRec, Color.White);
            spriteBatch.DrawString(Font24pt, "Pause", pausePos, Color.White);
            for (int idx = 0; idx < menuItems.Count; idx++)
            {
                // Only the highlighted item is white; the rest are gray.
                if (idx == menuItemIndex)
                {
                    spriteBatch.DrawString(Font18pt, menuItems[idx], new Vector2(menuPos.X, menuY), Color.White);
                }
                else
                {
                    spriteBatch.DrawString(Font18pt, menuItems[idx], new Vector2(menuPos.X, menuY), Color.Gray);
                }
                menuY += 50f;
            }
            spriteBatch.Draw(AButtonTexture, aButtonRec, Color.White);
            spriteBatch.DrawString(Font14pt, "Select", selectPos, Color.White);

            spriteBatch.Draw(BButtonTexture, bButtonRec, Color.White);
            spriteBatch.DrawString(Font14pt, "Back", backPos, Color.White);
            spriteBatch.End();
        }
        /// <summary>
        /// Moves down with wraparound and plays the move sound. With five items, index 4 becomes 5
        /// and then resets to 0.
        /// </summary>
        private void IncrementIndex()
        {
            nextMenuSound.AddToQueue();
            menuItemIndex++;
            if (menuItemIndex >= menuItems.Count)
            {
                menuItemIndex = 0;
            }
        }
        /// <summary>
        /// Moves up with wraparound, so index 0 goes to -1 and then to 4.
        /// </summary>
        private void DecrementIndex()
        {
            nextMenuSound.AddToQueue();
            menuItemIndex--;
            if (menuItemIndex < 0)
            {
                menuItemIndex = menuItems.Count - 1;
            }
        }
        /// <summary>
        /// Stores the stick value from the last call, so movement only happens when the stick
        /// crosses zero.
        /// </summary>
        Vector2 prevLeftStick = Vector2.Zero;
        /// <summary>
        /// Moves once per push instead of every frame. If the previous Y was 0 and the current Y is
        /// 0.8, the highlight moves up by one item; a following 0.9 does nothing because the
        /// previous value 0.8 is already positive.
        /// </summary>
        public void LeftStickComplete()
        {
            if (inputService.LeftStick.Y > 0)
            {
                if (prevLeftStick.Y <= 0)
                {
                    DecrementIndex();
                }
            }
            if (inputService.LeftStick.Y < 0)
            {
                if (prevLeftStick.Y >= 0)
                {
                    IncrementIndex();
                }
            }
            prevLeftStick = inputService.LeftStick;
        }
        GamePadDPad prevDPad;
        /// <summary>
        /// Moves the highlight on every call in which Up or Down reads Pressed, with Up going to an
        /// earlier item.
        /// </summary>
        public void DPadComplete()
        {
            if (inputService.DPad.Up == ButtonState.Pressed)
            {
                DecrementIndex();
            }
            if (inputService.DPad.Down == ButtonState.Pressed)
            {
                IncrementIndex();
            }
            prevDPad = inputService.DPad;
        }
        /// <summary>
        /// Plays the select sound and then runs the action for the highlighted item, from index 0
        /// (Return) to index 4 (Exit to Main Menu).
        /// </summary>
        public void AButtonPress()
        {
            this.selectSound.AddToQueue();
            if (menuItemIndex == 0)
            {
                // Return re-registers the gameplay input service, makes gameplay the current
                // screen, resumes the music and disposes this screen.
                Game.Services.RemoveService(typeof(IInputService));
                Game.Services.AddService(typeof(IInputService), oldInputService);
                screenManagerService.CurrentScreen = GamePlayScreen;
                screenManagerService.BackgroundMusic.Resume();
                this.Dispose();
            }
            else if (menuItemIndex == 1)
            {
                StageScreen stageScreen;
                TransitionScreen transitionScreen;

                // Re-start builds a new StageScreen and a transition from the current gameplay
                // screen to it, then disposes this screen.
                stageScreen = new StageScreen(Game);
                transitionScreen = new TransitionScreen(Game, GamePlayScreen, stageScreen);
                screenManagerService.CurrentScreen = transitionScreen;
                this.Dispose();
            }
            else if (menuItemIndex == 2)
            {
                // The sub-screens get the shared assets before their Init runs, and this screen is
                // passed to them as PauseScreen without being disposed.
                ControllerSettingsScreen csScreen = new ControllerSettingsScreen(Game);
                csScreen.BButtonTexture = this.BButtonTexture;
                csScreen.AButtonTexture = this.AButtonTexture;
                csScreen.TitleTexture = this.TitleTexture;
                csScreen.PauseScreen = this;
                csScreen.Font14pt = Font14pt;
                csScreen.Font18pt = Font18pt;
                csScreen.Font24pt = Font24pt;
                csScreen.Init();
                screenManagerService.CurrentScreen = csScreen;
            }
            else if (menuItemIndex == 3)
            {
                ViewControllerScreen vcScreen = new ViewControllerScreen(Game);
                vcScreen.BButtonTexture = this.BButtonTexture;
                vcScreen.TitleTexture = this.TitleTexture;
                vcScreen.PauseScreen = this;
                vcScreen.Font14pt = Font14pt;
                vcScreen.Font18pt = Font18pt;
                vcScreen.Font24pt = Font24pt;
                vcScreen.Init();
                screenManagerService.CurrentScreen = vcScreen;
                // The next BButtonPress on this screen will only clear this flag and will not
                // leave the pause menu.
                this.ignoreNextBButton = true;
            }
            else if (menuItemIndex == 4)
            {
                AreYouSureScreen screen = new AreYouSureScreen(Game);
                screen.AButtonTexture = this.AButtonTexture;
                screen.BButtonTexture = this.BButtonTexture;
                screen.TitleTexture = this.TitleTexture;
                screen.PauseScreen = this;
                screen.GamePlayScreen = this.GamePlayScreen;
                screen.Font14pt = Font14pt;
                screen.Font18pt = Font18pt;
                screen.Font24pt = Font24pt;
                screen.Init();
                // ignoreNextBButton is not set here, unlike View Controller.
                screenManagerService.CurrentScreen = screen;
            }
        }
        /// <summary>
        /// When true, BButtonPress swallows one B press; it is reset after every call.
        /// </summary>
        bool ignoreNextBButton = false;
        /// <summary>
        /// Unless the flag is set, restores the gameplay input service, plays the back sound,
        /// switches back to gameplay and resumes the music. The flag is cleared in either case, so
        /// at most one press is ignored.
        /// </summary>
        public void BButtonPress()
        {
            if (!this.ignoreNextBButton)
            {
                Game.Services.RemoveService(typeof(IInputService));
                Game.Services.AddService(typeof(IInputService), oldInputService);
                this.backSound.AddToQueue();
                screenManagerService.CurrentScreen = GamePlayScreen;
                screenManagerService.BackgroundMusic.Resume();
            }
            this.ignoreNextBButton = false;
        }
    }
}
