/*
 * Extends an avatar animation with a second "Throw" animation that is blended over the base one.
 * Two throw players are kept, one for update and one for draw, and Swap exchanges them together
 * with the base pair. One work event advances the update-side throw player. A blend event combines
 * the base update animation, as the leg animation, with that throw player. After each avatar
 * completion, both events are pointed again at the current update-side players, because swapping
 * changes which object plays which role. AddAnimation queues the two extra events after the base
 * animation's work.
 */
namespace EldaNor.Player {
	using System;
	using Integrity.Avatar;
	using Integrity.Component;
	using Integrity.Utils;
	using Integrity.Work;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.GamerServices;
	using EldaNor.Explosion;

	public class AvatarAnimationBlend : IntegrityAvatarAnimation {
		public CustomAvatarAnimationPlayer UpdateBlendAnimation;
		public CustomAvatarAnimationPlayer DrawBlendAnimation;
		public WorkEventAvatarUpdate AvatarThrowUpdate;
		public WorkEventAnimationBlend BlendUpdate;
		public AvatarAnimationBlend(AvatarRenderer renderer, Game g, UpdateComponent uc, string name, StateController stateController, bool loop)
		: base(g, uc, name, stateController, loop) {
			this.AvatarThrowUpdate = new WorkEventAvatarUpdate();
			this.AvatarThrowUpdate.UpdateComponent = uc;
			this.AvatarThrowUpdate.Loop = false;
			IAvatarAnimationPool aap = (IAvatarAnimationPool)g.Services.GetService(typeof(IAvatarAnimationPool));
			// Two separate players are created from the pool so that updating one never touches
			// the one being drawn.
			this.UpdateBlendAnimation = aap.CreateAnimation("Throw");
			this.DrawBlendAnimation = aap.CreateAnimation("Throw");
			this.AvatarThrowUpdate.AvatarAnimation = this.UpdateBlendAnimation;
			this.BlendUpdate = new WorkEventAnimationBlend();
			this.BlendUpdate.UpdateComponent = uc;
			this.BlendUpdate.LegAnimation = this.UpdateAnimation;
			this.BlendUpdate.ThrowAnimation = this.UpdateBlendAnimation;
			this.BlendUpdate.Initialize(renderer);
			// The throw starts at the far end of its timeline and plays only after
			// ResetThrowAnimation rewinds it to zero.
			this.AvatarThrowUpdate.AvatarAnimation.CurrentPosition = TimeSpan.MaxValue;
		}
		public override void Reset() {
			base.Reset();
			this.ResetThrowAnimation();
		}
		public override void Swap() {
			base.Swap();
			CustomAvatarAnimationPlayer temp = this.DrawBlendAnimation;
			this.DrawBlendAnimation = this.UpdateBlendAnimation;
			this.UpdateBlendAnimation = temp;
		}
		public void ResetThrowAnimation() {
			this.UpdateBlendAnimation.CurrentPosition = TimeSpan.Zero;
			this.DrawBlendAnimation.CurrentPosition = TimeSpan.Zero;
			// The screen manager's update time becomes the throw's start time, so the throw plays
			// from the moment of the reset.
			this.AvatarThrowUpdate.TotalGameTime = this.screenManagerService.UpdateTime.TotalGameTime;
			this.AvatarThrowUpdate.Reset();
		}
		public override void AvatarComplete() {
			base.AvatarComplete();
			// After Swap, UpdateAnimation and UpdateBlendAnimation are different objects, so the
			// events are pointed at them again before the next queueing.
			this.BlendUpdate.LegAnimation = this.UpdateAnimation;
			this.BlendUpdate.ThrowAnimation = this.UpdateBlendAnimation;
			this.AvatarThrowUpdate.AvatarAnimation = this.UpdateBlendAnimation;
			this.AvatarThrowUpdate.TotalGameTime = this.screenManagerService.UpdateTime.TotalGameTime;
		}

		public override void AddAnimation() {
			base.AddAnimation();
			this.AvatarThrowUpdate.AddToQueue();
			this.BlendUpdate.AddToQueue();
		}
	}
}
