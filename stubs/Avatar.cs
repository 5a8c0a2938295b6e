// Stand-in for the console's avatar system (Microsoft.Xna.Framework.GamerServices): descriptions,
// the avatar renderer and the preset animations. The renderer draws nothing; it reports itself
// loaded at once with a skeleton of 71 bones (root -1, every parent before its children), so the
// game's own animation and bone code runs on it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType
    {
        Female,
        Male
    }

    public enum AvatarAnimationPreset
    {
        Celebrate
    }

    public enum AvatarBone
    {
        Sternum = 30
    }

    public struct AvatarExpression
    {
    }

    public class AvatarDescription
    {
        private static readonly Random random = new Random();

        public bool IsValid { get { return true; } }
        public float Height { get; private set; }
        public AvatarBodyType BodyType { get; private set; }

        public static AvatarDescription CreateRandom()
        {
            AvatarDescription description = new AvatarDescription();
            lock (random)
            {
                description.BodyType = random.Next(2) == 0 ? AvatarBodyType.Female : AvatarBodyType.Male;
                description.Height = 1.6f + (float)random.NextDouble() * 0.3f;
            }
            return description;
        }
    }

    public class AvatarRenderer
    {
        public const int BoneCount = 71;

        private static readonly ReadOnlyCollection<int> parentBones;
        private static readonly ReadOnlyCollection<Matrix> bindPose;

        /// <summary>
        /// Pelvis, spine and legs up to the sternum (30); the sternum carries the neck, head, both
        /// arms and hands, the right hand being bone 45; the bones after that hang from the pelvis.
        /// </summary>
        static AvatarRenderer()
        {
            int[] parents = new int[BoneCount];
            Vector3[] offsets = new Vector3[BoneCount];
            parents[0] = -1;
            Set(parents, offsets, 1, 0, 0, 0.95f, 0);       // pelvis
            Set(parents, offsets, 2, 1, 0, 0.15f, 0);       // lower back
            Set(parents, offsets, 3, 1, 0.1f, -0.05f, 0);   // hips
            Set(parents, offsets, 4, 1, -0.1f, -0.05f, 0);
            Set(parents, offsets, 5, 3, 0, -0.45f, 0);      // knees
            Set(parents, offsets, 6, 4, 0, -0.45f, 0);
            Set(parents, offsets, 7, 5, 0, -0.4f, 0);       // ankles
            Set(parents, offsets, 8, 6, 0, -0.4f, 0);
            for (int i = 9; i < 30; i++)
                Set(parents, offsets, i, 1, 0, 0, 0);
            Set(parents, offsets, 30, 2, 0, 0.3f, 0);       // sternum
            Set(parents, offsets, 31, 30, 0, 0.2f, 0);      // neck
            Set(parents, offsets, 32, 31, 0, 0.1f, 0);      // head
            Set(parents, offsets, 33, 30, -0.1f, 0.15f, 0); // right collar, shoulder, elbow, wrist
            Set(parents, offsets, 34, 33, -0.1f, 0, 0);
            Set(parents, offsets, 35, 34, -0.05f, -0.28f, 0);
            Set(parents, offsets, 36, 35, 0, -0.25f, 0);
            Set(parents, offsets, 37, 30, 0.1f, 0.15f, 0);  // left collar, shoulder, elbow, wrist
            Set(parents, offsets, 38, 37, 0.1f, 0, 0);
            Set(parents, offsets, 39, 38, 0.05f, -0.28f, 0);
            Set(parents, offsets, 40, 39, 0, -0.25f, 0);
            for (int i = 41; i < 45; i++)                   // left fingers
                Set(parents, offsets, i, 40, 0, -0.08f, 0);
            Set(parents, offsets, 45, 36, 0, -0.08f, 0);    // right hand
            for (int i = 46; i < 55; i++)                   // right fingers
                Set(parents, offsets, i, 45, 0, -0.04f, 0);
            for (int i = 55; i < BoneCount; i++)
                Set(parents, offsets, i, 1, 0, 0, 0);

            Matrix[] pose = new Matrix[BoneCount];
            for (int i = 0; i < BoneCount; i++)
                pose[i] = Matrix.CreateTranslation(offsets[i]);
            parentBones = new ReadOnlyCollection<int>(parents);
            bindPose = new ReadOnlyCollection<Matrix>(pose);
        }

        private static void Set(int[] parents, Vector3[] offsets, int bone, int parent, float x, float y, float z)
        {
            parents[bone] = parent;
            offsets[bone] = new Vector3(x, y, z);
        }

        public AvatarRenderer(AvatarDescription description, bool useLoadingEffect)
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
            LightColor = Vector3.One;
            AmbientLightColor = Vector3.One;
        }

        public bool IsLoaded { get { return true; } }
        public ReadOnlyCollection<int> ParentBones { get { return parentBones; } }
        public ReadOnlyCollection<Matrix> BindPose { get { return bindPose; } }
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 LightColor { get; set; }
        public Vector3 AmbientLightColor { get; set; }

        /// <summary>
        /// There is no avatar renderer here: nothing is drawn.
        /// </summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }

    public class AvatarAnimation
    {
        private readonly Matrix[] boneTransforms = new Matrix[AvatarRenderer.BoneCount];
        private TimeSpan position;

        public AvatarAnimation(AvatarAnimationPreset preset)
        {
            for (int i = 0; i < boneTransforms.Length; i++)
                boneTransforms[i] = Matrix.Identity;
            BoneTransforms = new ReadOnlyCollection<Matrix>(boneTransforms);
        }

        public ReadOnlyCollection<Matrix> BoneTransforms { get; private set; }
        public AvatarExpression Expression { get { return new AvatarExpression(); } }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            position += elapsedAnimationTime;
        }
    }
}
