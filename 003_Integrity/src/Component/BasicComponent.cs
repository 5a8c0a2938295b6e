using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Integrity.Utils;
using Integrity.Screen;
using Integrity.GameMap;

using System;

namespace Integrity.Component
{
    /// <summary>
    /// A basic visual component.  
    /// </summary>
    public class BasicComponent : MapComponent
    {
        /// <summary>
        /// A delegate for update effects such as light having an
        /// effect.
        /// </summary>
        public static UpdateBasicEffect UpdateBasicEffect;
        /// <summary>
        /// Indicates whether lighting is enabled.  Defaults to true.
        /// </summary>
        public bool LightingEnabled = true;
        /// <summary>
        /// Indicates whether textures are visible.  Defaults to
        /// true.
        /// </summary>
        public bool TexturesEnabled = true;
        /// <summary>
        /// The 3d model associated with this component.
        /// </summary>
        private Model model;
        /// <summary>
        /// The bone structure of the 3d model.
        /// </summary>
        private Matrix[] bones;
        /// <summary>
        /// The names of the textures associated with each piece of the
        /// 3d model.
        /// </summary>
        private List<string> prevTextureNames;
        /// <summary>
        /// The bounding boxes associated with each piece of the
        /// 3d model.
        /// </summary>
        private List<BoundingBox> bbs;
        /// <summary>
        /// Keeps track of whether the component description's model
        /// is different from the model associated with this component.
        /// </summary>
        private string prevModelName;
        /// <summary>
        /// The textures loaded for each piece of the 3d model.
        /// </summary>
        private List<Texture2D> textures;
        /// <summary>
        /// Returns the description as a BasicComponentDescription.
        /// </summary>
        protected BasicComponentDescription BasicComponentDescription
        {
            // Throws InvalidCastException if Description has been replaced by something other than
            // a BasicComponentDescription.
            get{ return (BasicComponentDescription)Description;  }
        }
        /// <summary>
        /// Initializes a BasicComponent and every internal member.
        /// </summary>
        /// <param name="g">The game.  Use to retrieve content.</param>
        public BasicComponent(Microsoft.Xna.Framework.Game g) : base(g)
        {
            UpdateCount = 0;
            Description = new BasicComponentDescription();
            textures = new List<Texture2D>();
            prevTextureNames = new List<string>();
            // Non-null so the Equals call in Initialize can run on the first pass.
            prevModelName = "";
        }
        /// <summary>
        /// Initializes the object with the description.
        /// </summary>
        /// <param name="description">The object containing information
        /// that the BasicComponent needs to initialize itself
        /// for the internal update sequence.</param>
        public override void Initialize(IntegrityDescription description)
        {
            base.Initialize(description);

            // Initialize the texture names if they are
            // different.  Default behavior sets the names
            // only once unless they are all changed.  You cannot
            // change a single texture.
            if (!prevTextureNames.SequenceEqual(BasicComponentDescription.TextureNames))
            {
                // The names are compared one by one with a copy of the last names loaded, since
                // BasicComponentDescription.Copy refills the same list in place.
                SetTextureNames(BasicComponentDescription.TextureNames);
            }

            // Everything below runs only when the model name changes, so a new World alone does
            // not recompute the bounds.
            if(!prevModelName.Equals(BasicComponentDescription.ModelName))
            {
                // bones is sized to model.Bones.Count here. DrawModel copies the bone transforms
                // into this array and needs that length.
                prevModelName = BasicComponentDescription.ModelName;
                // Load the model
                model = Game.Content.Load<Model>(BasicComponentDescription.ModelName);
                // Allocate the bone structure
                bones = new Matrix[model.Bones.Count];
                // Calculate all of the bounding boxes for each
                // piece of the 3d model.
                bbs = ModelHelper.CalcBB(model, bones, BasicComponentDescription.ModelName);
                // Set the main bounding box for this model to the
                // first in the set of bounding boxes.
                MapComponentDescription.BoundingBox = bbs[0];
                // Obtain the minimum and maximum values of the
                // bounding boxes.
                for (int i = 1; i < bbs.Count; i++)
                {
                    // Grows the first piece's box into the union of all piece boxes, in model
                    // space. bbs must hold at least one box, since bbs[0] is read unconditionally.
                    if (bbs[i].Min.X < MapComponentDescription.BoundingBox.Min.X)
                    {
                        MapComponentDescription.BoundingBox.Min.X = bbs[i].Min.X;
                    }
                    if (bbs[i].Min.Y < MapComponentDescription.BoundingBox.Min.Y)
                    {
                        MapComponentDescription.BoundingBox.Min.Y = bbs[i].Min.Y;
                    }
                    if (bbs[i].Min.Z < MapComponentDescription.BoundingBox.Min.Z)
                    {
                        MapComponentDescription.BoundingBox.Min.Z = bbs[i].Min.Z;
                    }
                    if (bbs[i].Max.X > MapComponentDescription.BoundingBox.Max.X)
                    {
                        MapComponentDescription.BoundingBox.Max.X = bbs[i].Max.X;
                    }
                    if (bbs[i].Max.Y > MapComponentDescription.BoundingBox.Max.Y)
                    {
                        MapComponentDescription.BoundingBox.Max.Y = bbs[i].Max.Y;
                    }
                    if (bbs[i].Max.Z > MapComponentDescription.BoundingBox.Max.Z)
                    {
                        MapComponentDescription.BoundingBox.Max.Z = bbs[i].Max.Z;
                    }
                }
                // Remove translation for the world since
                // we'll multiply the points by the world matrix
                // to acquire the min and max values in world space.
                Matrix rotationScale = BasicComponentDescription.World;
                // Only rotation and scale are applied, to all eight corners, so a turned model stays
                // inside the box. Keeping the translation out leaves MinOffset and MaxOffset
                // relative to the component's position.
                rotationScale.Translation = Vector3.Zero;
                BoundingBox turned = BoundingBox.CreateFromPoints(Array.ConvertAll(MapComponentDescription.BoundingBox.GetCorners(), corner => Vector3.Transform(corner, rotationScale)));
                Vector3 min = turned.Min, max = turned.Max;
                // Set the bounding box min and max to the transformed values.
                MapComponentDescription.BoundingBox.Min = min;
                MapComponentDescription.BoundingBox.Max = max;
                
                // Make sure min and max equal what they should no matter
                // what the initial transformation looks like.
                if (min.X > max.X)
                {
                    // With the box made from all eight turned corners, Min is never above Max, so
                    // this swap does not run.
                    MapComponentDescription.BoundingBox.Min.X = max.X;
                    MapComponentDescription.BoundingBox.Max.X = min.X;
                }
                if (min.Y > max.Y)
                {
                    MapComponentDescription.BoundingBox.Min.Y = max.Y;
                    MapComponentDescription.BoundingBox.Max.Y = min.Y;
                }
                if (min.Z > max.Z)
                {
                    MapComponentDescription.BoundingBox.Min.Z = max.Z;
                    MapComponentDescription.BoundingBox.Max.Z = min.Z;
                }
                // The offsets take the final box, still without the world translation.
                MapComponentDescription.MinOffset = MapComponentDescription.BoundingBox.Min;
                MapComponentDescription.MaxOffset = MapComponentDescription.BoundingBox.Max;

            }
        }
        /// <summary>
        /// Sets all the texture names at once.  This doesn't allow you
        /// to replace a single texture.
        /// </summary>
        /// <param name="names">The list of associated
        /// texture names.</param>
        public void SetTextureNames(List<string> names)
        {
            // Clear existing textures.
            textures.Clear();
            // Load new textures.
            for (int i = 0; i < names.Count; i++)
            {
                // ContentManager.Load caches by asset name, so repeated names share one Texture2D.
                textures.Add(Game.Content.Load<Texture2D>(names[i]));
            }
            // Update the previous list of texture names with a copy, so later edits to names
            // are seen as a change.
            prevTextureNames = new List<string>(names);
        }
        /// <summary>
        /// Sets a particular texture at the given index.
        /// </summary>
        /// <param name="index">The index of the texture to be set.</param>
        /// <param name="texture">The texture to set.</param>
        public void SetTexture(int index, Texture2D texture)
        {
            // index must already exist in textures. The replacement lasts until the next
            // SetTextureNames call clears the list.
            textures[index] = texture;
        }
        /// <summary>
        /// Draws the object in the map.
        /// </summary>
        public override void Draw()
        {
            // base.Draw always runs, even when the model itself is culled below.
            base.Draw();
            // Don't draw if the camera cannot be in view of
            // the object.
            if (!InCameraFrustum)
            {
                return;
            }
            DrawModel();
        }
        /// <summary>
        /// This is what will be done to render the 3d model.
        /// </summary>
        protected virtual void DrawModel()
        {
            // bones must have model.Bones.Count entries, as allocated in Initialize.
            model.CopyAbsoluteBoneTransformsTo(bones);
            // Wrap makes texture coordinates outside 0 to 1 repeat the texture.
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                ModelMesh mesh = model.Meshes[i]; // get the actual mesh
                // textures needs at least one entry per mesh, in mesh order. Fewer textures than
                // meshes throws here.
                Texture2D texture = textures[i]; // get the texture associated with the mesh
                for (int j = 0; j < mesh.Effects.Count; j++)
                {
                    // Every effect on the model must be a BasicEffect, or the cast throws
                    // InvalidCastException.
                    BasicEffect basicEffect = (BasicEffect)mesh.Effects[j];
                    if (LightingEnabled)
                    {
                        // EnableDefaultLighting also turns LightingEnabled on.
                        basicEffect.EnableDefaultLighting();
                    }
                    else
                    {
                        basicEffect.LightingEnabled = false;
                    }
                    basicEffect.TextureEnabled = TexturesEnabled;
                    basicEffect.Texture = texture;
                    basicEffect.World = drawWorld;
                    basicEffect.View = cameraDescription.View;
                    basicEffect.Projection = cameraDescription.Projection;
                    
                    // The static hook runs last for the effects of every BasicComponent, so it can
                    // override the settings made above.
                    if (UpdateBasicEffect != null)
                    {
                        UpdateBasicEffect(basicEffect);
                    }                    
                }
                mesh.Draw();
            }
        }

        /// <summary>Determines whether the components are allowed to coexist
        /// in the same cell.</summary>
        /// <param name="cell">The cell to test against.</param>
        /// <param name="gmc">The component associated with the cell.</param>
        /// <returns>True, if they cam coexist.  False, otherwise.</returns>
        public override bool IsAcceptableCellCompanion(MapCell cell, MapComponent gmc)
        {
            // The piece-by-piece test runs only when base rejects and the model has several
            // pieces. With one piece, the base result stands. bbs is null until Initialize loads a
            // model.
            bool ret = base.IsAcceptableCellCompanion(cell, gmc);
            // Only go further if the comparison failed.
            if (!ret && bbs.Count > 1) // meaning that the items are colliding
            {
                // Go through all of the bounding boxes internal to the
                // model to determine whether they intersect with the 
                // given component's bounding box.
                for (int i = 0; i < bbs.Count; i++)
                {
                    BoundingBox bb = bbs[i];
                    // The whole world matrix is applied to the piece's corners, so each piece box is
                    // turned, scaled and shifted as the main box is.
                    bb = BoundingBox.CreateFromPoints(Array.ConvertAll(bb.GetCorners(), corner => Vector3.Transform(corner, MapComponentDescription.World)));

                    // Intersects overwrites ret. Any overlapping piece rejects the pair, and no
                    // overlap accepts it even though the base test failed.
                    bb.Intersects(ref gmc.MapComponentDescription.BoundingBox, out ret);
                    if (ret)
                    {
                        return false;
                    }
                }
                return true;
            }
            return ret;
        }
    }
}
