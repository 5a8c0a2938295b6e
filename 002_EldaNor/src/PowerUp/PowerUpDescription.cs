/*
 * Describes a power-up: a type code, a multiplier defaulting to 1.05, the gift model and texture,
 * and a weight of 0. Copy carries the type and multiplier over on top of the base fields.
 */
using Integrity.Component;

namespace EldaNor.PowerUp {
    public class PowerUpDescription : BasicComponentDescription {

        public static readonly int TYPE_HEALTH = 0;
        public static readonly int TYPE_DAMAGE = 1;
        public static readonly int TYPE_SPEED = 2;

        /// <summary>
        /// Type starts at 0, which is TYPE_HEALTH, until it is set.
        /// </summary>
        public int Type;
        public float Multiplier;

        public PowerUpDescription() {
            Multiplier = 1.05f;
            ModelName = "Gift";
            TextureNames.Add("GiftTexture");
            Weight = 0;
        }

        public override void Copy(IntegrityDescription id) {
            base.Copy(id);
            PowerUpDescription pud = (PowerUpDescription)id;
            Type = pud.Type;
            Multiplier = pud.Multiplier;
        }
    }
}
