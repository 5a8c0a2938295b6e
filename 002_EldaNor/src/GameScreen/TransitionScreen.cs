/*
 * Cross-fades from one screen to another over one second, using a full-screen overlay texture
 * whose alpha rises and then falls. The constructor removes the outgoing screen's services and
 * disposes it. It adds the incoming screen's services at once, except for a team selection screen,
 * whose services are added on the first draw after the halfway point. Update derives the alpha
 * from game time elapsed since its first call and makes the incoming screen current once two
 * halfway periods have passed. Draw shows the outgoing screen under the overlay before halfway and
 * the incoming screen after it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Integrity.Work;
using Integrity.Component;
using Integrity.Screen;

using EldaNor.Projectile;

namespace EldaNor.GameScreen
{
    public class TransitionScreen : GameScreen 
    {

        public GameScreen FromScreen;
        public GameScreen ToScreen;

        private bool halfWay = false;
        /// <summary>
        /// Zero marks that no start time has been taken yet; the first Update stores the total game
        /// time here.
        /// </summary>
        private double initialTime = 0.0;
        private double halfWayTime = 0.5;
        private int alphaValue = 0;
        private Texture2D blankTexture;

        private bool firstToDraw = false;


        public TransitionScreen(Game g, GameScreen fs, GameScreen ts)
            : base(g)
        {
            screenManagerService = (IScreenManagerService)g.Services.GetService(typeof(IScreenManagerService));


            spriteBatch = new SpriteBatch(g.GraphicsDevice);
            
            blankTexture = g.Content.Load<Texture2D>("TransitionScreen");

            FromScreen = fs;
            FromScreen.RemoveServices();
            FromScreen.Dispose();
           
            ToScreen = ts;

 
            if (ToScreen is TeamSelectionScreen)
            {
                this.firstToDraw = true;
            }
            else
            {
                ToScreen.AddServices();
            }
 
                       
        }

       
        public override void Update()
        {
            base.Update();
            if (this.initialTime == 0.0)
            {
                this.initialTime = screenManagerService.UpdateTime.TotalGameTime.TotalSeconds;
            }

            double drawTime = screenManagerService.UpdateTime.TotalGameTime.TotalSeconds - this.initialTime;

            // On the first update the elapsed time is exactly zero, so the alpha and the current
            // screen stay unchanged for that frame.
            if (drawTime == 0) return;

       
            // With halfWayTime at 0.5, the alpha at 0.25 s is (int)(0.5 * 255) = 127, and at 0.75
            // s it is 255 - 127 = 128. From 1.0 s on, the incoming screen becomes current.
            if (drawTime < this.halfWayTime)
            {
                this.alphaValue = (int)(drawTime/this.halfWayTime * 255);
            }
            else if (drawTime < 2*this.halfWayTime)
            {
                this.halfWay = true;
                this.alphaValue = 255 - (int)((drawTime - this.halfWayTime)/this.halfWayTime*255);
            }
            else
            {
                
                screenManagerService.CurrentScreen = ToScreen;
                
            }


            
           
        }

        public override void Draw()
        {
            base.Draw();
            spriteBatch.Begin();
            // Take care of the first run boolean.

            if (!this.halfWay)
            {
                FromScreen.Draw();
                spriteBatch.Draw(blankTexture,new Rectangle(0,0,Game.GraphicsDevice.Viewport.Width, Game.GraphicsDevice.Viewport.Height), new Color((byte)255, (byte)255, (byte)255, (byte)this.alphaValue));
            }
            else
            {
                if (this.firstToDraw)
                {
                    ToScreen.AddServices();
                }
                // Cleared after the first halfway draw, so a team selection screen's services are
                // added only once.
                this.firstToDraw = false;
                ToScreen.Draw();

                spriteBatch.Draw(blankTexture, new Rectangle(0, 0, Game.GraphicsDevice.Viewport.Width, Game.GraphicsDevice.Viewport.Height), new Color((byte)255, (byte)255, (byte)255, (byte)this.alphaValue));
            }

            spriteBatch.End();
        }


        
    }
}
