using System.Collections.Generic;

using Integrity.Component;

namespace Integrity.Work
{
    /// <summary>
    /// An atomic list of unique map components.
    /// </summary>
    public class WorkEventUniqueMapComponents : WorkEvent
    {
        /// <summary>
        /// The list of unique map components.
        /// </summary>
        public List<MapComponent> MapComponents;
        
        /// <summary>
        /// Initializes the list.
        /// </summary>
        public WorkEventUniqueMapComponents()
        {
            MapComponents = new List<MapComponent>();
        }

        /// <summary>
        /// Adds a component to the list of components if it
        /// is unique.
        /// </summary>
        /// <param name="mc">The component to add to this 
        /// unique list.</param>
        public void AddUnique(MapComponent mc)
        {
            // List.Contains is a linear scan using Equals, so each add costs O(n). Adding to
            // MapComponents directly skips this check.
            if (!MapComponents.Contains(mc))
            {
                MapComponents.Add(mc);
            }
        }

    }
}
