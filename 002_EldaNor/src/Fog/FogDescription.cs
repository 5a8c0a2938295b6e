/*
 * Fog settings, a color vector and a sleep time, copied field by field after the base
 * description's own copy.
 */
using Integrity.Component;
using Microsoft.Xna.Framework;

namespace EldaNor.Fog
{
    public class FogDescription : IntegrityDescription
    {
        public Vector3 Color = new Vector3(0.1f, 0.4f, 0.1f);
        public float SleepTime = 0.3f;

        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);
            // The cast throws if id is not a FogDescription.
            FogDescription fd = (FogDescription)id;
            this.Color = fd.Color;
            this.SleepTime = fd.SleepTime;
        }
    }
}
