/*
 * Animated avatar placed on the game map. It builds a random avatar description and renderer and
 * loads a shadow model. It draws the avatar and, optionally, the shadow, but only when the base
 * class has found the avatar inside the camera frustum. Animation is double-buffered through
 * IntegrityAvatarAnimation: worker threads advance its update player while Draw reads the bone
 * transforms of its draw player. Initialize must run before Draw or WorldUpdate, because it
 * fetches the camera description, sets the renderer's projection and world, and sizes the
 * collision box from the avatar height.
 */
using System.Collections.Generic;

using Integrity.GameMap;
using Integrity.Utils;
using Integrity.Screen;
using Integrity.Work;
using Integrity.Component;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace Integrity.Avatar
{
    public class Avatar : MapComponent
    {
        protected AvatarDescription avatarDescription = null;
        protected AvatarRenderer avatarRenderer = null;
        /// <summary>
        /// Expression passed to the renderer on every Draw together with the bone transforms.
        /// </summary>
        protected AvatarExpression avatarExpression;

        private IScreenManagerService screenManagerService;

        protected IntegrityAvatarAnimation currentAnimation;
        public IntegrityAvatarAnimation CurrentAnimation
        {
            get
            {
                return currentAnimation;
            }
            set
            {
                // The outgoing animation is disabled first, so its completion handler stops
                // requeuing it. The new one is rewound to zero, queued for its first update and
                // then enabled, so later completions keep requeuing it.
                currentAnimation.Enabled = false;
                currentAnimation = value;
                currentAnimation.Reset();
                currentAnimation.AddAnimation();
                currentAnimation.Enabled = true;
            }
        }

        /// <summary>
        /// Spins until the renderer reports it is loaded, so reading this blocks the calling thread
        /// until then.
        /// </summary>
        protected IList<int> ParentBones
        {
            get
            {
                while (!avatarRenderer.IsLoaded) ;
                return avatarRenderer.ParentBones;
            }
        }
        /// <summary>
        /// Blocks the same way as ParentBones until the renderer is loaded.
        /// </summary>
        protected IList<Matrix> BindPoses
        {
            get
            {
                while (!avatarRenderer.IsLoaded) ;
                return avatarRenderer.BindPose;
            }
        }
        /// <summary>
        /// Off by default; the shadow is only drawn when a derived class turns this on.
        /// </summary>
        protected bool drawShadow = false;

        /// <summary>
        /// Both colours default to white and are copied into the renderer on every Draw.
        /// </summary>
        protected Vector3 lightColor = Vector3.One;
        protected Vector3 ambientLightColor = Vector3.One;

        private Model shadow = null;
        private Texture2D shadowTexture = null;
        private Matrix[] shadowBones = null;
        private Matrix shadowWorld;

        public Avatar(Game g)
            : base(g)
        {
            // Starts with a non-looping "Stand" animation that is not enabled, so the
            // CurrentAnimation setter always has an animation to disable. It uses the state
            // controller created by the UpdateComponent base.
            currentAnimation = new IntegrityAvatarAnimation(g, this, "Stand", stateController, false);
            avatarExpression = new AvatarExpression();

            // Load the shadow model, effects, bones
            shadow = Game.Content.Load<Model>("Shadow");
            shadowTexture = Game.Content.Load<Texture2D>("ShadowTexture");
            if (shadowBones == null)
            {
                // Sized to the shadow model's bone count, as CopyAbsoluteBoneTransformsTo
                // requires.
                shadowBones = new Matrix[shadow.Bones.Count];
            }

            avatarDescription = AvatarDescription.CreateRandom();
            avatarRenderer = new AvatarRenderer(avatarDescription, true);
        }

        /// <summary>
        /// Initialize replaces the avatarRenderer field with this result, so an override can supply
        /// a different renderer before projection and world are applied to it.
        /// </summary>
        public virtual AvatarRenderer GetAvatarRenderer()
        {
            return avatarRenderer;
        }

        public override void  Initialize(IntegrityDescription description)
        {
            base.Initialize(description);

            avatarRenderer = GetAvatarRenderer();
            avatarRenderer.Projection = cameraDescription.Projection;
            avatarRenderer.World = drawWorld;
            // The collision box is a 0.8-unit square centred on the draw position, running from
            // height 0 up to the avatar's height. With translation X=5 and Z=2 it spans X 4.6..5.4
            // and Z 1.6..2.4. MinOffset and MaxOffset hold the same extents relative to the
            // position.
            MapComponentDescription.BoundingBox.Min.X = drawWorld.Translation.X-0.4f;
            MapComponentDescription.BoundingBox.Max.X = drawWorld.Translation.X + 0.4f;
            MapComponentDescription.BoundingBox.Max.Y = avatarDescription.Height;
            MapComponentDescription.BoundingBox.Min.Y = 0;
            MapComponentDescription.BoundingBox.Min.Z = drawWorld.Translation.Z - 0.4f;
            MapComponentDescription.BoundingBox.Max.Z = drawWorld.Translation.Z + 0.4f;
            MapComponentDescription.MinOffset = new Vector3(-0.4f, 0.0f, -0.4f);
            MapComponentDescription.MaxOffset = new Vector3(0.4f, avatarDescription.Height, 0.4f);

            screenManagerService = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));

            UpdateCount = 0;
        }
        public override void Draw()
        {
            base.Draw();
            // Relies on base.Draw, called just above, to have refreshed InCameraFrustum this
            // frame.
            if (InCameraFrustum)
            {
                // The shadow is drawn before the avatar.
                if(drawShadow)
                    DrawShadow();
                
                avatarRenderer.View = cameraDescription.View;
                avatarRenderer.LightColor = lightColor;
                avatarRenderer.AmbientLightColor = ambientLightColor;
                // Reads the draw buffer, which the worker is not advancing while the update buffer
                // is being processed.
                avatarRenderer.Draw(currentAnimation.DrawAnimation.BoneTransforms, avatarExpression);

            }
        }
        private void DrawShadow()
        {
            shadow.CopyAbsoluteBoneTransformsTo(shadowBones);

            BasicEffect be;
            foreach (ModelMesh shadowMesh in shadow.Meshes)
            {
                foreach (Effect shadowEffect in shadowMesh.Effects)
                {
                    // Every effect on the shadow model must be a BasicEffect, or this cast throws.
                    be = (BasicEffect)shadowEffect;
                    be.EnableDefaultLighting();
                    if (shadowTexture != null)
                    {
                        be.TextureEnabled = true;
                        be.Texture = shadowTexture;
                    }
                    be.World = shadowWorld;
                    be.View = cameraDescription.View;
                    be.Projection = cameraDescription.Projection;

                    // The optional global hook runs after the local settings, so it can override
                    // any of them.
                    if (BasicComponent.UpdateBasicEffect != null)
                    {
                        BasicComponent.UpdateBasicEffect(be);
                    }
                }
                shadowMesh.Draw();
            }
        }
        public override void WorldUpdate()
        {
            base.WorldUpdate();
            // base.WorldUpdate has just refreshed drawWorld, so the renderer receives this frame's
            // transform.
            avatarRenderer.World = drawWorld;

            Vector3 translate = drawWorld.Translation;
            // The shadow takes only the avatar's translation, lifted 0.01 units, so it does not
            // rotate with the avatar.
            translate.Y += 0.01f;
            Matrix.CreateTranslation(ref translate, out shadowWorld);
        }
    }
}
