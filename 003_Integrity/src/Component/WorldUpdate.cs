/*
 * Callback type taking an old and a new world matrix, both by ref.
 */
using Microsoft.Xna.Framework;

namespace Integrity.Component
{
    public delegate void WorldUpdate(ref Matrix oldWorld, ref Matrix newWorld);
}
