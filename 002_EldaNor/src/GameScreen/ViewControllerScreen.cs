/*
 * A controller-layout overlay screen that draws a controller picture framed by a border, plus a
 * B-button "Back" hint. Init must run after the public textures and fonts are assigned. It swaps
 * in its own Input service, and the first Update attaches an input listener. Pressing B plays a
 * sound and makes PauseScreen current.
 */
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EldaNor.Sound;

namespace EldaNor.GameScreen
{
	public class ViewControllerScreen : Screen, InputObserver
	{
		public PauseScreen PauseScreen;

		public Texture2D TitleTexture;

		public SpriteFont Font24pt;

		public SpriteFont Font18pt;

		public SpriteFont Font14pt;

		public Texture2D BButtonTexture;

		private Texture2D borderTexture;

		private IInputService oldInputService;

		private IInputService inputService;

		private InputListener inputListener;

		private Rectangle windowRec;

		private Rectangle bButtonRec;

		private Vector2 backPos;

		private SpriteBatch spriteBatch;

		private IScreenManagerService screenManagerService;

		private WorkEventSoundPlay backSound;

		private Texture2D shadowTexture;

		private Texture2D controllerTexture;

		public ViewControllerScreen( Microsoft.Xna.Framework.Game g )
            : base( g )
		{
            // The input service that is registered before Init replaces it is captured here.
            oldInputService = Game.Services.GetService( typeof( IInputService ) ) as IInputService;
		}

		/// <summary>
		/// TitleTexture, BButtonTexture and PauseScreen must be set before this runs. The window
		/// rectangle takes the title texture's size at the top-left corner.
		/// </summary>
		public void Init()
		{
			windowRec.Width = TitleTexture.Width;
			windowRec.Height = TitleTexture.Height;
			windowRec.X = 0;
			windowRec.Y = 0;
			// The B button is drawn at a third of its texture size, inset 15 px from the
			// bottom-left of the title-safe area. For example, with a safe area at Y 36, height
			// 648 and a 150 px texture, the height is 50 and Y = 648 + 36 - 50 - 15 = 619.
			bButtonRec.Width = BButtonTexture.Width / 3;
			bButtonRec.Height = BButtonTexture.Height / 3;
			bButtonRec.X = Game.GraphicsDevice.Viewport.TitleSafeArea.X + 15;
			bButtonRec.Y = Game.GraphicsDevice.Viewport.TitleSafeArea.Height + Game.GraphicsDevice.Viewport.TitleSafeArea.Y - bButtonRec.Height - 15;
			// The "Back" label starts 3 px right of the button and 3 px above its top.
			backPos.X = bButtonRec.X + bButtonRec.Width + 3;
			backPos.Y = bButtonRec.Y - 3;
			spriteBatch = new SpriteBatch( Game.GraphicsDevice );
            screenManagerService = Game.Services.GetService( typeof( IScreenManagerService ) ) as IScreenManagerService;
			Input input = new Input( Game );
			input.Initialize( new IntegrityDescription() );
			// The existing IInputService is removed before the new Input is added, because the
			// service container holds one provider per type. Adding it as a child keeps it updated
			// with this screen.
			Game.Services.RemoveService( typeof( IInputService ) );
			Game.Services.AddService( typeof( IInputService ), input );
			Add( input );
            IAudioEngineService audioEngineService = Game.Services.GetService(typeof(IAudioEngineService)) as IAudioEngineService;
			backSound = new WorkEventSoundPlay();
			backSound.SoundBank = audioEngineService.SoundBank;
			backSound.SoundName = "Back";
			backSound.AddToWorkQueueMethod = Worker.AddNormal;
			borderTexture = ( Game.Content.Load<Texture2D>( "Border" ) );
			shadowTexture = ( Game.Content.Load<Texture2D>( "DarkBox" ) );
			controllerTexture = ( Game.Content.Load<Texture2D>( "Controller1" ) );
		}

		public override void Update()
		{
			base.Update();
			// The listener is created on the first Update, after Init has registered the new input
			// service. The service looked up here is that replacement.
			if ( inputListener == null )
			{
                inputService = Game.Services.GetService( typeof( IInputService ) ) as IInputService;
				inputListener = new InputListener( Game, this );
				Add( inputListener );
			}
		}

		public override void Draw()
		{
			base.Draw();
			spriteBatch.Begin();
			// All three layers fill the same rectangle in draw order, so the border ends up on top
			// of the controller and the dark box behind both.
			spriteBatch.Draw( shadowTexture, windowRec, Color.White );
			spriteBatch.Draw( controllerTexture, windowRec, Color.White );
			spriteBatch.Draw( borderTexture, windowRec, Color.White );
			spriteBatch.Draw( BButtonTexture, bButtonRec, Color.White );
			spriteBatch.DrawString( Font14pt, "Back", backPos, Color.White );
			spriteBatch.End();
		}

		private void IncrementIndex()
		{
		}

		private void DecrementIndex()
		{
		}

		public void LeftStickComplete()
		{
		}

		public void DPadComplete()
		{
		}

		public void AButtonPress()
		{
		}

		/// <summary>
		/// The back sound is queued on the normal worker before the switch. If PauseScreen is still
		/// null, the current screen is set to null.
		/// </summary>
		public void BButtonPress()
		{
			backSound.AddToQueue();
			screenManagerService.CurrentScreen = PauseScreen;
		}
	}
}
