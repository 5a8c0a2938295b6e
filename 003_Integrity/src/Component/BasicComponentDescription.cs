using System.Collections.Generic;

namespace Integrity.Component
{
    /// <summary>
    /// Packages up all the components that a description of a
    /// BasicComponent needs to initialize it.
    /// </summary>
    public class BasicComponentDescription : MapComponentDescription
    {
        /// <summary>
        /// The model name to load.
        /// </summary>
        public string ModelName;
        /// <summary>
        /// The texture names to load (one for each piece of the
        /// 3D model.
        /// </summary>
        public List<string> TextureNames;
        /// <summary>
        /// Simple default constructor.
        /// </summary>
        public BasicComponentDescription()
        {
            // Created once and kept. Copy refills this same list instead of replacing it.
            TextureNames = new List<string>();
        }

        /// <summary>
        /// Copy the description's state.
        /// </summary>
        /// <param name="id">Description to copy.</param>
        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);

            // Go through the hoops to make sure the texture
            // names are not a reference copy.
            BasicComponentDescription d = (BasicComponentDescription)id;
            ModelName = d.ModelName;
            // Names go into this description's own list, so later edits to the source list do not
            // reach it, and the list instance never changes.
            TextureNames.Clear();
            for (int i = 0; i < d.TextureNames.Count; i++)
            {
                TextureNames.Add(d.TextureNames[i]);
            }
        }
    }
}
