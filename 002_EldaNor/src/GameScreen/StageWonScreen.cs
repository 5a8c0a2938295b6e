/*
 * Shows a stage-complete message. Draw runs the base screen's drawing, then the gameplay screen,
 * then the text in its own sprite batch, so the text lands on top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Integrity.Screen;
using Integrity.Component;
using Integrity.Work;
using EldaNor.Player;

namespace EldaNor.GameScreen
{
    public class StageWonScreen : GameScreen
    {
        /// <summary>
        /// Must be assigned before the first Draw, which calls it every frame.
        /// </summary>
        public Screen GamePlayScreen;

        public StageWonScreen(Game g)
            : base(g)
        {
        }

        public override void Update()
        {
            base.Update();
         
        }

        public override void Draw()
        {      
            base.Draw();

            GamePlayScreen.Draw();

            spriteBatch.Begin();
            spriteBatch.DrawString(Font18pt, "Stage Complete", new Vector2(500, 500), Color.White);
            spriteBatch.End();
        }
    }
}
