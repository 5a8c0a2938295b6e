/*
 * Describes a weapon power-up as a basic component that carries an explosion type. Defaults give
 * it the Gift model, one weapon texture and weight 0.
 */
using Integrity.Avatar;
using System.Collections.Generic;
using Integrity.Component;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EldaNor.WeaponPowerUp
{
    /// <summary>
    /// WeaponPowerUpDescription describes basic settings for WeaponPowerUpComponent.
    /// </summary>
    public class WeaponPowerUpDescription : BasicComponentDescription
    {
        #region Fields
        public int ExplosionType;
        #endregion

        #region Initialization
        public WeaponPowerUpDescription()
        {
            ModelName = "Gift";
            // The constructor assigns a fresh list, so each instance starts with exactly this one
            // texture name.
            TextureNames = new System.Collections.Generic.List<string>();
            TextureNames.Add("GiftWeaponTexture");
            Weight = 0;
        }

        /// <summary>
        /// The base fields are copied first, then ExplosionType; any other description type fails
        /// the cast.
        /// </summary>
        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);

            WeaponPowerUpDescription wpud = (WeaponPowerUpDescription)id;
            ExplosionType = wpud.ExplosionType;
        }
        #endregion
    }
}
