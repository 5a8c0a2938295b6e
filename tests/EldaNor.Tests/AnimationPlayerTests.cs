/*
 * Drives CustomAvatarAnimationPlayer through a 1 s clip with two keyframes on bone 3. The tests
 * check that a bone holds its latest keyframe, that a looping clip wraps and replays from its
 * first keyframe, and that a clip that does not loop stays at its end.
 */
using System;
using System.Collections.Generic;
using Integrity.Avatar;
using IntegrityAvatarData;
using Microsoft.Xna.Framework;
using Xunit;

namespace EldaNor.Tests
{
    public class AnimationPlayerTests
    {
        private static readonly Matrix Raised = Matrix.CreateRotationX(1);
        private static readonly Matrix Lowered = Matrix.CreateRotationX(-1);

        /// <summary>
        /// Bone 3 is raised at 0 s and lowered at 0.5 s, in a clip of 1 s.
        /// </summary>
        private static CustomAvatarAnimationPlayer Player()
        {
            List<Keyframe> keyframes = new List<Keyframe>
            {
                new Keyframe { Bone = 3, Time = TimeSpan.Zero, Transform = Raised },
                new Keyframe { Bone = 3, Time = TimeSpan.FromSeconds(0.5), Transform = Lowered },
            };
            return new CustomAvatarAnimationPlayer("Test", TimeSpan.FromSeconds(1), keyframes);
        }

        [Fact]
        public void ABoneHoldsItsLatestKeyframeBetweenKeyframes()
        {
            CustomAvatarAnimationPlayer player = Player();

            // At 0.3 s only the keyframe at 0 s has been reached; bone 4 has no keyframe and keeps
            // the starting Identity.
            player.Update(TimeSpan.FromSeconds(0.3), true);
            Assert.Equal(Raised, player.BoneTransforms[3]);
            Assert.Equal(Matrix.Identity, player.BoneTransforms[4]);

            player.Update(TimeSpan.FromSeconds(0.3), true);
            // AvatarBoneTransforms is the array that BoneTransforms wraps, so at 0.6 s both show
            // the second keyframe.
            Assert.Equal(Lowered, player.AvatarBoneTransforms[3]);
        }

        [Fact]
        public void ALoopingClipWrapsAndReplaysFromItsStart()
        {
            CustomAvatarAnimationPlayer player = Player();
            player.Update(TimeSpan.FromSeconds(0.7), true);

            // 0.7 + 0.5 = 1.2 s reaches the length and wraps to 0.2 s; the replay reapplies only
            // the keyframe at 0 s, so bone 3 goes from Lowered back to Raised.
            player.Update(TimeSpan.FromSeconds(0.5), true);

            Assert.Equal(TimeSpan.FromSeconds(0.2), player.CurrentPosition);
            Assert.Equal(Raised, player.BoneTransforms[3]);
        }

        [Fact]
        public void AClipThatDoesNotLoopStopsAtItsEnd()
        {
            CustomAvatarAnimationPlayer player = Player();

            player.Update(TimeSpan.FromSeconds(1.5), false);
            Assert.Equal(player.Length, player.CurrentPosition);
            Assert.Equal(Lowered, player.BoneTransforms[3]);

            // A throw that has not started sits past the end and must stay there.
            player.CurrentPosition = TimeSpan.MaxValue;
            // The early return for a position at or past the length also keeps 1 s from being
            // added to TimeSpan.MaxValue, which would overflow.
            player.Update(TimeSpan.FromSeconds(1), false);
            Assert.Equal(TimeSpan.MaxValue, player.CurrentPosition);
        }
    }
}
