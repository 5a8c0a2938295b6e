/*
 * Provides one shared factory that builds PlayerComponent instances, passing 1 to the base factory
 * and populating its cache as soon as it is constructed.
 */
namespace EldaNor.Player
{
    using Integrity.Component;
    using Microsoft.Xna.Framework;    

    public class PlayerFactory : ComponentFactory
    {
        private static PlayerFactory instance;

        public PlayerFactory(Game g) : base(g, 1)
        {
            this.PopulateCache();
        }

        /// <summary>
        /// The first call creates the instance with g; later calls ignore g and return that same
        /// instance.
        /// </summary>
        public static PlayerFactory Instance(Game g)
        {
            if (instance == null)
            {
                instance = new PlayerFactory(g);
            }

            return instance;
        }

        protected override IntegrityComponent Create()
        {
            return new PlayerComponent(game);
        }
    }
}
