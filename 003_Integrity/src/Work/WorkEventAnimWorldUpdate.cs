using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using Integrity.Component;
using Integrity.Utils;
using Integrity.Avatar;

namespace Integrity.Work
{
    public class WorkEventAnimWorldUpdate : WorkEvent
    {
        // Input
        public IntegrityAvatarAnimation Animation;
        public IList<int> ParentBones;
        public IList<Matrix> BindPose;
        public MapComponentDescription MapComponentDescription;

        public List<Matrix> BonesWorldSpace;

        public WorkEventAnimWorldUpdate()
        {
            BonesWorldSpace = new List<Matrix>();
            // The bone count is fixed here and in Execute, so ParentBones, BindPose and the
            // animation's bone list must each have at least AvatarRenderer.BoneCount entries.
            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                BonesWorldSpace.Add(Matrix.Identity);
        }
        public override void Execute()
        {
            IList<Matrix> Bones = Animation.UpdateAnimation.BoneTransforms;
            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
            {
                // Update worldSpaceBones at "i" setting up from Bones, ParentBone, BindPose, MapComponentDescription
                Matrix parentWorldBone;
                // Parents must come before their children in the bone order, so the parent's world
                // matrix is already computed for this pass. Root bones with -1 attach to the
                // component's world matrix.
                if (ParentBones[i] != -1)
                    parentWorldBone = BonesWorldSpace[ParentBones[i]];
                else
                    parentWorldBone = MapComponentDescription.World;
                // Matrix multiplication is row-vector order here: local transform, then bind pose,
                // then parent world.
                BonesWorldSpace[i] = Bones[i]*BindPose[i]*parentWorldBone;
            }

            base.Execute();
        }
    }
}
