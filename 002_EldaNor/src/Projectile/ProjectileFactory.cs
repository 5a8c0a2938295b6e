/*
 * Routes projectile requests to six pooled sub-factories, one for each pairing of team (skunk or
 * spice) with explosion type. The constructor builds the pools from one ProjectileDescription that
 * it edits between constructions. New(description) picks the pool from the description's team and
 * explosion type, and Free sends a component back using the same test on its own description.
 * PopulateCache fills every pool, and the parameterless Create and New throw, so every request has
 * to name its team and type.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Integrity.Component;
using Integrity.Screen;

using IntegrityLevel;

using EldaNor.CommonDescription;

namespace EldaNor.Projectile
{
    public class ProjectileFactory : ComponentFactory
    {
        #region Fields
        static ProjectileFactory instance = null;

        private ComponentFactory skunkFactory1;
        private ComponentFactory skunkFactory2;
        private ComponentFactory skunkFactory3;

        private ComponentFactory spiceFactory1;
        private ComponentFactory spiceFactory2;
        private ComponentFactory spiceFactory3;


        #endregion

        #region Constructor
        public ProjectileFactory(Game g)
            : base(g)
        {
            // The same description object is edited between pool constructions, so each pool is
            // built from whatever values have been set on it up to that point.
            ProjectileDescription pd = new ProjectileDescription();
            pd.TeamId = CommonDescription.CommonDescription.TEAM_SKUNK;
            pd.TextureNames.Clear();
            pd.TextureNames.Add("ProjectileSkunk");
            pd.ModelName = "Sphere";

            // First skunk pool: skunk team, "ProjectileSkunk" texture and "Sphere" model, with the
            // explosion type left at the description's starting value.
            skunkFactory1 = new ProjectileTeamFactory(g, pd);
            pd.ExplosionDescription.TypeId = CommonDescription.CommonDescription.TYPE_EXPLOSION_2;
            pd.ModelName = "SphereMedium";
            // The second skunk pool adds explosion type 2 with the "SphereMedium" model; the third
            // switches to type 3 with "Triangle".
            skunkFactory2 = new ProjectileTeamFactory(g, pd);
            pd.ExplosionDescription.TypeId = CommonDescription.CommonDescription.TYPE_EXPLOSION_3;
            pd.ModelName = "Triangle";
            skunkFactory3 = new ProjectileTeamFactory(g, pd);

            // The spice pools take the spice team and texture, each with its own explosion type.
            pd.TeamId = CommonDescription.CommonDescription.TEAM_SPICE;
            pd.TextureNames.Clear();
            pd.TextureNames.Add("ProjectileSpice");


            // The spice pools keep the spice team and texture set above. Pool 2 is built first, so
            // pool 1 must set both "Sphere" and type 1 explicitly to undo the type 2 and
            // "SphereMedium" values left by pool 2.
            pd.ExplosionDescription.TypeId = CommonDescription.CommonDescription.TYPE_EXPLOSION_2;
            pd.ModelName = "SphereMedium";
            spiceFactory2 = new ProjectileTeamFactory(g, pd);
            pd.ModelName = "Sphere";
            pd.ExplosionDescription.TypeId = CommonDescription.CommonDescription.TYPE_EXPLOSION_1;
            spiceFactory1 = new ProjectileTeamFactory(g, pd);
            pd.ExplosionDescription.TypeId = CommonDescription.CommonDescription.TYPE_EXPLOSION_3;
            pd.ModelName = "Triangle";
            spiceFactory3 = new ProjectileTeamFactory(g, pd);
                        
        }

        public static ProjectileFactory Instance(Game g)
        {
            if (instance == null)
            {
                instance = new ProjectileFactory(g);
            }
            return instance;
        }

        /// <summary>
        /// Populate the factory with instances of the game piece.
        /// </summary>
       
        public override void PopulateCache()
        {
            // Delegates to all six pools in turn.
            skunkFactory1.PopulateCache();
            skunkFactory2.PopulateCache();
            skunkFactory3.PopulateCache();

            spiceFactory1.PopulateCache();
            spiceFactory2.PopulateCache();
            spiceFactory3.PopulateCache();
        }

        #endregion

        #region ComponentFactory
        protected override IntegrityComponent Create()
        {
            // Create and the parameterless New both throw, so no projectile can be made without a
            // team and an explosion type.
            throw (new Exception("Method not valid"));
        }

        /// <summary>
        /// Get a new instance of the projectile component
        /// </summary>
        /// <returns></returns>
        public override IntegrityComponent New()
        {
            throw (new Exception("Method not valid"));
        }

        public override IntegrityComponent New(IntegrityDescription id)
        {


            ProjectileDescription pd = (ProjectileDescription)id;
            // For the skunk team, types 1 and 2 go to their own pools and any other type falls to
            // pool 3. Any team other than skunk is served by the spice pools; for example, the
            // spice team with type 2 goes to spiceFactory2.
            if (pd.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                if (pd.ExplosionDescription.TypeId == CommonDescription.CommonDescription.TYPE_EXPLOSION_1) return skunkFactory1.New(id);
                if (pd.ExplosionDescription.TypeId == CommonDescription.CommonDescription.TYPE_EXPLOSION_2)return skunkFactory2.New(id);
                
                return skunkFactory3.New(id);
            }


            if (pd.ExplosionDescription.TypeId == CommonDescription.CommonDescription.TYPE_EXPLOSION_1) return spiceFactory1.New(id);
            if (pd.ExplosionDescription.TypeId == CommonDescription.CommonDescription.TYPE_EXPLOSION_2) return spiceFactory2.New(id);

            return spiceFactory3.New(id);

        }

        /// <summary>
        /// Free an instance of the projectile component.
        /// </summary>
        /// <param name="ic"></param>
        public override void Free(IntegrityComponent ic)
        {
            // Uses the same team and explosion-type test as New, so a component goes to the pool
            // that New would choose for its current description.
            ProjectileComponent pc = (ProjectileComponent)ic;


            if (pc.ProjectileDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                if (pc.ProjectileDescription.ExplosionDescription.TypeId == CommonDescription.CommonDescription.TYPE_EXPLOSION_1) skunkFactory1.Free(ic);
                else if (pc.ProjectileDescription.ExplosionDescription.TypeId == CommonDescription.CommonDescription.TYPE_EXPLOSION_2) skunkFactory2.Free(ic);
                else skunkFactory3.Free(ic);
                return;
            }

            if (pc.ProjectileDescription.ExplosionDescription.TypeId == CommonDescription.CommonDescription.TYPE_EXPLOSION_1) spiceFactory1.Free(ic);
            else if (pc.ProjectileDescription.ExplosionDescription.TypeId == CommonDescription.CommonDescription.TYPE_EXPLOSION_2) spiceFactory2.Free(ic);
            else spiceFactory3.Free(ic);
            
        }

        #endregion
    }
}
