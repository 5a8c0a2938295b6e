/*
 * Shows a loading screen for a stage while a queued work event builds and initialises the stage's
 * component, then hands over to a fade transition into the gameplay screen. On its first update it
 * creates one load event, gives it the stage description and a new gameplay screen, and queues it.
 * Each later update checks that event's state. Draw paints the level sky, a spinning load icon and
 * the level label, and for the first winter stage it also draws a controller image that fades in.
 * The label text is rebuilt on every update from the stage description.
 */
using System;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Integrity.Screen;
using Integrity.Work;
using Integrity.Component;

using EldaNor.Stage;
using EldaNor.Grunt;
using EldaNor.Player;


namespace EldaNor.GameScreen
{
    public class StageScreen : GameScreen 
    {
        private Texture2D backGround;
        private Rectangle backgroundRec;

        private WorkEventLoad load;
        private String levelString;
        private Vector2 levelStringPos;

        private Texture2D loadSpinner;
        private Vector2 loadSpinnerPos;
        private Vector2 loadSpinnerOrigin;
        private float rotation;
        private bool drawController = false;
        private Texture2D controller;
        private byte controllerAlpha = 0;
        private byte textAlpha = 255;


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="g"></param>
        public StageScreen(Game g) : 
            base(g)
        {
            // The sky texture name is the level name with "Sky" appended. The rectangle keeps its
            // default zero X and Y, so the 2560 by 720 image is drawn from the top-left corner.
            backGround = g.Content.Load<Texture2D>(this.stageDescription.LevelName +"Sky");
            Viewport vp = g.GraphicsDevice.Viewport;
            backgroundRec.Width = 2560;
            backgroundRec.Height = 720;

            this.loadSpinner = g.Content.Load<Texture2D>("LoadSpinner");
            // The spinner is drawn at a 0.25 scale about its centre (the origin below), so its
            // centre is placed on x = 640.
            loadSpinnerPos.X = 640;
            // Half the texture height, cut to a quarter by the 0.25 draw scale, puts the bottom
            // edge of the scaled spinner on the title-safe bottom. For a 256-pixel texture that is
            // 256 / 2 / 4 = 32 pixels above it, using integer division.
            loadSpinnerPos.Y = g.GraphicsDevice.Viewport.TitleSafeArea.Bottom 
                - (this.loadSpinner.Height / 2) / 4;
            loadSpinnerOrigin.X = this.loadSpinner.Width / 2;
            loadSpinnerOrigin.Y = this.loadSpinner.Height /2;

            levelStringPos.Y = g.GraphicsDevice.Viewport.TitleSafeArea.Bottom - 50;
            levelStringPos.X = g.GraphicsDevice.Viewport.TitleSafeArea.Left;

            controller = g.Content.Load<Texture2D>("Controller1");

        }

        /// <summary>
        /// Update the screen. Normally used to update the state machines in the components of a screen.
        /// </summary>
        public override void Update()
        {
            // Only the level named "Matterhorn" gets the winter label, and only its stage 1 turns
            // on the controller image. Any other level name gets the summer label.
            if (this.stageDescription.LevelName.Equals("Matterhorn"))
            {
                this.levelString = "Loading:  Winter Stage " + this.stageDescription.StageNumber;

                if (this.stageDescription.StageNumber == 1)
                {
              
                    this.drawController = true;
                }
            }
            else
            {
                this.levelString = "Loading:  Summer Stage " + this.stageDescription.StageNumber;
            }

            // textAlpha starts at 255, so this fade-in only runs after something else has lowered
            // it.
            if (this.textAlpha < 255)
            {
                this.textAlpha += 3;
            }
        
            base.Update();
            // The load event is made once, on the first update. All its fields are set before
            // AddToQueue so that the queued work finds its description and game already in place.
            if (load == null)
            {
                load = new WorkEventLoad();
                load.gps = new GamePlayScreen(Game);
                load.AddToWorkQueueMethod = Worker.AddNormal;
                load.Game = Game;
                load.Description = stageDescription;
                load.st = this;
                load.AddToQueue();
                
            }


            if (load.StateEntity.State == WorkState.COMPLETE_STATE)
            {

            
                // Polled each update; once the load completes, the transition is built (it removes
                // and disposes this screen's services and adds the gameplay screen's), the stage is
                // added to the gameplay screen and the transition becomes current.
                load.ts = new TransitionScreen(this.Game, this, this.load.gps);
                load.Component.AddToScreen(load.gps);
                screenManagerService.CurrentScreen = load.ts;

            }

            // Blocks the update thread for at least one millisecond on every update.
            Thread.Sleep(1);
        }

        /// <summary>
        /// Draw the screen.
        /// </summary>
        public override void Draw()
        {
            base.Draw();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.Draw(backGround, backgroundRec, Color.White);

            // The spinner turns 0.02 radians per draw call rather than per unit of time, so its
            // speed follows the frame rate.
            this.rotation = updateRotation(this.rotation, 1.0f);

            spriteBatch.Draw(this.loadSpinner, loadSpinnerPos, null,
                Color.White, this.rotation, this.loadSpinnerOrigin,
                0.25f, SpriteEffects.None, 1.0f);


            if (this.levelString != null)
            {
                spriteBatch.DrawString(GameScreen.Font24pt, this.levelString,
                    this.levelStringPos, new Color((byte)255, (byte)255, (byte)255, this.textAlpha));
            }

            if (this.drawController)
            {
                spriteBatch.Draw(this.controller, Vector2.Zero,
                    new Color((byte)255, (byte)255, (byte)255, this.controllerAlpha));

                // The alpha rises by one per draw from 0 and is held at 254. At 254 the increment
                // gives 255, which the check pulls back to 254, so the byte never wraps.
                controllerAlpha++;
                if (this.controllerAlpha >= 254)
                {
                    controllerAlpha = 254;
                }

            }


            spriteBatch.End();
        }

        /// <summary>
        /// Adds 0.02 times direction to the angle and wraps the result into 0..2π. For example,
        /// 6.27 + 0.02 = 6.29 is above 2π (about 6.2832) and becomes about 0.0068; a negative
        /// result has 2π added instead.
        /// </summary>
        private float updateRotation(float value, float direction)
        {
            float temp = value;
            temp += 0.02f * direction;

            if (temp < 0)
                temp = MathHelper.TwoPi + temp;
            else if (temp > MathHelper.TwoPi)
                temp -= MathHelper.TwoPi;

            return (temp);
        }

        #region Work Events

        /// <summary>
        /// Carries the load's inputs (game and stage description) and its output (the stage
        /// component). It also holds the gameplay and transition screens that the stage screen sets
        /// on it.
        /// </summary>
        private class WorkEventLoad : WorkEvent
        {
            public EldaNor.Stage.StageDescription Description;
            public EldaNor.Stage.StageComponent Component;
            public Game Game;
            public GamePlayScreen gps;
            public TransitionScreen ts;
            public StageScreen st;

            public override void Execute()
            {
                

                this.Component = new Stage.StageComponent(Game);

                Component.Initialize(Description);
                // base.Execute is called only after the stage component exists and has been
                // initialised with the description.
                base.Execute();


            }
        }
        #endregion
    }
}
