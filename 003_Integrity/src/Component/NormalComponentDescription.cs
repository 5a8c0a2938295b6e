/*
 * Adds a model name and an ambient light value to map component descriptions, and Copy takes both
 * along with the base fields.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Integrity.Work;
using Integrity.Utils;
  
namespace Integrity.Component
{
    [Serializable]
    public class NormalComponentDescription : MapComponentDescription
    {
        public string ModelName;
        public Vector3 AmbientLight;

        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);
            // Throws InvalidCastException when id is not a NormalComponentDescription.
            NormalComponentDescription nid = (NormalComponentDescription)id;
            ModelName = nid.ModelName;
            AmbientLight = nid.AmbientLight;
        }
    }
}
