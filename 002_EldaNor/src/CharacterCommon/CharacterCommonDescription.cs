/*
 * Extends the common description with a movement speed and a nested projectile description, both
 * reset for a first stage and recalculated when a level-up arrives.
 */
namespace EldaNor.CharacterCommon
{
    using Integrity.Component;
    using EldaNor.CommonDescription;
    using EldaNor.GameScreen;
    using EldaNor.Projectile;

    public class CharacterCommonDescription : CommonDescription
    {
        public CharacterCommonDescription()
            : base()
        {
            this.ProjectileDescription = new ProjectileDescription();

            this.Speed = 7;
        }

        public float Speed;

        public ProjectileDescription ProjectileDescription;

        /// <summary>
        /// The cast throws if id is not a CharacterCommonDescription; the projectile data is copied
        /// into the existing nested instance, not shared.
        /// </summary>
        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);

            CharacterCommonDescription ucd = (CharacterCommonDescription)id;
            this.Speed = ucd.Speed;
            this.ProjectileDescription.Copy(ucd.ProjectileDescription);
        }

        public override void InitFirstStage(int ti)
        {
            base.InitFirstStage(ti);
            this.Speed = 7;
            // A fresh ProjectileDescription replaces the old one before it is initialised with the
            // team id.
            this.ProjectileDescription = new ProjectileDescription();
            this.ProjectileDescription.InitFirstStage(ti);
        }

        public override void UpdateNextStage(LevelUpDescription lud)
        {
            base.UpdateNextStage(lud);
            this.ProjectileDescription.UpdateNextStage(lud);

            // Each RunSpeedIndex step adds 5%, plus 5% bonuses above 2, at 5 and at 8. Example:
            // index 5 gives 0.25 + 0.05 + 0.05 = 0.35, so Speed = 7 × 1.35 = 9.45.
            float mod = lud.RunSpeedIndex * 0.05f;

            if (lud.RunSpeedIndex > 2)
            {
                mod += 0.05f;
            }

            if (lud.RunSpeedIndex >= 5)
            {
                mod += 0.05f;
            }

            if (lud.RunSpeedIndex >= 8)
            {
                mod += 0.05f;
            }

            this.Speed = 7f + (7f * mod);
        }
    }    
}
