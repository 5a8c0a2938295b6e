/*
 * Describes a stage exit as a basic component plus the name of the stage to load next.
 */
using Integrity.Avatar;
using Integrity.Component;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace EldaNor.StageExit
{
    /// <summary>
    /// StageExitDescription describes basic settings for a stage exit.
    /// </summary>
    public class StageExitDescription : BasicComponentDescription
    {
        #region Fields
        public string NextStageName;
        #endregion

        #region Initialization
        /// <summary>
        /// Copies the base fields and then NextStageName; any other description type fails the
        /// cast.
        /// </summary>
        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);

            StageExitDescription sed = (StageExitDescription)id;
            NextStageName = sed.NextStageName;
        }
        #endregion
    }
}
