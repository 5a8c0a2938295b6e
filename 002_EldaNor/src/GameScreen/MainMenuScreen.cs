/*
 * Shows the main menu: a fading-in title, a list of entries, button hints, and smoke particles in
 * a 3D scene. Stick, d-pad and A/B presses reach this screen through an InputListener created on
 * the first Update. They move a wrapping selection index or open another screen through a
 * TransitionScreen. The entry list depends on trial mode, so index-to-action mapping in
 * AButtonPress checks Guide.IsTrialMode as well. Update also rebuilds the screen if trial mode
 * ends while the Purchase entry is shown.
 */
namespace EldaNor.GameScreen
{
    using Integrity.Component;
    using Integrity.Screen;
    using Integrity.Utils;
    using Integrity.Work;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;    
    using Microsoft.Xna.Framework.Input;
    using System.Collections.Generic;
    using System;
    using EldaNor.ParticleSystem;

    public class MainMenuScreen : GameScreen, InputObserver
    {
        /// <summary>
        /// Left-stick value from the previous notification, used so a held stick moves the
        /// selection only once.
        /// </summary>
        private Vector2 prevLeftStick = Vector2.Zero;
        private IInputService inputService;
        private InputListener inputListener;

        /// <summary>
        /// Either Play, Purchase, Credits, Exit in trial mode or Play, Credits, Exit otherwise;
        /// menuItemIndex indexes into it.
        /// </summary>
        private List<string> menuItems;
        private int menuItemIndex;
        private GamePadDPad prevDPad;
        private Vector2 menuPos;

        private Rectangle aButtonRec;
        private Vector2 selectPos;
        private Rectangle bButtonRec;
        private Vector2 backPos;

        private WorkEventSoundPlay selectSound;
        private WorkEventSoundPlay nextMenuSound;
        private WorkEventSoundPlay backSound;

        ParticleManagerComponent pmc;

        /// <summary>
        /// Fade levels 0–255: titleAlpha fades the menu text first, then backgroundAlpha fades the
        /// background image.
        /// </summary>
        byte titleAlpha;
        byte backgroundAlpha;

        public MainMenuScreen(Game g)
            : base(g)
        {
            this.menuItems = new List<string>();
            this.menuItems.Add("Play");
            
            // Purchase is added only in trial mode, which shifts Credits and Exit one index later;
            // AButtonPress and Update depend on this.
            if (Guide.IsTrialMode)
            {
                this.menuItems.Add("Purchase");
            }
            
            this.menuItems.Add("Credits");
            this.menuItems.Add("Exit");

            this.menuItemIndex = 0;

            // drawing services
            this.spriteBatch = new SpriteBatch(g.GraphicsDevice);
            this.screenManagerService = (IScreenManagerService)g.Services.GetService(typeof(IScreenManagerService));

            // menu string and hilight box
            Viewport vp = g.GraphicsDevice.Viewport;
            int middleX = (vp.X + g.GraphicsDevice.Viewport.Width) / 2;

            // The menu is placed from the title-safe area's corner, 20 pixels in and 150 down.
            this.menuPos.X = g.GraphicsDevice.Viewport.TitleSafeArea.X + 20;
            this.menuPos.Y = g.GraphicsDevice.Viewport.TitleSafeArea.Y + 150;

            // a button position
            this.aButtonRec.Width = aButtonTexture.Width / 3;
            this.aButtonRec.Height = aButtonTexture.Height / 3;
            this.aButtonRec.X = g.GraphicsDevice.Viewport.TitleSafeArea.X + 5;
            this.aButtonRec.Y = g.GraphicsDevice.Viewport.TitleSafeArea.Y + g.GraphicsDevice.Viewport.TitleSafeArea.Height - this.aButtonRec.Height - 5;
            this.selectPos.X = this.aButtonRec.X + this.aButtonRec.Width + 3;
            this.selectPos.Y = this.aButtonRec.Y - 3;

            // b button position
            this.bButtonRec.Width = bButtonTexture.Width / 3;
            this.bButtonRec.Height = bButtonTexture.Height / 3;
            Vector2 selectTextLength = GameScreen.Font14pt.MeasureString("Select");
            // The B icon sits 15 pixels after the measured width of "Select", so it follows the A
            // label whatever the font size.
            this.bButtonRec.X = (int)(this.selectPos.X + selectTextLength.X + 15);
            this.bButtonRec.Y = this.aButtonRec.Y;
            this.backPos.X = this.bButtonRec.X + this.bButtonRec.Width + 3;
            this.backPos.Y = this.bButtonRec.Y - 3;

            // sounds
            IAudioEngineService ae = (IAudioEngineService)this.Game.Services.GetService(typeof(IAudioEngineService));

            // select
            this.selectSound = new WorkEventSoundPlay();
            this.selectSound.SoundBank = ae.SoundBank;
            this.selectSound.SoundName = "Select";
            // All three sounds are queued through Worker.AddNormal when AddToQueue is called.
            this.selectSound.AddToWorkQueueMethod = Worker.AddNormal;

            // next menu
            this.nextMenuSound = new WorkEventSoundPlay();
            this.nextMenuSound.SoundBank = ae.SoundBank;
            this.nextMenuSound.SoundName = "Next Menu";
            this.nextMenuSound.AddToWorkQueueMethod = Worker.AddNormal;

            // back
            this.backSound = new WorkEventSoundPlay();
            this.backSound.SoundBank = ae.SoundBank;
            this.backSound.SoundName = "Back";
            this.backSound.AddToWorkQueueMethod = Worker.AddNormal;
        }

        public void LeftStickComplete()
        {
            // Acts only when the stick crosses into up or down since the last notification.
            // Example: Y going 0 to 0.8 moves once, 0.8 to 0.9 does nothing. Positive Y moves the
            // selection up.
            if (this.inputService.LeftStick.Y > 0 && !(this.prevLeftStick.Y > 0))
            {
                this.DecrementIndex();
            }

            if (this.inputService.LeftStick.Y < 0 && !(this.prevLeftStick.Y < 0))
            {
                this.IncrementIndex();
            }

            this.prevLeftStick = this.inputService.LeftStick;
        }

        public void DPadComplete()
        {
            GamePadDPad dPad = this.inputService.DPad;
            
            // Up and Down are checked independently, so both pressed in the same notification move
            // up and then back down.
            if (dPad.Up == ButtonState.Pressed)
            {
                this.DecrementIndex();
            }

            if (this.inputService.DPad.Down == ButtonState.Pressed)
            {
                this.IncrementIndex();
            }

            this.prevDPad = this.inputService.DPad;
        }

        /// <summary>
        /// The select sound plays for every A press, including on the Purchase entry.
        /// </summary>
        public void AButtonPress()
        {
            this.selectSound.AddToQueue();

            // Index 0 is always Play; the other indices mean different entries depending on
            // whether Purchase is in the list.
            if (this.menuItemIndex == 0)
            {
                TeamSelectionScreen tsc = new TeamSelectionScreen(this.Game);
                TransitionScreen ts = new TransitionScreen(this.Game, this, tsc);
                this.screenManagerService.CurrentScreen = ts;
            }
            else if (this.menuItemIndex == 1 && Guide.IsTrialMode)
            {
                try
                {
                    Guide.ShowMarketplace(this.screenManagerService.PrimaryPlayerIndex);
                }
                catch (Exception)
                {
                    // silently continue, marketplace won't show.
                }
            }
            else if ((this.menuItemIndex == 1 && !Guide.IsTrialMode) || 
                (this.menuItemIndex == 2 && Guide.IsTrialMode))
            {
                CreditsScreen cs = new CreditsScreen(this.Game);
                TransitionScreen ts = new TransitionScreen(this.Game, this, cs);
                this.screenManagerService.CurrentScreen = ts;
            }
            else if ((this.menuItemIndex == 2 && !Guide.IsTrialMode) ||
                (this.menuItemIndex == 3 && Guide.IsTrialMode))
            {
                // Exit order: this screen's services are removed and the screen disposed, then the
                // screen manager is disposed, then the game is told to exit.
                this.RemoveServices();
                this.Dispose();
                this.screenManagerService.Dispose();
                this.Game.Exit();
            }
        }

        public void BButtonPress()
        {
            this.backSound.AddToQueue();

            TitleScreen titleScreen = new TitleScreen(this.Game);
            TransitionScreen ts = new TransitionScreen(this.Game, this, titleScreen);
            this.screenManagerService.CurrentScreen = ts;
        }

        public override void Update()
        {
            // The fade steps by 3 per update; 255 is 85 × 3, so each byte stops at exactly 255
            // without wrapping. Smoke starts only after both fades finish.
            if (titleAlpha < 255)
            {
                titleAlpha += 3;
            }
            else if (backgroundAlpha < 255)
            {
                backgroundAlpha += 3;
            }
            else
            {
                this.AddSmoke();
            }

            base.Update();

            // The input service and listener are looked up on the first Update rather than in the
            // constructor, and only once.
            if (this.inputService == null)
            {
                this.inputService = (IInputService)this.Game.Services.GetService(typeof(IInputService));
                this.inputListener = new InputListener(this.Game, this);
                this.Add(this.inputListener);
            }

            // if trial mode goes away, update state
            if (!Guide.IsTrialMode && this.menuItems.Count == 4)
            {
                TransitionScreen ts = new TransitionScreen(this.Game, this, new MainMenuScreen(this.Game));
                this.screenManagerService.CurrentScreen = ts;
            }
        }

        public override void Draw()
        {
            this.spriteBatch.Begin();
            // The background is drawn in its own batch before base.Draw, so the screen's
            // components draw over it and the menu text is drawn over both.
            this.spriteBatch.Draw(titleTexture, Vector2.Zero, new Color((byte)255, (byte)255, (byte)255, backgroundAlpha));
            this.spriteBatch.End();
            base.Draw();

            float currentY = this.menuPos.Y;
            this.spriteBatch.Begin();
            for (int i = 0; i < this.menuItems.Count; i++)
            {
                // The selected entry is white and the others grey; all entries share titleAlpha,
                // so they fade in together.
                if (i == this.menuItemIndex)
                {
                    this.spriteBatch.DrawString(
                        GameScreen.Font18pt, this.menuItems[i], new Vector2(this.menuPos.X, currentY), new Color((byte)255, (byte)255, (byte)255, titleAlpha));
                }
                else
                {
                    this.spriteBatch.DrawString(
                        GameScreen.Font18pt, this.menuItems[i], new Vector2(this.menuPos.X, currentY), new Color((byte)100, (byte)100, (byte)100, titleAlpha));
                }

                // Entries are spaced 50 pixels apart, starting at menuPos.Y.
                currentY += 50;
            }

            this.spriteBatch.Draw(aButtonTexture, this.aButtonRec, Color.White);
            this.spriteBatch.Draw(bButtonTexture, this.bButtonRec, Color.White);
            this.spriteBatch.DrawString(GameScreen.Font14pt, "Select", this.selectPos, Color.White);
            this.spriteBatch.DrawString(GameScreen.Font14pt, "Back", this.backPos, Color.White);
            this.spriteBatch.End();
        }

        /// <summary>
        /// Moves the selection down and wraps from the last entry to the first. Example: with three
        /// entries, index 2 becomes 0.
        /// </summary>
        private void IncrementIndex()
        {
            this.nextMenuSound.AddToQueue();
            this.menuItemIndex++;

            if (this.menuItemIndex >= this.menuItems.Count)
            {
                this.menuItemIndex = 0;
            }
        }

        /// <summary>
        /// Moves the selection up and wraps from the first entry to the last. Example: with four
        /// entries, index 0 becomes 3.
        /// </summary>
        private void DecrementIndex()
        {
            this.nextMenuSound.AddToQueue();
            this.menuItemIndex--;

            if (this.menuItemIndex < 0)
            {
                this.menuItemIndex = this.menuItems.Count - 1;
            }
        }

        /// <summary>
        /// Adds a perspective camera at (0, 0, 5) facing the origin with a 45° field of view and
        /// the viewport's aspect ratio, then a particle manager that AddSmoke uses.
        /// </summary>
        public override void AddServices()
        {
            base.AddServices();

            // add camera
            Camera camera = new Camera(this.Game);
            CameraDescription cd = new CameraDescription();
            cd.FieldOfView = MathHelper.ToRadians(45);
            IGraphicsDeviceService gds = (IGraphicsDeviceService)this.Game.Services.GetService(typeof(IGraphicsDeviceService));
            cd.AspectRatio = gds.GraphicsDevice.Viewport.AspectRatio;
            cd.NearPlaneDistance = 0.01f;
            cd.FarPlaneDistance = 200f;
            Vector3 p = new Vector3(0.0f, 0.0f, 5.0f);
            cd.Position = p;
            cd.OriginReference = p;
            cd.Target = Vector3.Zero;
            cd.UpVector = Vector3.Up;
            cd.RightVector = Vector3.UnitX;
            camera.Initialize(cd);
            this.Add(camera);

            // add particle system.
            this.pmc = new ParticleManagerComponent(this.Game);
            IntegrityDescription d = new IntegrityDescription();
            this.pmc.Initialize(d);
            this.Add(this.pmc);
        }

        /// <summary>
        /// Each call emits two spice-title particle bursts left of centre and two skunk-title
        /// bursts right of centre, all at y = -3 in the camera's view.
        /// </summary>
        private void AddSmoke()
        {
            Vector3 wp = new Vector3(-2f, -3f, 0f);
            this.pmc.AddParticle(ParticleManagerComponent.TYPE_SPICE_TITLE, 5, ref wp);
            wp = new Vector3(-2.5f, -3f, 0f);
            this.pmc.AddParticle(ParticleManagerComponent.TYPE_SPICE_TITLE, 5, ref wp);

            wp = new Vector3(2f, -3f, 0f);
            this.pmc.AddParticle(ParticleManagerComponent.TYPE_SKUNK_TITLE, 5, ref wp);
            wp = new Vector3(2.5f, -3f, 0f);
            this.pmc.AddParticle(ParticleManagerComponent.TYPE_SKUNK_TITLE, 5, ref wp);
        }
    }

    /// <summary>
    /// Bridges the input service to an InputObserver. It queues one WorkEvent each for left stick,
    /// d-pad, A and B on the input service's queues. When an event completes, it sets that event
    /// back to idle and calls the matching observer method.
    /// </summary>
    public class InputListener : UpdateComponent, InputObserver
    {
        private WorkEvent leftStick;
        private WorkEvent dPad;
        private WorkEvent aButton;
        private WorkEvent bButton;

        private InputObserver inputObserver;

        public InputListener(Game g, InputObserver io)
            : base(g)
        {
            this.inputObserver = io;

            IInputService inputService = (IInputService)g.Services.GetService(typeof(IInputService));

            this.leftStick = new WorkEvent();
            this.leftStick.UpdateComponent = this;
            this.leftStick.AddToWorkQueueMethod = inputService.LeftStickQueue;

            this.dPad = new WorkEvent();
            this.dPad.UpdateComponent = this;
            this.dPad.AddToWorkQueueMethod = inputService.DPadQueue;

            this.aButton = new WorkEvent();
            this.aButton.UpdateComponent = this;
            this.aButton.AddToWorkQueueMethod = inputService.AButtonPressQueue;

            this.bButton = new WorkEvent();
            this.bButton.UpdateComponent = this;
            this.bButton.AddToWorkQueueMethod = inputService.BButtonPressQueue;

            // Completion handlers are registered before the events are queued, so no completion
            // arrives without a handler bound.
            this.stateController.RegisterState(
                this.leftStick.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.LeftStickComplete));
            this.stateController.RegisterState(
                this.dPad.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.DPadComplete));
            this.stateController.RegisterState(
                this.aButton.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.AButtonPress));
            this.stateController.RegisterState(
                this.bButton.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, this.BButtonPress));

            this.leftStick.AddToQueue();
            this.dPad.AddToQueue();
            this.aButton.AddToQueue();
            this.bButton.AddToQueue();
        }

        public void LeftStickComplete()
        {
            // The event is set back to idle before the observer is called, so the observer runs
            // after the state change.
            this.leftStick.StateEntity.State = WorkState.IDLE_STATE;
            this.inputObserver.LeftStickComplete();
        }

        public void DPadComplete()
        {
            this.dPad.StateEntity.State = WorkState.IDLE_STATE;
            this.inputObserver.DPadComplete();
        }

        public void AButtonPress()
        {
            this.aButton.StateEntity.State = WorkState.IDLE_STATE;
            this.inputObserver.AButtonPress();
        }

        public void BButtonPress()
        {
            this.bButton.StateEntity.State = WorkState.IDLE_STATE;
            this.inputObserver.BButtonPress();
        }
    }
}
