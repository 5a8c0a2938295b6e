/*
 * Work event that removes its UpdateComponent from Map when run and then marks itself complete.
 * UpdateComponent must be a MapComponent or the cast throws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using Integrity.Utils;
using Integrity.Component;
using Integrity.GameMap;
using Integrity.Screen;

namespace Integrity.Work
{
    public class WorkEventUnregister : WorkEvent
    {
        public Map Map;

        public override void Execute()
        {
            Map.UnRegister((MapComponent)UpdateComponent);
            base.Execute();
        }
    }
}
