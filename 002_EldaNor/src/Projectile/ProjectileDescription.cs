/*
 * Describes a projectile: where it flies, its explosion, its team and its speed. New instances
 * default to the Sphere model and speed 17 and own an explosion description. The stage methods
 * pass level changes down to that explosion.
 */
using Integrity.Component;
using EldaNor.Explosion;
using Microsoft.Xna.Framework;
using EldaNor.GameScreen;

namespace EldaNor.Projectile
{
    public class ProjectileDescription : BasicComponentDescription
    {
        #region Fields
        public Vector3 TargetPosition;
        public ExplosionDescription ExplosionDescription;
        public int TeamId;
        public float Speed;
        #endregion


        #region Initialization
        public ProjectileDescription()
        {
            ExplosionDescription = new ExplosionDescription();
            ModelName = "Sphere";
            Speed = 17.0f;
        }

        /// <summary>
        /// The explosion is copied into this instance's own ExplosionDescription rather than
        /// sharing the source's object. A description of any other type fails the cast.
        /// </summary>
        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);
            
            ProjectileDescription pd = (ProjectileDescription)id;
            TargetPosition = pd.TargetPosition;
            ExplosionDescription.Copy(pd.ExplosionDescription);
            TeamId = pd.TeamId;
            Speed = pd.Speed;
        }

        public void InitFirstStage(int ti)
        {
            // Replaces the explosion with a fresh one before setting it up for the first stage.
            ExplosionDescription = new ExplosionDescription();
            ExplosionDescription.InitFirstStage(ti);
        }

        public void UpdateNextStage(LevelUpDescription lud)
        {
            ExplosionDescription.UpdateNextStage(lud);
        }
        #endregion
    }
}
