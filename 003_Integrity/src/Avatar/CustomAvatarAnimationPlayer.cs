using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Microsoft.Xna.Framework;

using IntegrityAvatarData;

namespace Integrity.Avatar
{
    /// <summary>
    /// Plays a custom avatar animation: each Update moves the position on and applies, in time
    /// order, every keyframe reached, so a bone keeps the transform of its latest keyframe.
    /// </summary>
    public class CustomAvatarAnimationPlayer
    {
        private const int BoneCount = 71;

        private TimeSpan length;
        private TimeSpan currentPosition;
        private IList<Keyframe> keyframes;
        private int currentKeyframe;
        private Matrix[] avatarBoneTransforms;
        private ReadOnlyCollection<Matrix> boneTransforms;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, IList<Keyframe> keyframes)
        {
            this.length = length;
            this.keyframes = keyframes;
            avatarBoneTransforms = new Matrix[BoneCount];
            for (int i = 0; i < BoneCount; i++)
                avatarBoneTransforms[i] = Matrix.Identity;
            boneTransforms = new ReadOnlyCollection<Matrix>(avatarBoneTransforms);
        }

        public TimeSpan Length
        {
            get { return length; }
        }

        /// <summary>
        /// Setting the position replays the keyframes from the start on the next Update.
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set
            {
                currentPosition = value;
                currentKeyframe = 0;
            }
        }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        public Matrix[] AvatarBoneTransforms
        {
            get { return avatarBoneTransforms; }
        }

        /// <summary>
        /// A looping clip wraps past its end; one that does not loop stops at its end and stays
        /// there (as does a position already set past the end).
        /// </summary>
        public void Update(TimeSpan timeSpan, bool loop)
        {
            if (!loop && currentPosition >= length)
                return;

            TimeSpan time = currentPosition + timeSpan;
            if (time >= length)
            {
                if (loop && length > TimeSpan.Zero)
                {
                    time = TimeSpan.FromTicks(time.Ticks % length.Ticks);
                    currentKeyframe = 0;
                }
                else
                {
                    time = length;
                }
            }
            currentPosition = time;

            while (currentKeyframe < keyframes.Count && keyframes[currentKeyframe].Time <= time)
            {
                Keyframe keyframe = keyframes[currentKeyframe];
                avatarBoneTransforms[keyframe.Bone] = keyframe.Transform;
                currentKeyframe++;
            }
        }
    }
}
