/*
 * Work event that registers its UpdateComponent, which must be a MapComponent, in Map and stores
 * the result in Success before base Execute runs.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Integrity.GameMap;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Integrity.Screen;
using Integrity.Component;
using Integrity.Avatar;

namespace Integrity.Work
{
    public class WorkEventRegister : WorkEvent
    {
        public Map Map;
        public bool Success;
        
        public override void Execute()
        {
            // Reset first so that Success stays false if Register throws.
            Success = false;
            Success = Map.Register((MapComponent)UpdateComponent);
            
            base.Execute();
        }
    }
}
