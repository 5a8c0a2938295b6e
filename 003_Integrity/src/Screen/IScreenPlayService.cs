using Integrity.GameMap;

namespace Integrity.Screen
{
    // for screen compenents to gain access to the correct map
    public interface IScreenPlayService
    {
        /// <summary>
        /// The map of the screen being played.
        /// </summary>
        Map Map { get; }
    }
}
