/*
 * Runs the title screen in two fade phases and then a smoke phase. The constructor works out the
 * layout from the viewport and font, queues the background music once, and prepares the select
 * sound. AddServices then adds a camera and a particle manager to the screen. Each Update first
 * raises the title alpha, then the background alpha, and after that emits smoke every frame. It
 * then polls gamepads One to Four and finally the Enter key. The first input found records the
 * primary player and swaps in a transition to the main menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Integrity.Screen;
using Integrity.Component;
using Integrity.Work;

using Integrity.Utils;
using Integrity;
using EldaNor.ParticleSystem;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace EldaNor.GameScreen
{
    /// <summary>
    /// This screen fades in the title over a background and then emits
    /// smoke particles. Pressing Start on any gamepad, or Enter, moves from
    /// this screen into the main menu.
    /// </summary>
    public class TitleScreen : GameScreen
    {
        Texture2D startButtonTexture;
        Rectangle startButtonRec;
        
        Vector2 pressStartPos;

        /// <summary>
        /// The value is (Viewport.X + Viewport.Width) / 2, so a viewport at X 0 that is 1280 wide
        /// gives 640.
        /// </summary>
        int centerX; //center of the screen

        WorkEventSoundPlay selectSound;

        Vector2 avatarTitlePos;  //title "Avatar"    title screen
        Vector2 scentWarsTitlePos; //title "Scent Wars" title screen
        ParticleManagerComponent pmc;

        Texture2D avatarTitleTexture;
        Texture2D scentWarsTitleTexture;
        ICameraService cameraService;

        /// <summary>
        /// Both alphas step by 3 from 0. Because 255 is 85 × 3, each lands exactly on 255 after 85
        /// updates; a step that does not divide 255 would make the byte wrap back to a small value.
        /// </summary>
        byte titleAlpha = 0;
        byte backgroundAlpha = 0;

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public TitleScreen(Game g) : base(g)
        {
            screenManagerService = (IScreenManagerService)g.Services.GetService(typeof(IScreenManagerService));
            spriteBatch = new SpriteBatch(g.GraphicsDevice);

            centerX = (g.GraphicsDevice.Viewport.X + g.GraphicsDevice.Viewport.Width) / 2;

            avatarTitleTexture = g.Content.Load<Texture2D>("TitleAvatar");
            scentWarsTitleTexture = g.Content.Load<Texture2D>("TitleScentWars");

            startButtonTexture = g.Content.Load<Texture2D>("xboxControllerStart");
            // The prompt sits 100 pixels above the bottom edge of the title safe area and is
            // centred horizontally on its measured text width.
            pressStartPos.Y = g.GraphicsDevice.Viewport.TitleSafeArea.Y + g.GraphicsDevice.Viewport.TitleSafeArea.Height - 100;
            Vector2 pressStartSize = TitleScreen.Font18pt.MeasureString("Press Start");
            pressStartPos.X = centerX - (pressStartSize.X / 2);

            // The start button is drawn at half its texture size, 5 pixels right of the prompt
            // text and 10 pixels higher than it.
            startButtonRec.Y = (int)pressStartPos.Y-10;
            startButtonRec.Width = startButtonTexture.Width / 2;
            startButtonRec.X = (int)(pressStartPos.X + pressStartSize.X + 5);
            startButtonRec.Height = startButtonTexture.Height/2;

            // Each title is centred by subtracting half its texture width, and the second title
            // starts directly under the first.
            avatarTitlePos.X = centerX-(avatarTitleTexture.Width / 2);
            avatarTitlePos.Y = g.GraphicsDevice.Viewport.TitleSafeArea.Top+50;

            scentWarsTitlePos.X = centerX-(scentWarsTitleTexture.Width / 2);
            scentWarsTitlePos.Y = avatarTitlePos.Y + avatarTitleTexture.Height;

            IAudioEngineService audioEngineService = (IAudioEngineService)base.Game.Services.GetService(typeof(IAudioEngineService));
            
            // The music is queued once, when the screen is built, and not on every update.
            WorkEventSoundPlayBackground soundBackground = new WorkEventSoundPlayBackground();
            soundBackground.ScreenManagerService = screenManagerService;
            soundBackground.SoundBank = audioEngineService.SoundBank;
            soundBackground.SoundName = "Rising Light";
            soundBackground.AddToWorkQueueMethod = Worker.AddNormal;
            soundBackground.AddToQueue();

            // The select sound is only set up here; it is queued when a start input is detected.
            selectSound = new WorkEventSoundPlay();
            selectSound.SoundBank = audioEngineService.SoundBank;
            selectSound.SoundName = "Select";
            selectSound.AddToWorkQueueMethod = Worker.AddNormal;
        }

        public override void AddServices()
        {
            base.AddServices();
            Camera camera = new Camera(base.Game);
            CameraDescription cameraDescription = new CameraDescription();
            cameraDescription.FieldOfView = MathHelper.ToRadians(45.0f);

            IGraphicsDeviceService graphicsDeviceService = (IGraphicsDeviceService)base.Game.Services.GetService(typeof(IGraphicsDeviceService));
            cameraDescription.AspectRatio = graphicsDeviceService.GraphicsDevice.Viewport.AspectRatio;
            cameraDescription.NearPlaneDistance = .01f;
            cameraDescription.FarPlaneDistance = 200.0f;
            // The camera sits 6.5 units along +Z and looks at the origin, which places the smoke
            // positions from AddSmoke in front of it.
            Vector3 pos = new Vector3(0.0f,0.0f, 6.5f);
            cameraDescription.Position = pos;
            cameraDescription.OriginReference = pos;
            cameraDescription.Target = Vector3.Zero;
            cameraDescription.UpVector = Vector3.Up;
            cameraDescription.RightVector = Vector3.UnitX;

            camera.Initialize(cameraDescription);
            base.Add(camera);

            // The camera service is looked up only after the camera has been added to the screen.
            cameraService = (ICameraService)base.Game.Services.GetService(typeof(ICameraService));

            pmc = new ParticleManagerComponent(base.Game);
            IntegrityDescription des = new IntegrityDescription();
            pmc.Initialize(des);
            base.Add(pmc);
        }
        
        public override void Update()
        {
            // The background fade does not begin until the title is fully opaque, and smoke only
            // starts once both fades are finished.
            if(titleAlpha < 255) {
                titleAlpha += 3;
            }
            else if(backgroundAlpha < 255)
            {
                backgroundAlpha += 3;
            }
            else
            {
                AddSmoke();
            }

            // The base update runs every frame, even on a frame that then changes screens.
            base.Update();

            // Pads are checked in order One to Four, and each branch returns, so when several pads
            // press Start together the lowest index becomes the primary player.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Start == ButtonState.Pressed)
            {
                selectSound.AddToQueue();
                screenManagerService.PrimaryPlayerIndex = PlayerIndex.One;
                Start();
                return;
            }
            if (GamePad.GetState(PlayerIndex.Two).Buttons.Start == ButtonState.Pressed)
            {
                selectSound.AddToQueue();
                screenManagerService.PrimaryPlayerIndex = PlayerIndex.Two;
                Start();
                return;
            }

            if (GamePad.GetState(PlayerIndex.Three).Buttons.Start == ButtonState.Pressed)
            {
                selectSound.AddToQueue();
                screenManagerService.PrimaryPlayerIndex = PlayerIndex.Three;
                Start();
                return; 
            }

            if (GamePad.GetState(PlayerIndex.Four).Buttons.Start == ButtonState.Pressed)
            {
                selectSound.AddToQueue();
                screenManagerService.PrimaryPlayerIndex = PlayerIndex.Four;
                Start();
                return;
            }

            // Start on enter key was pressed
            KeyboardState kb = Keyboard.GetState();
            // The keyboard path always makes player One the primary player.
            if (kb.IsKeyDown(Keys.Enter))
            {
                selectSound.AddToQueue();
                screenManagerService.PrimaryPlayerIndex = PlayerIndex.One;
                Start();
            }
        }

        public override void Draw()
        {
            spriteBatch.Begin();
            // The background is drawn first, behind the particles and titles, using the
            // second-phase alpha.
            spriteBatch.Draw(titleTexture, Vector2.Zero, new Color(255, 255, 255, (int)backgroundAlpha));
            spriteBatch.End();

            // The default depth-stencil state is set before the particles are drawn; alpha
            // blending is set afterwards for the title sprites.
            base.Game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            //this worker draws each particle
            base.Draw();

            base.Game.GraphicsDevice.BlendState = BlendState.AlphaBlend;

            spriteBatch.Begin();
            spriteBatch.Draw(avatarTitleTexture, avatarTitlePos, new Color(255, 255, 255, (int)titleAlpha));
            spriteBatch.Draw(scentWarsTitleTexture, scentWarsTitlePos, new Color(255, 255, 255, (int)titleAlpha));
            // The prompt and button use backgroundAlpha, so they appear only in the second fade
            // phase, after the titles.
            spriteBatch.DrawString(TitleScreen.Font18pt, "Press Start", pressStartPos, new Color(255, 255, 255, (int)backgroundAlpha));
            spriteBatch.Draw(startButtonTexture, startButtonRec, new Color(255, 255, 255, (int)backgroundAlpha));
            spriteBatch.End();
        }
        #endregion

        private void Start()
        {
            // The main menu is not shown directly; a TransitionScreen from this screen to it
            // becomes the current screen.
            MainMenuScreen mms = new MainMenuScreen(Game);
            TransitionScreen ts = new TransitionScreen(Game, this, mms);
            screenManagerService.CurrentScreen = ts;
        }

        private void AddSmoke()
        {
            // Two spice emitters sit left of centre and two skunk emitters right of centre, all at
            // y -3. One vector is reassigned between calls because it is passed by ref.
            Vector3 p = new Vector3(-2, -3, 0);
            pmc.AddParticle(ParticleManagerComponent.TYPE_SPICE_TITLE, 5, ref p);
            p = new Vector3(-2.5f, -3, 0);
            pmc.AddParticle(ParticleManagerComponent.TYPE_SPICE_TITLE, 5, ref p);

            p = new Vector3(2, -3, 0);
            pmc.AddParticle(ParticleManagerComponent.TYPE_SKUNK_TITLE, 5, ref p);
            p = new Vector3(2.5f, -3, 0);
            pmc.AddParticle(ParticleManagerComponent.TYPE_SKUNK_TITLE, 5, ref p);
        }
    }
}
