/*
 * A lazily created single factory whose Create hook produces a new ExplosionComponent on each call
 * for the ComponentFactory base.
 */
using Integrity.Component;
using Microsoft.Xna.Framework;

namespace EldaNor.Explosion
{
	public class ExplosionFactory : ComponentFactory
	{
		private static ExplosionFactory instance;

		public ExplosionFactory( Microsoft.Xna.Framework.Game g )
            : base( g )
		{
		}

		/// <summary>
		/// The first call builds the instance from its game. Later calls return that same instance
		/// and ignore their argument.
		/// </summary>
		public static ExplosionFactory Instance( Microsoft.Xna.Framework.Game g )
		{
			if ( instance == null )
			{
				instance = new ExplosionFactory( g );
			}
			return instance;
		}

		protected override IntegrityComponent Create()
		{
			return new ExplosionComponent( game );
		}
	}
}
