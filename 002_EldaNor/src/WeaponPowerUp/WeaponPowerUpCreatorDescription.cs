/*
 * Settings for a weapon power-up creator: a frequency range that defaults to 20 to 40, two limits
 * that default to 5, and a nested power-up description. Copy takes all of these from another
 * instance, and the nested description through its own Copy.
 */
namespace EldaNor.WeaponPowerUp {
	using Integrity.Component;
	using Microsoft.Xna.Framework;
	
	class WeaponPowerUpCreatorDescription : IntegrityDescription {
		public WeaponPowerUpDescription WeaponPowerUpDescription;
		public float FrequencyMin;
		public float FrequencyMax;
		public int P2Limit = 5;
		public int P3Limit = 5;
		public WeaponPowerUpCreatorDescription() {
			this.FrequencyMin = 20.0f;
			this.FrequencyMax = 40.0f;
			this.WeaponPowerUpDescription = new WeaponPowerUpDescription();
		}

		public override void Copy(IntegrityDescription id) {
			base.Copy(id);
			// The source must be of this type, otherwise the cast throws.
			WeaponPowerUpCreatorDescription d = (WeaponPowerUpCreatorDescription)id;
			this.FrequencyMin = d.FrequencyMin;
			this.FrequencyMax = d.FrequencyMax;
			this.P2Limit = d.P2Limit;
			this.P3Limit = d.P3Limit;
			this.WeaponPowerUpDescription.Copy(d.WeaponPowerUpDescription);
		}
	}
}
