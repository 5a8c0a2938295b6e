/*
 * Pooled factory for projectiles of one team. The constructor stores a private copy of the given
 * description and then fills the cache. Create builds pooled components from that copy, and New
 * stamps the template's textures and model onto the caller's description before handing it to the
 * base factory.
 */
using EldaNor.CommonDescription;
using Integrity.Component;
using Integrity.Work;
using Integrity.Screen;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Integrity.Utils;
using Integrity;

namespace EldaNor.Projectile
{
    public class ProjectileTeamFactory : ComponentFactory
    {
        #region Fields
        private ProjectileDescription projectileDescription;
        #endregion


        #region Initialization
        public ProjectileTeamFactory(Game g, ProjectileDescription pd) : base(g, 200)
        {
            // Copying means later changes to pd do not reach the template. The copy must come
            // before PopulateCache, because Create reads it.
            projectileDescription = new ProjectileDescription();
            projectileDescription.Copy(pd);
            PopulateCache();
        }
        
        protected override IntegrityComponent Create()
        {
            ProjectileComponent projectileComponent = new ProjectileComponent(game);
            projectileComponent.Initialize(projectileDescription);
            return projectileComponent;
        }

        public override IntegrityComponent New(IntegrityDescription id)
        {
            ProjectileDescription pd = (ProjectileDescription)id;
            // The caller's description is modified in place: its textures and model are replaced
            // by the team template's, whatever was set on it before.
            pd.TextureNames.Clear();
            for (int i = 0; i < projectileDescription.TextureNames.Count; i++)
            {
                pd.TextureNames.Add(projectileDescription.TextureNames[i]);
            }
            pd.ModelName = projectileDescription.ModelName;

            return base.New(pd);
        }
        #endregion
    }
}
