/*
 * Draws the sky model with the camera's draw-side description, setting View, Projection and
 * Texture on every effect of each mesh before drawing that mesh. Data must be assigned before
 * Draw, and ICameraService must be registered before Initialize.
 */
using Integrity.Work;
using Microsoft.Xna.Framework.Input;
using Integrity.GameMap;

using Integrity.Screen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Integrity.Component
{
    public class Sky : DrawComponent
    {
        public SkyData Data;
        private CameraDescription cameraDescription;

        public Sky(Game g) : base(g)
        { }

        public override void Initialize(IntegrityDescription d)
        {
            base.Initialize(d);
            ICameraService ics = (ICameraService)Game.Services.GetService(typeof(ICameraService));
            cameraDescription = ics.DrawDescription;
        }

        public override void Draw()
        {
            base.Draw();

            foreach (ModelMesh m in Data.Model.Meshes)
            {
                foreach (Effect e in m.Effects)
                {
                    // Each effect must define parameters with these three names; an unknown name
                    // yields null and SetValue throws.
                    e.Parameters["View"].SetValue(cameraDescription.View);
                    e.Parameters["Projection"].SetValue(cameraDescription.Projection);
                    e.Parameters["Texture"].SetValue(Data.Texture);
                }
                // Device state is not saved around the draw; later draws set the state they need.
                m.Draw();
            }
        }
    }
}
