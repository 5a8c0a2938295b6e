/*
 * Adds SleepTime to the character description. SleepTime starts at 0.8, is copied with the rest of
 * the description, and shrinks as RunSpeedIndex grows on level-up.
 */
namespace EldaNor.Grunt
{
    using Integrity.Component;
    using EldaNor.CharacterCommon;
    using EldaNor.GameScreen;

    public class GruntDescription : CharacterCommonDescription
    {
        public float SleepTime = 0.8f;

        public GruntDescription()
            : base()
        {
        }

        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);
            GruntDescription ed = (GruntDescription)id;
            this.SleepTime = ed.SleepTime;
        }

        /// <summary>
        /// The base call also recalculates Speed from the same index; here the bonus steps are
        /// above 2, at 5, and above 8.
        /// </summary>
        public override void UpdateNextStage(LevelUpDescription lud)
        {
            base.UpdateNextStage(lud);

            float mod = lud.RunSpeedIndex * 0.05f;

            if (lud.RunSpeedIndex > 2)
            {
                mod += 0.05f;
            }

            if (lud.RunSpeedIndex >= 5)
            {
                mod += 0.05f;
            }

            if (lud.RunSpeedIndex > 8)
            {
                mod += 0.05f;
            }

            // Example: RunSpeedIndex 5 gives mod 0.35, so SleepTime = 0.65. An index of 20 gives
            // 1.15 and a negative result, which the floor below raises to 0.01.
            this.SleepTime = 1f - mod;

            if (this.SleepTime < 0.01f)
            {
                this.SleepTime = 0.01f;
            }
        }
    }
}
