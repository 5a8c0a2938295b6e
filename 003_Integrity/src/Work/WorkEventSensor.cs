using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Integrity.Component;
using Integrity.GameMap;
using Integrity.Utils;

namespace Integrity.Work
{
    /// <summary>
    /// Determines which map components are within the radius 
    /// of the UpdateComponent (which is also a Map Component).
    /// </summary>
    public class WorkEventSensor : WorkEvent
    {
        /// <summary>
        /// The radius of the sensor.
        /// </summary>
        public float Radius;
        /// <summary>
        /// The map in which the sensor is using.
        /// </summary>
        public Map Map;
        /// <summary>
        /// The current sensed components.
        /// </summary>
        public List<MapComponent> SensedComponents;
        /// <summary>
        /// The components that could possibly be sensed.  The current
        /// implementation does not use the Map; instead of checking
        /// every component, this just checks those in this list.
        /// </summary>
        public List<MapComponent> VisibleComponents;

        /// <summary>
        /// List instantiator.
        /// </summary>
        public WorkEventSensor()
        {
            SensedComponents = new List<MapComponent>(10);            
        }
        /// <summary>
        /// Determines which components are in the sensor.
        /// Internally updates the list of SensedComponents.
        /// </summary>
        public override void Execute()
        {
            // Cleared every run, so the list holds only this run's result.
            SensedComponents.Clear();
            // UpdateComponent must be a MapComponent, or the cast throws.
            Vector3 currentPos = ((MapComponent)UpdateComponent).MapComponentDescription.World.Translation;
            // A null VisibleComponents leaves SensedComponents empty.
            if (this.VisibleComponents != null)
            {
                for (int i = 0; i < this.VisibleComponents.Count; i++)
                {
                    MapComponent vmc = this.VisibleComponents[i];
                    // don't include empty components in the list and
                    // prevent the update component from being sensed.
                    if (vmc != null && vmc != UpdateComponent)
                    {
                        Vector3 cellPos = vmc.MapComponentDescription.World.Translation;
                        float dist = GeometryHelper.Distance(ref currentPos, ref cellPos);
                        // The test is strict, so a component exactly Radius away is not sensed.
                        // Distance is taken between world translations only, so component size is
                        // ignored.
                        if (dist < Radius)
                        {
                            SensedComponents.Add(vmc);
                        }
                    }
                }
            }
            base.Execute();
        }
    }
}
