/*
 * Supplies GruntComponent instances through the ComponentFactory base, with one shared factory
 * reached through Instance.
 */
using Integrity.Screen;
using Integrity.Component;

using Microsoft.Xna.Framework;

using IntegrityLevel;

namespace EldaNor.Grunt
{
    public class GruntFactory : ComponentFactory
    {
        #region Fields
        static GruntFactory instance = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="g"></param>
        public GruntFactory(Game g)
            : base(g, 100)
        {

        }

        /// <summary>
        /// Return the instance of the factory.
        /// </summary>
        /// <param name="g"></param>
        /// <returns></returns>
        public static GruntFactory Instance(Game g)
        {
            // The first call creates the factory with its game. Later calls return that same
            // object and ignore the game passed in.
            if (instance == null)
            {
                instance = new GruntFactory(g);
            }
            return instance;
        }

        #endregion

        #region Implement ComponentFactory

        protected override IntegrityComponent Create()
        {
            // Each call builds a new GruntComponent bound to the factory's game.
            return new GruntComponent(game);
        }

        #endregion
    }
}
