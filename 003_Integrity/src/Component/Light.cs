/*
 * Keeps the scene's LightDescription and registers itself as ILightService in its constructor
 * rather than in Initialize, so other components can find the light as soon as it has been
 * constructed.
 */
using Microsoft.Xna.Framework;
using Integrity.Work;


namespace Integrity.Component
{
    public class Light : IntegrityComponent, ILightService
    {
        public LightDescription LightDescription
        {
            get { return (LightDescription)Description; }
        }

        public Light(Game g) : base(g)
        {
            Game.Services.AddService(typeof(ILightService), this);
            Description = new LightDescription();
        }

        public override void Initialize(IntegrityDescription d)
        {
            base.Initialize(d);
        }
    }
}
