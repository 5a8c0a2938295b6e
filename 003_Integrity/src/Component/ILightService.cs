/*
 * Contract exposing the LightDescription from which model drawing takes its light.
 */
using Microsoft.Xna.Framework;

namespace Integrity.Component
{
    public interface ILightService
    {
        LightDescription LightDescription { get; }
    }
}
