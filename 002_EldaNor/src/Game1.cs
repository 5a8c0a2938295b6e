/*
 * The XNA game entry: sets up a 1280x720 window, builds the screen manager with the audio banks,
 * opens on the title screen, and hands every Update and Draw to the screen manager.
 */
using Integrity.Component;
using Integrity.Screen;
using Integrity.Avatar;
using Integrity.Utils;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using EldaNor.GameScreen;
using EldaNor.Sound;

namespace EldaNor
{
	public class Game1 : Microsoft.Xna.Framework.Game
	{
		private GraphicsDeviceManager graphics;
		private ScreenManager screenManager;
		public Game1()
		{
			// Turning off the fixed time step makes Update run once per frame at a variable
			// interval, not at a fixed rate.
			IsFixedTimeStep = false;
			graphics = new GraphicsDeviceManager( this );
			graphics.PreferredBackBufferWidth = 1280;
			graphics.PreferredBackBufferHeight = 720;
			graphics.PreferMultiSampling = true;
			// MonoGame asks the first device for 32 samples, which few drivers offer, and Mesa's llvmpipe
			// (the renderer under Xvfb) now and then crashes drawing multisampled frames, so the back
			// buffer has one sample.
			graphics.PreparingDeviceSettings += ( sender, e ) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 0;
			Components.Add( new GamerServicesComponent( this ) );
			Content.RootDirectory = "Content";
		}

		/// <summary>
		/// ScreenManager.Initialize must run before Instance is read. screenManager must be
		/// assigned before base.Initialize, because XNA calls LoadContent from inside
		/// base.Initialize and LoadContent uses it.
		/// </summary>
		protected override void Initialize()
		{
			AudioEngineDescription audioEngineDescription = new AudioEngineDescription();
			audioEngineDescription.AudioEngineName = "Content/Audio/ASWxactproject.xgs";
			audioEngineDescription.SoundBankName = "Content/Audio/Sound Bank.xsb";
			audioEngineDescription.WaveBankName = "Content/Audio/Wave Bank.xwb";
			// The 3D sound names are passed as a list so the audio engine knows which cues are
			// positional.
			audioEngineDescription.SoundNames3D = EldaNor.Sound.SoundId.Sounds3D.ToList();
			ScreenManager.Initialize( this, audioEngineDescription );
			screenManager = ScreenManager.Instance;
			base.Initialize();
		}

		protected override void LoadContent()
		{
			// The pool is constructed only for what its constructor does, since no reference to it
			// is kept.
			new AvatarAnimationPool( this ); 
			// The title screen registers its services before it becomes current, so they exist on
			// its first update.
			TitleScreen titleScreen = new TitleScreen( this );
			titleScreen.AddServices();
			screenManager.CurrentScreen = titleScreen;
		}

		protected override void UnloadContent()
		{
		}

		protected override void Update( GameTime gameTime )
		{
			screenManager.Update( gameTime );
			base.Update( gameTime );
		}

		protected override void Draw( GameTime gameTime )
		{
			// The depth-stencil state is reset to Default every frame because SpriteBatch.Begin
			// switches it off, and 3D drawing would otherwise lose depth testing.
			GraphicsDevice.Clear( Color.Black );
			GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			screenManager.Draw();
			base.Draw( gameTime );
		}
	}
}
