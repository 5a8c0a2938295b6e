/*
 * Adds target offset and angles to the character description; these are copied with the base data
 * and given a default offset both at construction and on InitFirstStage.
 */
namespace EldaNor.Player
{
    using Integrity.Component;
    using Microsoft.Xna.Framework;    
    using EldaNor.CharacterCommon;    

    public class PlayerDescription : CharacterCommonDescription
    {
        public Vector3 TargetOffset;
        public float TargetAngleX;
        public float TargetAngleY;

		public PlayerDescription()
            : base()
        {
            this.TargetOffset = new Vector3(0.0f, 0.5f, 20.0f);
        }

        /// <summary>
        /// The cast throws if id is not a PlayerDescription.
        /// </summary>
        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);
            PlayerDescription pd = (PlayerDescription)id;
            this.TargetAngleX = pd.TargetAngleX;
            this.TargetAngleY = pd.TargetAngleY;
            this.TargetOffset = pd.TargetOffset;
        }

        /// <summary>
        /// Only TargetOffset is reset here; TargetAngleX and TargetAngleY keep whatever values they
        /// already had.
        /// </summary>
        public override void InitFirstStage(int ti)
        {
            base.InitFirstStage(ti);
            this.TargetOffset = new Vector3(0.0f, 0.5f, 20.0f);
        }
    }
}
