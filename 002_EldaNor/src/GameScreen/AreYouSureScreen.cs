/*
 * Shows a confirmation dialog over the pause screen that asks whether to leave the game, with a
 * Yes/No menu driven by gamepad input. Init must run after the public textures and fonts are
 * assigned, because it measures them to lay out the window, question, menu and button hint, and it
 * installs a fresh input service. The first Update then creates an input listener that calls back
 * LeftStickComplete, DPadComplete and the button handlers, which move menuItemIndex or act on it.
 * Choosing No makes the pause screen current again. Choosing Yes disposes both screens, runs a
 * transition from gameplay to a new main menu and queues background music.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Integrity.Screen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Integrity.Work;
using Integrity.Component;

namespace EldaNor.GameScreen
{
    class AreYouSureScreen : Screen, InputObserver
    {
        /// <summary>
        /// Screen drawn beneath the dialog and made current again when No is chosen; Draw and the
        /// Yes branch check it for null.
        /// </summary>
        public Screen PauseScreen;

        /// <summary>
        /// Source screen of the transition to the main menu when Yes is chosen.
        /// </summary>
        public GamePlayScreen GamePlayScreen;

        /// <summary>
        /// Only its size is used here: Init derives the dialog window from a third of its width and
        /// half its height minus 50.
        /// </summary>
        public Texture2D TitleTexture;

        public SpriteFont Font24pt;

        public SpriteFont Font18pt; // used to write quit and menu text

        public SpriteFont Font14pt;

        public Texture2D AButtonTexture;

        public Texture2D BButtonTexture;

        private Texture2D borderTexture;

        private Texture2D shadowTexture;

        private IInputService oldInputService;

        private IInputService inputService;

        private InputListener inputListener;

        private Rectangle windowRec;

        private Vector2 questionPos;

        private List<String> menuItems;

        /// <summary>
        /// 0 selects Yes and 1 selects No; AButtonPress relies on this order, which Init sets by
        /// adding Yes first.
        /// </summary>
        private int menuItemIndex;

        private Vector2 menuPos;

        private Rectangle aButtonRec;

        private Rectangle bButtonRec;

        private Vector2 selectPos;

        private Vector2 backPos;

        private GamePadDPad prevDPad;

        private SpriteBatch spriteBatch;

        private IScreenManagerService screenManagerService;

        /// <summary>
        /// Stick reading from the previous callback, so a held stick moves the selection only once
        /// per push.
        /// </summary>
        private Vector2 prevLeftStick = Vector2.Zero;
        
        public AreYouSureScreen(Game g) : base(g)
        {
            // Keeps the input service that was registered before Init replaces it.
            this.oldInputService = (IInputService)g.Services.GetService(typeof(IInputService));
        }

        public void Init()
        {
            // Centre of the viewport; with X 0 and Width 1280 this gives 640.
            int centerX = (this.Game.GraphicsDevice.Viewport.X + this.Game.GraphicsDevice.Viewport.Width) / 2;

            int centerY = (this.Game.GraphicsDevice.Viewport.Y + this.Game.GraphicsDevice.Viewport.Height) / 2;

            // Example: a 1280x720 title texture gives a 426x310 window, centred by subtracting
            // half of each size from the centre.
            this.windowRec.Width = this.TitleTexture.Width / 3;

            this.windowRec.Height = (this.TitleTexture.Height / 2) - 50;

            this.windowRec.X = centerX - this.windowRec.Width / 2;

            this.windowRec.Y = centerY - this.windowRec.Height / 2;

            // Measured with the same string Draw renders, so the question is centred horizontally
            // and the menu can be placed 30 pixels below its height.
            Vector2 questionSize = this.Font18pt.MeasureString("Are you sure you want to\nexit? All progress will\nbe lost.");

            this.questionPos.X = centerX - questionSize.X / 2;

            this.questionPos.Y = this.windowRec.Y + 15;

            this.menuItems = new List<string>();

            this.menuItems.Add("Yes");

            this.menuItems.Add("No");

            // Starts on No, so pressing A straight away cancels rather than quits.
            this.menuItemIndex = 1;

            this.menuPos.X = this.questionPos.X;

            this.menuPos.Y = this.windowRec.Y + questionSize.Y + 30;

            // Button icons are drawn at a third of their texture size, 15 pixels in from the
            // window's left and 5 up from its bottom; each hint label sits 3 pixels right of and 3
            // above its icon.
            this.aButtonRec.Width = this.AButtonTexture.Width / 3;
            
            this.aButtonRec.Height = this.AButtonTexture.Height / 3;

            this.aButtonRec.X = this.windowRec.X + 15;

            this.aButtonRec.Y = this.windowRec.Y + this.windowRec.Height - this.aButtonRec.Height - 5;

            this.selectPos.X = this.aButtonRec.X + this.aButtonRec.Width + 3;

            this.selectPos.Y = this.aButtonRec.Y - 3;

            this.bButtonRec.Width = this.BButtonTexture.Width / 3;

            this.bButtonRec.Height = this.BButtonTexture.Height / 3;

            // The B icon is placed 15 pixels past the end of the measured Select label.
            Vector2 selectSize = this.Font14pt.MeasureString("Select");

            this.bButtonRec.X = (int)(this.selectPos.X + selectSize.X + 15);

            this.bButtonRec.Y = this.aButtonRec.Y;

            this.backPos.X = this.bButtonRec.X + this.bButtonRec.Width + 3;

            this.backPos.Y = this.bButtonRec.Y - 3;

            this.spriteBatch = new SpriteBatch(base.Game.GraphicsDevice);

            this.screenManagerService = (IScreenManagerService)this.Game.Services.GetService(typeof(IScreenManagerService));

            // Registers a new Input component as the game's IInputService and adds it to this
            // screen so it updates with it; the listener created in Update reads this service.
            Input input = new Input(this.Game);

            input.Initialize(new IntegrityDescription());

            // RemoveService comes first because GameServiceContainer.AddService throws when a
            // service of that type is already registered.
            this.Game.Services.RemoveService(typeof(IInputService));

            this.Game.Services.AddService(typeof(IInputService), input);

            this.Add(input);

            this.borderTexture = this.Game.Content.Load<Texture2D>("Border");

            this.shadowTexture = this.Game.Content.Load<Texture2D>("DarkBox");
        }

        /// <summary>
        /// Update the menu based on the current input state.
        /// </summary>
        public override void Update()
        {
            // Always call the base class function to
            // handle the out-going transition (if any).
            base.Update();

            // Created on the first Update rather than in Init, so it binds to the input service
            // registered at that point; the null check keeps it to one listener.
            if(this.inputListener == null)
            {
                this.inputService = (IInputService)this.Game.Services.GetService(typeof(IInputService));

                this.inputListener = new InputListener(this.Game, this);

                this.Add(this.inputListener);
            }
        }

        /// <summary>
        /// Draw the menu to the screen.
        /// </summary>
        public override void Draw()
        {
            // Always call the base class function to
            // handle the screen transition.
            base.Draw();

            // Local cursor so each menu item is drawn 50 pixels below the previous one without
            // changing menuPos.
            float menuY = this.menuPos.Y;

            this.spriteBatch.Begin();

            // The pause screen is drawn first so the shadow, border and text are layered over it.
            if (this.PauseScreen != null)
            {
                this.PauseScreen.Draw();
            }

            this.spriteBatch.Draw(this.shadowTexture, this.windowRec, Color.White);

            this.spriteBatch.Draw(this.borderTexture, this.windowRec, Color.White);

            this.spriteBatch.DrawString(this.Font18pt, "Are you sure you want to\nexit? All progress will\nbe lost.", this.questionPos, Color.White);

            for (int i = 0; i < this.menuItems.Count; i++)
            {
                // The current choice is white and the other grey.
                if (i == this.menuItemIndex)
                {
                    this.spriteBatch.DrawString(this.Font18pt, this.menuItems[i], new Vector2(this.menuPos.X, menuY), Color.White);
                }
                else
                {
                    this.spriteBatch.DrawString(this.Font18pt, this.menuItems[i], new Vector2(this.menuPos.X, menuY), Color.Gray);
                }

                menuY += 50;
            }

            this.spriteBatch.Draw(this.AButtonTexture, aButtonRec, Color.White);

            this.spriteBatch.DrawString(this.Font14pt, "Select", this.selectPos, Color.White);

            this.spriteBatch.End();
        }

        /// <summary>
        /// Wraps past the last item to 0: with two items, 1 goes to 0.
        /// </summary>
        private void IncrementIndex()
        {
            this.menuItemIndex++;

            if (this.menuItemIndex >= this.menuItems.Count)
            {
                this.menuItemIndex = 0;
            }
        }

        /// <summary>
        /// Wraps below 0 to the last item: 0 goes to 1.
        /// </summary>
        private void DecrementIndex()
        {
            this.menuItemIndex--;

            if (this.menuItemIndex < 0)
            {
                this.menuItemIndex = this.menuItems.Count - 1;
            } 
        }

        public void LeftStickComplete()
        {
            // Moves only on the edge: pushing up from rest or from down decrements once, and a
            // held stick does nothing more until it crosses back through zero. Positive Y is up,
            // so up moves toward Yes.
            if (this.inputService.LeftStick.Y > 0)
            {
                if (this.prevLeftStick.Y <= 0)
                {
                    this.DecrementIndex();
                }
            }

            if (this.inputService.LeftStick.Y < 0)
            {
                if (this.prevLeftStick.Y >= 0)
                {
                    this.IncrementIndex();
                }
            }

            this.prevLeftStick = this.inputService.LeftStick;
        }

        public void DPadComplete()
        {
            // Acts whenever Up or Down reads Pressed at callback time; if both read Pressed, the
            // two steps cancel out with two items.
            if (this.inputService.DPad.Up == ButtonState.Pressed)
            {
                this.DecrementIndex();
            }

            if (this.inputService.DPad.Down == ButtonState.Pressed)
            {
                this.IncrementIndex();
            }

            this.prevDPad = this.inputService.DPad;
        }

        public void AButtonPress()
        {
            // Index 1 is No: the dialog is disposed and the pause screen becomes current again.
            if (this.menuItemIndex == 1)
            {
                this.Dispose();

                this.screenManagerService.CurrentScreen = this.PauseScreen;
            }
            else
            {
                // Yes: the main menu is built before this screen is disposed, then the pause
                // screen is disposed as well and a transition runs from the gameplay screen to the
                // menu.
                MainMenuScreen mms = new MainMenuScreen(this.Game);

                this.Dispose();

                if (this.PauseScreen != null)
                {
                    this.PauseScreen.Dispose();
                }

                TransitionScreen ts = new TransitionScreen(this.Game, this.GamePlayScreen, mms);

                this.screenManagerService.CurrentScreen = ts;

                // Queues the main-menu background track on the worker's normal queue.
                IAudioEngineService audioEngineService = (IAudioEngineService)this.Game.Services.GetService(typeof(IAudioEngineService));

                WorkEventSoundPlayBackground soundBackgroundEvent = new WorkEventSoundPlayBackground();

                soundBackgroundEvent.ScreenManagerService = this.screenManagerService;
                
                soundBackgroundEvent.SoundBank = audioEngineService.SoundBank;

                soundBackgroundEvent.SoundName = "Rising Light";

                soundBackgroundEvent.AddToWorkQueueMethod = Worker.AddNormal;

                soundBackgroundEvent.AddToQueue();
            }
        }

        public void BButtonPress()
        {

        }
    }
}
