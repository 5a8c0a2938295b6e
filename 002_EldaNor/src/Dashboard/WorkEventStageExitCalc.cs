/*
 * Places the "Exit" label for a stage exit in light blue. It aims at a point 1.5 units above the
 * top of the exit's bounding box and centres the label's text on the computed screen position.
 */
using Integrity.Work;
using EldaNor.GameScreen;
using Microsoft.Xna.Framework;
using Integrity.Component;
using Microsoft.Xna.Framework.Graphics;
using EldaNor.CommonDescription;

namespace EldaNor.Dashboard {
    public class WorkEventStageExitCalc : WorkEventCalcScreenPosition
    {
        public MapComponent Component;
        public Vector2 DrawPosition;
        public Color Color;

        public WorkEventStageExitCalc() { }

        public override void Complete()
        {
            base.Complete();
            WorldPosition = Component.MapComponentDescription.World.Translation;
            WorldPosition.Y = Component.MapComponentDescription.BoundingBox.Max.Y + 1.5f;
            Color = Color.LightBlue;

            //Center the exit label above the stage exit

            Vector2 size = GameScreen.GameScreen.Font14pt.MeasureString("Exit"); 

            // Screen X is truncated to a whole number before the shift; for example, 200.7 with a
            // 40-wide label gives 200 - 20 = 180.
            DrawPosition.X = (int)ScreenPosition.X - size.X / 2;
            DrawPosition.Y = (int)ScreenPosition.Y - size.Y / 2;
        }
    }
}
