/*
 * Turret settings built on the shared description. The constructor sets defaults, Copy duplicates
 * values including the nested projectile settings, and UpdateNextStage shortens the sleep time as
 * RunSpeedIndex rises before passing the level data to the projectile description.
 */
using EldaNor.Projectile;
using Microsoft.Xna.Framework;
using EldaNor.CommonDescription;
using EldaNor.GameScreen;
using Integrity.Component;

namespace EldaNor.Turret
{
    public class TurretDescription : CommonDescription.CommonDescription
    {
        public ProjectileDescription ProjectileDescription;
        public string TurretTexture;
        public string OpposingTurretTexture;
        public float SleepTime = 2.0f;

        public TurretDescription() : base()
        {
            // Created here because Copy, UpdateNextStage and InitFirstStage all call into this
            // nested object.
            ProjectileDescription = new ProjectileDescription();
            Smell = 100;
            Weight = 1000;
            MaxSmell = 100;
        }

        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);
            TurretDescription td = (TurretDescription)id;
            SleepTime = td.SleepTime;
            // Values are copied into this instance's own projectile description, and the reference
            // to td's object is not taken.
            ProjectileDescription.Copy(td.ProjectileDescription);
            TurretTexture = td.TurretTexture;
            OpposingTurretTexture = td.OpposingTurretTexture;
        }

        public override void UpdateNextStage(LevelUpDescription lud)
        {

            base.UpdateNextStage(lud);

            // Each RunSpeedIndex step removes 0.05, with an extra 0.05 at index 2 and above, at 5
            // and above, and above 8. For example, index 5 gives 0.25 + 0.10 = 0.35, so SleepTime
            // becomes 0.65, replacing the 2.0 default.
            float increase = (lud.RunSpeedIndex * 0.05f);
            if (lud.RunSpeedIndex >= 2)
            {
                increase += 0.05f;
            }
            if (lud.RunSpeedIndex >= 5)
            {
                increase += 0.05f;
            }
            if (lud.RunSpeedIndex > 8)
            {
                increase += 0.05f;
            }

            this.SleepTime = 1 - increase;

            // SleepTime has a floor of 0.01. For example, index 17 gives 0.85 + 0.15 = 1.0, and
            // the resulting SleepTime of 0 is raised to 0.01.
            if (this.SleepTime <= 0.01f)
            {
                this.SleepTime = 0.01f;
            }
            this.ProjectileDescription.UpdateNextStage(lud);

        }
        
        public void InitFirstStage(int teamId, bool playerOnTeam)
        {

            this.ProjectileDescription.InitFirstStage(teamId);
        }

    }
}
