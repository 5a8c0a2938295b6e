/*
 * Keeps a single lazily created factory whose Create builds a WeaponPowerUpComponent initialized
 * with a new default WeaponPowerUpDescription.
 */
using Microsoft.Xna.Framework;
using Integrity.Component;

namespace EldaNor.WeaponPowerUp
{
	class WeaponPowerUpFactory : ComponentFactory
	{
		static WeaponPowerUpFactory instance;
		
		public WeaponPowerUpFactory(Microsoft.Xna.Framework.Game g) : base(g)
		{
		
		}
		
		/// <summary>
		/// The game is used only on the first call; later calls return the first instance whatever
		/// game is passed.
		/// </summary>
		public static WeaponPowerUpFactory Instance(Microsoft.Xna.Framework.Game g)
		{
			if(instance == null)
			{
				instance = new WeaponPowerUpFactory(g);
			}			
			return instance;
		}
		
		protected override IntegrityComponent Create()
		{
			var weaponPowerUpComponent = new WeaponPowerUpComponent(game);
			weaponPowerUpComponent.Initialize(new WeaponPowerUpDescription());			
			return weaponPowerUpComponent;
		}
	}
}
