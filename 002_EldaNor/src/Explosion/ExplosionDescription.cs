/*
 * Extends the common description with a blast radius and power. Both start at tier-one values and
 * rise with the level-up damage index.
 */
using EldaNor.CommonDescription;
using EldaNor.GameScreen;
using Integrity.Component;

namespace EldaNor.Explosion
{
    public class ExplosionDescription : CommonDescription.CommonDescription
    {
        public float Radius;
        public float Power;

        public ExplosionDescription()
        {
            TypeId = CommonDescription.CommonDescription.TYPE_EXPLOSION_1;
            Power = 20f;
            Radius = 0.5f;
        }

        /// <summary>
        /// id must be an ExplosionDescription, or the cast throws.
        /// </summary>
        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);

            ExplosionDescription other = (ExplosionDescription)id;
            Power = other.Power;
            Radius = other.Radius;
        }

        public override void InitFirstStage(int ti)
        {
            base.InitFirstStage(ti);

            TypeId = CommonDescription.CommonDescription.TYPE_EXPLOSION_1;
            Radius = 0.5f;
            Power = 20f;
        }

        public override void UpdateNextStage(LevelUpDescription lud)
        {
            base.UpdateNextStage(lud);

            // The base power is 20, then 45 above index 2 and 70 above index 8. The multiplier is
            // 1 + 0.05 per index, plus 0.05 from index 5 on and another 0.05 above 8. For index 9:
            // ip = 1.45 + 0.1 = 1.55, so Power = 70 * 1.55 = 108.5. At index 2 or below, Radius
            // and TypeId keep their previous values.
            float p = 20f;
            float ip = 1.0f + lud.DamageIndex * 0.05f;

            if (lud.DamageIndex > 2)
            {
                p = 45f;

                Radius = 2f;
                TypeId = CommonDescription.CommonDescription.TYPE_EXPLOSION_2;
            }

            if (lud.DamageIndex >= 5)
                ip += 0.05f;

            if (lud.DamageIndex > 8)
            {
                ip = ip + 0.05f;

                p = 70f;

                Radius = 3f;
                TypeId = CommonDescription.CommonDescription.TYPE_EXPLOSION_3;
            }

            Power = p * ip;
        }
    
    }
}
