using Integrity.Avatar;
using Integrity.Work;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.Linq;

namespace EldaNor.Player
{
    //This work event is designed to refresh the player's animations and combine the animation of the legs and upper
    //body so the player can move and shoot at the same time. 
    public class WorkEventAnimationBlend : WorkEvent
    {
        /// <summary>
        /// LegAnimation's transforms array is written in place, so after Execute it holds the
        /// blended pose: legs from this player, upper body from ThrowAnimation.
        /// </summary>
        public CustomAvatarAnimationPlayer LegAnimation;
        public CustomAvatarAnimationPlayer ThrowAnimation;
        //This array holds the bone indices associated with the waist and upper chest.
        private int[] influenceBones;

        public WorkEventAnimationBlend()
        {}
        //This initialize method will find the influenced bones so the animation combiner will know what bone's transforms should be copied
        //to the upper body.
        public void Initialize(AvatarRenderer avatarRenderer)
        {
            //Need to wait for the avatar to load
            while (!avatarRenderer.IsLoaded);
            //Create the indices array, large enough for every bone of the skeleton
            influenceBones = new int[avatarRenderer.ParentBones.Count];
            //Find Influenced Bones to be affected on walking and jumping
            FindInfluencedBones(AvatarBone.Sternum, avatarRenderer.ParentBones);
        }
        //This method will combine the leg and upper body animation
        public override void Execute()
        {
            //grab the transforms of the upper and lower body animation
            Matrix[] upperBodyTransforms = ThrowAnimation.AvatarBoneTransforms;
            // Both arrays are indexed by avatar bone, so an index taken from ParentBones addresses
            // the same bone in each.
            Matrix[] lowerBodyTransforms = LegAnimation.AvatarBoneTransforms;

            //Iterate through all the influenced bones and copy the animation transforms from the upper body
            //to the leg array of animation transforms. 
            for (int bone = 0; bone < influenceBones.Length; bone++)
                lowerBodyTransforms[influenceBones[bone]] = upperBodyTransforms[influenceBones[bone]];
            // The copy must finish before base.Execute so that whatever runs on completion sees
            // the blended pose.
            base.Execute();
        }
        //Using recursion, fill the influenceBones array with the indices of bones that need to be updated the animations from
        //the animation of the upper body
        private void FindInfluencedBones(AvatarBone avatarBone, System.Collections.ObjectModel.ReadOnlyCollection<int> parentBones)
        {
            //set the current spot in the array to the upper chest bone index
            influenceBones[0] = (int)avatarBone;
            //set up the current index and spot in the array
            int currentBone = (influenceBones[0] + 1);
            // Bones are scanned in index order, so this relies on a parent always having a lower
            // index than its children; a child listed before its parent would be missed.
            int currentSpot = 1;
            //iterate through all the bones
            while (currentBone < parentBones.Count)
            {
                // Only the slots filled so far are searched, so the unfilled zeros match nothing.
                if (influenceBones.Take(currentSpot).Contains(parentBones[currentBone]))
                {
                    influenceBones[currentSpot] = currentBone;
                    currentSpot++;
                }
                currentBone++;
            }
            // The array is cut to the bones found, so Execute copies no unfilled slot (bone 0).
            System.Array.Resize(ref influenceBones, currentSpot);
        }
    }
}
