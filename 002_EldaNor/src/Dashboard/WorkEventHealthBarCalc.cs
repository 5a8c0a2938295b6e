/*
 * Builds a health bar when the work event completes. The world point sits half a unit above the
 * component's bounding box. The color is light green for TEAM_SKUNK and red otherwise. The width
 * comes from Smell and the alpha fades with camera distance. The event then queues itself again
 * through the base.
 */
using Integrity.Work;
using EldaNor.CommonDescription;
using Microsoft.Xna.Framework;
using Integrity.Component;
using Integrity.Utils;
using Microsoft.Xna.Framework.Graphics;

namespace EldaNor.Dashboard
{
    /*
     * This work event can be queued by any common component. It
     * is queued when the component wants to have its health bar
     * drawn to its team, it also decides the color of the healthbar.
     */
    public class WorkEventHealthBarCalc : WorkEventCalcScreenPosition
    {
        public MapComponent Component;
        public Rectangle DrawRectangle;
        public Color Color;
        
        public WorkEventHealthBarCalc() : base()
        {

        }

        public override void Complete()
        {
            base.Complete();

            this.WorldPosition = Component.MapComponentDescription.World.Translation;
            this.WorldPosition.Y = Component.MapComponentDescription.BoundingBox.Max.Y + 0.5f;


            CommonDescription.CommonDescription cd = (CommonDescription.CommonDescription)Component.MapComponentDescription;

            if (cd.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                this.Color = Color.LightGreen;
            }
            else
            {
                this.Color = Color.Red;
            }

            // The width is Smell divided by three and truncated: Smell 90 gives 30 pixels, and X
            // moves left by 15 to center the bar.
            DrawRectangle.Width = (int)cd.Smell / 3;
            DrawRectangle.Height = 7;
            DrawRectangle.X = (int)ScreenPosition.X - (DrawRectangle.Width / 2);
            DrawRectangle.Y = (int)ScreenPosition.Y;

            float d = GeometryHelper.Distance(ref CameraDescription.Position, ref this.WorldPosition);

            //alpha fading
            if (d > 25.0f)
                Color.A = 0;
            else if (d < 15.0f)
                Color.A = 255;
            else
            {
                // Between 15 and 25 units, alpha falls linearly from 255: d = 20 gives di = 5 and
                // a = 255 - 25.5 * 5 = 127.5, which the cast turns into 127.
                float di = d - 15.0f;
                float a = 255.0f - (255.0f / 10) * (di);
                Color.A = (byte)a;


            }



            base.AddToQueue();
        }
    }
}
