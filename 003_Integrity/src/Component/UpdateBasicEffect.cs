/*
 * Callback type that takes a BasicEffect and returns nothing.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Integrity.Component
{
    public delegate void UpdateBasicEffect(BasicEffect effect);
}
