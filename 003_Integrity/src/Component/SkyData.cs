/*
 * Holds a model and a texture as two public fields, with no behavior.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Integrity.Component
{
    public class SkyData
    {
        public Model Model;
        public Texture Texture;

        public SkyData()
        {

        }
    }
}
