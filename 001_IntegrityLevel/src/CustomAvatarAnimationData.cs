using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace IntegrityAvatarData
{
    /// <summary>
    /// A custom avatar animation as the content build reads it: its length and its keyframes,
    /// ordered by time.
    /// </summary>
    public class CustomAvatarAnimationData
    {
        public TimeSpan Length;
        public List<Keyframe> Keyframes = new List<Keyframe>();
    }

    /// <summary>
    /// The local transform a bone takes from the given time in the animation on.
    /// </summary>
    public class Keyframe
    {
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform;
    }
}
