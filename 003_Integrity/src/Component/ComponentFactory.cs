/*
 * Abstract factory for IntegrityComponent objects that keeps the Game for subclasses and can build
 * a component and initialize it from a description in one call.
 */
using Microsoft.Xna.Framework;

using Integrity.Utils;

namespace Integrity.Component
{
    public abstract class ComponentFactory : Factory<IntegrityComponent>
    {
        public Game game;

        public ComponentFactory(Game g)
        {
            game = g;
        }

        public ComponentFactory(Game g, int count) : base(count)
        {
            game = g;
        }

        public virtual IntegrityComponent New(IntegrityDescription id)
        {
            IntegrityComponent component = New();
            // Initialize runs before the component is returned, so callers get it already set up
            // from the description.
            component.Initialize(id);
            return component;
        }

    }
}
