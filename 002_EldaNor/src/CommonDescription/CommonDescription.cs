/*
 * Holds the values every map unit shares: team and enemy team, a type id, and current and maximum
 * Smell. It also carries constants for team ids, per-team light colors and type ids. Setting
 * TeamId also sets EnemyTeamId. InitFirstStage gives default values. UpdateNextStage rescales
 * MaxSmell from a level-up's HealthIndex and refills Smell.
 */
namespace EldaNor.CommonDescription
{
    using Integrity.Component;
    using Microsoft.Xna.Framework;    
    using EldaNor.GameScreen;

    public class CommonDescription : MapComponentDescription
    {
        public static readonly int TEAM_SPICE = 0;
        public static readonly int TEAM_SKUNK = 1;
        public static readonly int TEAM_NEUTRAL = 2;

        public static readonly Vector3 TEAM_SKUNK_DIRECT_LIGHT_COLOR = new Vector3(0.3f, 0.7f, 0.3f);
        public static readonly Vector3 TEAM_SKUNK_AMBIENT_LIGHT_COLOR = new Vector3(0.35f, 0.75f, 0.35f);
        public static readonly Vector3 TEAM_SPICE_DIRECT_LIGHT_COLOR = new Vector3(0.4f, 0.4f, 0.4f);
        public static readonly Vector3 TEAM_SPICE_AMBIENT_LIGHT_COLOR = new Vector3(0.55f, 0.55f, 0.55f);

        public static readonly int TYPE_CHARACTER_1 = 0;
        public static readonly int TYPE_CHARACTER_2 = 1;
        public static readonly int TYPE_PROJECTILE_1 = 2;
        public static readonly int TYPE_PROJECTILE_2 = 3;
        public static readonly int TYPE_PROJECTILE_3 = 4;
        public static readonly int TYPE_EXPLOSION_1 = 5;
        public static readonly int TYPE_EXPLOSION_2 = 6;
        public static readonly int TYPE_EXPLOSION_3 = 7;
        public static readonly int TYPE_BARRIOR = 8;
        public static readonly int TYPE_BARRACKS_1 = 9;
        public static readonly int TYPE_BARRACKS_2 = 10;

        private int teamId;

        /// <summary>
        /// Setting the team also sets EnemyTeamId: TEAM_SPICE gets TEAM_SKUNK, and any other value,
        /// TEAM_NEUTRAL included, gets TEAM_SPICE.
        /// </summary>
        public int TeamId
        {
            get { return this.teamId; }
            set 
            { 
                this.teamId = value;
                if (this.teamId == TEAM_SPICE)
                {
                    this.EnemyTeamId = TEAM_SKUNK;
                }
                else
                {
                    this.EnemyTeamId = TEAM_SPICE;
                }
            }
        }

        /// <summary>
        /// Written whenever TeamId is set, so a value assigned here directly lasts only until the
        /// next TeamId assignment.
        /// </summary>
        public int EnemyTeamId;

        public int TypeId;

        public float Smell;
        public float MaxSmell;

        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);

            // Going through the TeamId property recomputes EnemyTeamId instead of copying it; the
            // cast throws if id is not a CommonDescription.
            CommonDescription cd = (CommonDescription)id;

            this.TeamId = cd.TeamId;
            this.TypeId = cd.TypeId;
            this.Smell = cd.Smell;
            this.MaxSmell = cd.MaxSmell;
        }

        /// <summary>
        /// Starts a unit at full Smell of 100 on team ti; subclasses call this first, then set
        /// their own defaults.
        /// </summary>
        public virtual void InitFirstStage(int ti)
        {
            this.TeamId = ti;
            this.Smell = 100;
            this.MaxSmell = 100;
        }

        public virtual void UpdateNextStage(LevelUpDescription lud)
        {
            // HealthIndex adds 5% per step, plus 5% bonuses at 2, 5 and 8. Example: index 5 gives
            // 1 + 0.25 + 0.05 + 0.05 = 1.35, so MaxSmell = 135.
            float mod = 1.0f + lud.HealthIndex * 0.05f;

            if (lud.HealthIndex >= 2)
            {
                mod += 0.05f;
            }

            if (lud.HealthIndex >= 5)
            {
                mod += 0.05f;
            }

            if (lud.HealthIndex >= 8)
            {
                mod += 0.05f;
            }

            this.MaxSmell = 100 * mod;
            // Smell is refilled to the new maximum, so levelling up also restores it fully.
            this.Smell = this.MaxSmell;
        }
    }
}
