/*
 * Shows the team-choice menu over a 3D scene with the player's avatar, two barracks models and
 * blob shadows on a floor. The constructor lays out the 2D menu and button hints in the title-safe
 * area and prepares the sounds, and AddServices builds the camera, particles, avatar and models.
 * Stick and D-pad callbacks move a two-entry selection, which swaps the barracks pair and the
 * avatar lighting. Update fades in the title, then the background, then emits smoke, and lazily
 * attaches input. The A button starts the first stage for the chosen team; the B button returns to
 * the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;
using EldaNor.ParticleSystem;
using EldaNor.CommonDescription;
using EldaNor.Stage;

namespace EldaNor.GameScreen {
	public class TeamSelectionScreen : GameScreen,InputObserver {
		
		private IInputService inputService;
		private InputListener inputListener;

		/// <summary>
		/// Entry 0 is the Spicers team and entry 1 the Skunkers team; the index checks in
		/// AButtonPress, IncrementIndex, DecrementIndex and AddSmoke rely on this order.
		/// </summary>
		private List<string> menuItems = new List<string>();
		private int menuItemIndex = 0;
		private GamePadDPad prevDPad;
        /// <summary>
        /// Last left-stick value seen, so a move fires only when the stick crosses into a
        /// direction, not while it is held.
        /// </summary>
        private Vector2 prevLeftStick = Vector2.Zero;

		private Vector2 menuPos;

		private Rectangle aButtonRec;
		private Vector2 selectPos;
		private Rectangle bButtonRec;
		private Vector2 backPos;

		private Vector2 chooseTeamPos;

		private WorkEventSoundPlay selectSound;
		private WorkEventSoundPlay nextMenuSound;
		private WorkEventSoundPlay backSound;

		private AvatarDescription avatarDesc;
		private AvatarRenderer avatarRenderer;
		private AvatarAnimation avatarAnimation;

		private BasicComponent spiceBarracks;
		private BasicComponent spiceBarracks2;
		/// <summary>
		/// The skunk pair is built but not added in AddServices; the index methods swap it with the
		/// spice pair.
		/// </summary>
		private BasicComponent skunkBarracks;
		private BasicComponent skunkBarracks2;
		private BasicComponent floor;

		private Model shadow;
		private Texture2D shadowTexture;
		private Matrix[] shadowBones;
		private Matrix shadowWorld;
		private ICameraService cameraService;

		private ParticleManagerComponent pmc;

		/// <summary>
		/// Both fades start at 0 and rise by 3 per update, the title first and then the background.
		/// </summary>
		private byte titleAlpha;
		private byte backgroundAlpha;

		public TeamSelectionScreen(Game g) : base(g) {
			menuItems.Add("Spicers");
			menuItems.Add("Skunkers");

			spriteBatch = new SpriteBatch(g.GraphicsDevice);
			screenManagerService = (IScreenManagerService)g.Services.GetService(typeof(IScreenManagerService));

			menuPos.X = (float)g.GraphicsDevice.Viewport.TitleSafeArea.X + 40;
			menuPos.Y = (float)g.GraphicsDevice.Viewport.TitleSafeArea.Y + 150;

			// The button textures and Font14pt are read here, so they must already be loaded when
			// this screen is constructed.
			aButtonRec.Width = aButtonTexture.Width / 3;
			aButtonRec.Height = aButtonTexture.Height / 3;
			aButtonRec.X = g.GraphicsDevice.Viewport.TitleSafeArea.X + 5;
			aButtonRec.Y = g.GraphicsDevice.Viewport.TitleSafeArea.Y + g.GraphicsDevice.Viewport.TitleSafeArea.Height - aButtonRec.Height - 5;

			selectPos.X = aButtonRec.X + aButtonRec.Width + 3;
			selectPos.Y = aButtonRec.Y - 3;

			bButtonRec.Width = bButtonTexture.Width / 3;
			bButtonRec.Height = bButtonTexture.Height / 3;
			Vector2 strSize = GameScreen.Font14pt.MeasureString("Select");
			// The B hint is placed after the measured width of "Select" plus a 15 pixel gap, so it
			// moves with the font.
			bButtonRec.X = (int)(selectPos.X + strSize.X + 15);
			bButtonRec.Y = aButtonRec.Y;

			backPos.X = bButtonRec.X + bButtonRec.Width + 3;
			backPos.Y = bButtonRec.Y - 3;

			chooseTeamPos.X = (float)Game.GraphicsDevice.Viewport.TitleSafeArea.X+40;
			chooseTeamPos.Y = Game.GraphicsDevice.Viewport.TitleSafeArea.Y + 70;

			IAudioEngineService audioService = (IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService));
			selectSound = new WorkEventSoundPlay();
			selectSound.SoundBank = audioService.SoundBank;
			selectSound.SoundName = "Select";
			// The sounds are queued on the normal work queue rather than played directly when
			// triggered.
			selectSound.AddToWorkQueueMethod = Worker.AddNormal;

			nextMenuSound = new WorkEventSoundPlay();
			nextMenuSound.SoundBank = audioService.SoundBank;
			nextMenuSound.SoundName = "Next Menu";
			nextMenuSound.AddToWorkQueueMethod = Worker.AddNormal;

			backSound = new WorkEventSoundPlay();
			backSound.SoundBank = audioService.SoundBank;
			backSound.SoundName = "Back";
			backSound.AddToWorkQueueMethod = Worker.AddNormal;
		}

		public override void AddServices() {
			base.AddServices();

			Camera c = new Camera(Game);
			CameraDescription cd = new CameraDescription();
			cd.FieldOfView = MathHelper.ToRadians(45.0f);
			IGraphicsDeviceService graphicsDeviceService = (IGraphicsDeviceService)Game.Services.GetService(typeof(IGraphicsDeviceService));
			cd.AspectRatio = graphicsDeviceService.GraphicsDevice.Viewport.AspectRatio;
			cd.NearPlaneDistance = .01f;
			cd.FarPlaneDistance = 200;
			// The camera sits 5 units along +Z looking at the origin, where the avatar and
			// barracks are placed.
			Vector3 camPos = new Vector3(0, 0, 5);
			cd.Position = camPos;
			cd.OriginReference = camPos;
			cd.Target = Vector3.Zero;
			cd.UpVector = Vector3.Up;
			cd.RightVector = Vector3.UnitX;
			c.Initialize(cd);
			this.Add(c);

			pmc = new ParticleManagerComponent(Game);
			IntegrityDescription id = new IntegrityDescription();
			pmc.Initialize(id);
			this.Add(pmc);

			avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Celebrate);

			// A random avatar is the fallback when the primary player is not signed in or their
			// avatar is not valid.
			avatarDesc = AvatarDescription.CreateRandom();
			IScreenManagerService screenManagerService = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));
			if (Gamer.SignedInGamers[screenManagerService.PrimaryPlayerIndex] != null) {
				avatarDesc = Gamer.SignedInGamers[screenManagerService.PrimaryPlayerIndex].Avatar;
				if (!avatarDesc.IsValid) {
					avatarDesc = AvatarDescription.CreateRandom();
				}
			}
			avatarRenderer = new AvatarRenderer(avatarDesc, true);

			cameraService = (ICameraService)Game.Services.GetService(typeof(ICameraService));
			// The 180 degree turn makes the avatar face the camera; its feet at y = -1.3 match the
			// floor height.
			this.avatarRenderer.World = Matrix.CreateRotationY(MathHelper.ToRadians(180.0f)) * Matrix.CreateTranslation(new Vector3(0.0f, -1.3f, 1.0f));
			// View and projection are copied once here, so the avatar does not follow later camera
			// changes.
			this.avatarRenderer.Projection = this.cameraService.DrawDescription.Projection;
			this.avatarRenderer.View = this.cameraService.DrawDescription.View;

			// One description object is reused for every model; TextureNames is cleared before
			// each reuse, while ModelName stays "Barracks" until the floor.
			BasicComponentDescription d = new BasicComponentDescription();
			d.TextureNames.Add("MatterhornBarracks");
			d.ModelName = "Barracks";
			d.World = Matrix.CreateTranslation(new Vector3(-1.5f, .7f, -1.0f));
			spiceBarracks = new BasicComponent(Game);
			spiceBarracks.Initialize(d);
			this.Add(spiceBarracks);

			d.TextureNames.Clear();
			d.TextureNames.Add("FijiBarracks");
			d.World = Matrix.CreateTranslation(new Vector3(1.5f, .7f, -1f));
			spiceBarracks2 = new BasicComponent(Game);
			spiceBarracks2.Initialize(d);
			this.Add(spiceBarracks2);

			d.TextureNames.Clear();
			d.TextureNames.Add("SkunkBarracks1");
			// The skunk barracks use the same two positions as the spice pair, so the swap keeps
			// the layout and the spice-based shadows in Draw still fit.
			d.World = Matrix.CreateTranslation(new Vector3(-1.5f, .7f, -1.0f));
			skunkBarracks = new BasicComponent(Game);
			skunkBarracks.Initialize(d);

			d.TextureNames.Clear();
			d.TextureNames.Add("SkunkBarracks2");
			d.World = Matrix.CreateTranslation(new Vector3(1.5f, .7f, -1f));
			skunkBarracks2 = new BasicComponent(Game);
			skunkBarracks2.Initialize(d);

			d.TextureNames.Clear();
			d.TextureNames.Add("TitleFloor");
			d.ModelName = "Floor";
			d.World = Matrix.CreateTranslation(new Vector3(0, -1.3f, 0));
			floor = new BasicComponent(Game);
			floor.Initialize(d);
			floor.DrawOrder = 100;
			this.Add(floor);

			// The shadow sits at the avatar's position raised by 0.01, y = -1.29, just above the
			// floor at -1.3 instead of in its plane.
			Vector3 v = this.avatarRenderer.World.Translation;
			v.Y += .01f;
			Matrix.CreateTranslation(ref v, out this.shadowWorld);
			this.shadow = Game.Content.Load<Model>("Shadow");
			this.shadowTexture = Game.Content.Load<Texture2D>("ShadowTexture");
			// The bone array is sized once from the shadow model's bone count.
			if (this.shadowBones == null) {
				this.shadowBones = new Matrix[this.shadow.Bones.Count];
			}
		}


		public void LeftStickComplete() {
			// Edge detection: Y going from 0 to 0.8 moves up once, and staying at 0.9 the next
			// call does nothing until the stick returns to 0 or below.
			if (inputService.LeftStick.Y > 0 && prevLeftStick.Y <= 0) {
				DecrementIndex();
			}
			if (inputService.LeftStick.Y < 0 && prevLeftStick.Y >= 0) {
				IncrementIndex();
			}
			prevLeftStick = inputService.LeftStick;
		}

		public void DPadComplete() {
			// The D-pad acts on its current pressed state each call; if Up and Down are both
			// pressed, the index moves back and forth and two sounds play.
			GamePadDPad dPad = inputService.DPad;
			if (dPad.Up == ButtonState.Pressed) {
				DecrementIndex();
			}
			if (inputService.DPad.Down == ButtonState.Pressed) {
				IncrementIndex();
			}
			prevDPad = inputService.DPad;
		}

		public void AButtonPress() {
			selectSound.AddToQueue();
			StageDescription stageDesc = new StageDescription();
			// Index 0 (Spicers) starts the first stage with true, and any other index with false.
			if (menuItemIndex == 0) {
				stageDesc.InitToFirstStage(true);
			} else {
				stageDesc.InitToFirstStage(false);
			}
			// The stage description is stored on the shared screen manager before the transition
			// to the stage screen becomes current.
			screenManagerService.GameDescription = stageDesc;
			StageScreen stageScreen = new StageScreen(Game);
			TransitionScreen transition = new TransitionScreen(Game, this, stageScreen);
			screenManagerService.CurrentScreen = transition;
		}

		public void BButtonPress() {
			backSound.AddToQueue();
			TransitionScreen transition = new TransitionScreen(Game, this, new MainMenuScreen(Game));
			screenManagerService.CurrentScreen = transition;
		}

		private void IncrementIndex() {
			nextMenuSound.AddToQueue();
			// With two items, index 1 wraps to 0.
			menuItemIndex++;
			if (menuItemIndex >= menuItems.Count) {
				menuItemIndex = 0;
			}

			// Besides moving the index, this swaps which barracks pair is a child component and
			// sets the avatar lighting for the team. Lighting is set only here and in
			// DecrementIndex, so until the first move the avatar keeps the renderer's own
			// lighting.
			if (menuItemIndex == 0) {
				this.Remove(skunkBarracks);
				this.Remove(skunkBarracks2);
				this.Add(spiceBarracks);
				this.Add(spiceBarracks2);
				avatarRenderer.LightColor = CommonDescription.CommonDescription.TEAM_SPICE_DIRECT_LIGHT_COLOR;
				avatarRenderer.AmbientLightColor = CommonDescription.CommonDescription.TEAM_SPICE_AMBIENT_LIGHT_COLOR;
			} else {
				this.Remove(spiceBarracks);
				this.Remove(spiceBarracks2);
				this.Add(skunkBarracks);
				this.Add(skunkBarracks2);
				avatarRenderer.LightColor = CommonDescription.CommonDescription.TEAM_SKUNK_DIRECT_LIGHT_COLOR;
				avatarRenderer.AmbientLightColor = CommonDescription.CommonDescription.TEAM_SKUNK_AMBIENT_LIGHT_COLOR;
			}
		}

		private void DecrementIndex() {
			nextMenuSound.AddToQueue();
			// Index 0 wraps to Count - 1, which is 1 for two items.
			menuItemIndex--;
			if (menuItemIndex < 0) {
				menuItemIndex = menuItems.Count - 1;
			}

			if (menuItemIndex == 0) {
				this.Remove(skunkBarracks);
				this.Remove(skunkBarracks2);
				this.Add(spiceBarracks);
				this.Add(spiceBarracks2);
				avatarRenderer.LightColor = CommonDescription.CommonDescription.TEAM_SPICE_DIRECT_LIGHT_COLOR;
				avatarRenderer.AmbientLightColor = CommonDescription.CommonDescription.TEAM_SPICE_AMBIENT_LIGHT_COLOR;
			} else {
				this.Remove(spiceBarracks);
				this.Remove(spiceBarracks2);
				this.Add(skunkBarracks);
				this.Add(skunkBarracks2);
				avatarRenderer.LightColor = CommonDescription.CommonDescription.TEAM_SKUNK_DIRECT_LIGHT_COLOR;
				avatarRenderer.AmbientLightColor = CommonDescription.CommonDescription.TEAM_SKUNK_AMBIENT_LIGHT_COLOR;
			}
		}

		public override void Update() {
			// 255 is a multiple of 3, so each byte reaches exactly 255 after 85 updates without
			// wrapping; smoke starts only after both fades finish, about 170 updates.
			if (titleAlpha < 255) {
				titleAlpha += 3;
			} else if (backgroundAlpha < 255) {
				backgroundAlpha += 3;
			} else {
				AddSmoke();
			}

			base.Update();

			// Input is attached on the first Update rather than in the constructor, so menu input
			// starts only once updating begins.
			if (inputService == null) {

				inputService = (IInputService)Game.Services.GetService(typeof(IInputService));
				inputListener = new InputListener(Game, this);
				this.Add(inputListener);

			}
			// The animation advances only once the avatar renderer reports it is loaded.
			if (avatarRenderer.IsLoaded) {
				avatarAnimation.Update(screenManagerService.UpdateTime.ElapsedGameTime, true);
			}
		}

		public override void Draw() {
			spriteBatch.Begin();
			// The full-screen background is drawn before the 3D scene and fades in through
			// backgroundAlpha.
			spriteBatch.Draw(titleTexture, Vector2.Zero, new Color((byte)255, (byte)255, (byte)255, backgroundAlpha));
			spriteBatch.End();

			// The sprite batch changes device state, so depth testing is restored before the
			// components draw; alpha blending is then set for the textured shadows.
			Game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			base.Draw();
			Game.GraphicsDevice.BlendState = BlendState.AlphaBlend;

			foreach (ModelMesh mesh in this.shadow.Meshes) {
				foreach (BasicEffect effect in mesh.Effects) {
					effect.EnableDefaultLighting();

					// Diffuse map.
					if (this.shadowTexture != null) {
						effect.TextureEnabled = true;
						effect.Texture = this.shadowTexture;
					}

					effect.World = this.shadowWorld;
					effect.View = this.cameraService.DrawDescription.View;
					effect.Projection = this.cameraService.DrawDescription.Projection;
				}
				mesh.Draw();
			}

			//spiceBarracks shadow
			foreach (ModelMesh mesh in this.shadow.Meshes) {
				foreach (BasicEffect effect in mesh.Effects) {
					effect.EnableDefaultLighting();

					// Diffuse map.
					if (this.shadowTexture != null) {
						effect.TextureEnabled = true;
						effect.Texture = this.shadowTexture;
					}

					// The shadow is stretched 3 by 1.5 to fit under a barracks; 0.7 - 1.99 puts it
					// at y = -1.29, the same height as the avatar's shadow.
					Matrix m = Matrix.CreateScale(3f, 1f, 1.5f);
					Vector3 vec = spiceBarracks.MapComponentDescription.World.Translation;
					vec.Y -= 1.99f;
					m *= Matrix.CreateTranslation(vec);
					effect.World = m;
					effect.View = this.cameraService.DrawDescription.View;
					effect.Projection = this.cameraService.DrawDescription.Projection;
				}
				mesh.Draw();
			}

			//spiceBarracks2 shadow
			foreach (ModelMesh mesh in this.shadow.Meshes) {
				foreach (BasicEffect effect in mesh.Effects) {
					effect.EnableDefaultLighting();

					// Diffuse map.
					if (this.shadowTexture != null) {
						effect.TextureEnabled = true;
						effect.Texture = this.shadowTexture;
					}

					Matrix m = Matrix.CreateScale(3f, 1f, 1.5f);
					Vector3 vec = spiceBarracks2.MapComponentDescription.World.Translation;
					vec.Y -= 1.99f;
					m *= Matrix.CreateTranslation(vec);
					effect.World = m;
					effect.View = this.cameraService.DrawDescription.View;
					effect.Projection = this.cameraService.DrawDescription.Projection;
				}
				mesh.Draw();
			}

			// The avatar is drawn after the shadows using the current bone transforms and
			// expression from the animation.
			avatarRenderer.Draw(avatarAnimation.BoneTransforms, avatarAnimation.Expression);

			float pos = menuPos.Y;

			spriteBatch.Begin();
            spriteBatch.DrawString(Font24pt, "Choose Team", chooseTeamPos, new Color((byte)255, (byte)255, (byte)255, titleAlpha));
			// Items are stacked 50 pixels apart; the selected one is white and the others grey,
			// and all fade with titleAlpha.
			for (int i = 0; i < menuItems.Count; i++) {
				if ( i == menuItemIndex) {
					spriteBatch.DrawString(Font18pt, menuItems[i], new Vector2(menuPos.X, pos), new Color((byte)255, (byte)255, (byte)255, titleAlpha));
				} else {
					spriteBatch.DrawString(Font18pt, menuItems[i], new Vector2(menuPos.X, pos), new Color((byte)100,(byte)100,(byte)100, titleAlpha));
				}
				pos += 50;
			}
			// The button hints are drawn fully opaque and do not take part in the fade.
			spriteBatch.Draw(aButtonTexture, aButtonRec, Color.White);
			spriteBatch.DrawString(Font14pt, "Select", selectPos, Color.White);
			spriteBatch.Draw(bButtonTexture, bButtonRec, Color.White);
			spriteBatch.DrawString(Font14pt, "Back", backPos, Color.White);

			spriteBatch.End();
			spriteBatch.Begin();
			spriteBatch.End();
		}

		private void AddSmoke() {
			Vector3 pos = new Vector3(-2, -3, 0);
			// Smoke rises from two points at x = -3 and x = 3, y = -1, with the particle type
			// matching the selected team.
			if (menuItemIndex == 0) {
				pos = new Vector3(3, -1, 0);
				pmc.AddParticle(ParticleManagerComponent.TYPE_SPICE_TITLE, 5, ref pos);
				pos = new Vector3(-3, -1, 0);
				pmc.AddParticle(ParticleManagerComponent.TYPE_SPICE_TITLE, 5, ref pos);
			} else {
				pos = new Vector3(-3, -1, 0);
				pmc.AddParticle(ParticleManagerComponent.TYPE_SKUNK_TITLE, 5, ref pos);
				pos = new Vector3(3, -1, 0);
				pmc.AddParticle(ParticleManagerComponent.TYPE_SKUNK_TITLE, 5, ref pos);
			}
		}
	}
}
