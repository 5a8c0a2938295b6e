/*
 * When executed, sets the projectile's world matrix to entry 45 of the supplied bone matrices, so
 * the list must hold at least 46 entries.
 */
using System.Collections.Generic;
using Integrity.Work;
using Integrity.Component;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EldaNor.ParticleSystem;
using EldaNor.Grunt;

namespace EldaNor.Projectile
{
    public class WorkEventFollowHand : WorkEvent
    {
        public ProjectileDescription Description;

        public List<Matrix> BonesWorldSpace;

        public override void Execute()
        {
            Description.World = BonesWorldSpace[45];
            base.Execute();
        }
    }
}
