/*
 * Add and Remove come in pairs for three component types; overload resolution picks the pair by
 * the argument's compile-time type, not its runtime type.
 */
using Integrity.Component;
using Integrity.Utils;
using Microsoft.Xna.Framework.Audio;

namespace Integrity.Screen
{
    // services that are provided to the active screen
    public interface IScreenService
    {
        void Add(IntegrityComponent ic);
        void Remove(IntegrityComponent ic);

        void Add(UpdateComponent uc);
        void Remove(UpdateComponent uc);

        void Add(DrawComponent dc);
        void Remove(DrawComponent dc);

        int DrawComponentCount { get; }
    }
}
