/*
 * Draws a content Model mesh by mesh with each part's own effect, and skips any mesh whose
 * transformed bounding sphere lies outside the camera frustum. Initialize loads the model named in
 * the description, grows the bone array when needed, copies the bounding box corners into the
 * offsets and takes the light from ILightService. Draw passes that light, with the inherited
 * camera and drawWorld matrices, to each effect. The static CalcBB reads raw vertex data to build
 * an untransformed bounding box, then caches it by name for every instance.
 */
using System;

// for the content test
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Integrity.Work;

using Microsoft.Xna.Framework;

namespace Integrity.Component
{
    public class NormalComponent : MapComponent
    {
        private Model model;
        /// <summary>
        /// Absolute bone transforms indexed by bone index; the array may be longer than the current
        /// model needs.
        /// </summary>
        private Matrix[] bones;
        private BoundingSphere boundingSphere;
        private LightDescription lightDescription;


        /// <summary>
        /// Shared by all instances and keyed only by name, so the first box computed for a name is
        /// returned for every later call with that name.
        /// </summary>
        private static System.Collections.Hashtable savedBoundingBoxes;

        protected NormalComponentDescription NormalComponentDescription
        {
            get { return (NormalComponentDescription)Description; }
        }

        public NormalComponent(Game g)
            : base(g)
        {
            // we render independently
            UpdateCount = 0;
            boundingSphere = new BoundingSphere();
            Description = new NormalComponentDescription();
        }

        public override void Initialize(IntegrityDescription description)
        {
            base.Initialize(description);
            model = Game.Content.Load<Model>(NormalComponentDescription.ModelName);
            
            // set up bone transforms to load cache
            // this initialize can be called multiply times with different models,
            // and we save on garbage by keeping our bones cached between intializations 
            // (a new array only when a model has more bones). If we leave this out
            // specific bones posistions are lost since we load our models from the
            // resethole which is not nessecarily transformed the same as when it begins
            if (bones == null || bones.Length < model.Bones.Count)
            {
                bones = new Matrix[model.Bones.Count];
            }
            
            // The offsets are the box corners as they stand after base.Initialize.
            MapComponentDescription.MinOffset = MapComponentDescription.BoundingBox.Min;
            MapComponentDescription.MaxOffset = MapComponentDescription.BoundingBox.Max;

            // Light registers this service in its constructor, so a Light must exist before this
            // runs; otherwise GetService yields null and the next line throws
            // NullReferenceException.
            ILightService lightService = (ILightService)Game.Services.GetService(typeof(ILightService));
            lightDescription = lightService.LightDescription;
        }

        public override void Draw()
        {
            base.Draw();
            
            // Needs bones.Length to be at least Bones.Count, which Initialize guarantees.
            model.CopyAbsoluteBoneTransformsTo(bones);
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                ModelMesh mesh = model.Meshes[i];
                // The mesh's own sphere is moved, turned and scaled by its bone and the world
                // matrix.
                boundingSphere = mesh.BoundingSphere.Transform(bones[mesh.ParentBone.Index] * drawWorld);

                // test to see if this is in the frustrum
                if (cameraDescription.BoundingFrustum.Intersects(boundingSphere))
                {
                    // Built once per visible mesh and shared by all of its parts, together with
                    // its inverse for the g_matWorldInverse parameter.
                    Matrix m = bones[mesh.ParentBone.Index];
                    Matrix.Multiply(ref m, ref drawWorld, out m);
                    Matrix worldInverse;
                    Matrix.Invert(ref m, out worldInverse);
                    
                    for (int j = 0; j < mesh.MeshParts.Count; j++)
                    {
                        ModelMeshPart modelMeshPart = mesh.MeshParts[j];
                        // Parts with no triangles are skipped, so no buffers or effect values are
                        // set for them.
                        if (modelMeshPart.PrimitiveCount > 0)
                        {
                            // VertexOffset is applied when the buffer is bound, so the draw call
                            // below uses base vertex 0.
                            GraphicsDevice.SetVertexBuffer(modelMeshPart.VertexBuffer, modelMeshPart.VertexOffset);
                            GraphicsDevice.Indices = modelMeshPart.IndexBuffer;

                            Effect effect = modelMeshPart.Effect;

                            // Each named parameter must exist in the part's effect; the collection
                            // returns null for an unknown name, and SetValue then throws
                            // NullReferenceException.
                            effect.Parameters["g_matWorld"].SetValue(m);
                            effect.Parameters["g_matWorldInverse"].SetValue(worldInverse);
                            effect.Parameters["g_matView"].SetValue(cameraDescription.View);
                            effect.Parameters["g_matProj"].SetValue(cameraDescription.Projection);

                            effect.Parameters["g_vCameraPositionWS"].SetValue(cameraDescription.Position);
                            effect.Parameters["g_vLightDirectionWS"].SetValue(lightDescription.Direction);
                            effect.Parameters["g_vDirectionalLightColor"].SetValue(lightDescription.Color);
                            effect.Parameters["g_vLightAmbient"].SetValue(NormalComponentDescription.AmbientLight);

                            // Only the first pass of the current technique is applied; any later
                            // passes are never drawn.
                            effect.CurrentTechnique.Passes[0].Apply();
                            // With a triangle list, StartIndex 30 and PrimitiveCount 10 read
                            // indices 30 through 59.
                            GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0,
                                                              modelMeshPart.StartIndex, modelMeshPart.PrimitiveCount);

                            GraphicsDevice.SetVertexBuffer(null);
                            GraphicsDevice.Indices = null;
                        }
                    }
                }
            }
        }

        // supposing no transformations have been made to the model
        // this method will return the bounding box. 
        public static BoundingBox CalcBB(Model model, Matrix[] bones, string name)
        {
            if (savedBoundingBoxes == null)
            {
                savedBoundingBoxes = new System.Collections.Hashtable();
            }

            BoundingBox bb;
            // On a cache hit, model and bones are not read. On a miss, bones needs at least
            // model.Bones.Count entries.
            if (!savedBoundingBoxes.Contains(name))
            {
                // Starting at the opposite extremes lets the first vertex set both corners; a
                // model with no vertices leaves min at float.MaxValue and max at float.MinValue.
                Vector3 maxPos = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                Vector3 minPos = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

                model.CopyAbsoluteBoneTransformsTo(bones);
                foreach (ModelMesh mm in model.Meshes)
                {
                    Matrix m = bones[mm.ParentBone.Index];
                    foreach (ModelMeshPart mmp in mm.MeshParts)
                    {
                        // create a buffer and get the vertex data
                        int step = mmp.VertexBuffer.VertexDeclaration.VertexStride;
                        int size = mmp.NumVertices;
                        // Reads NumVertices * VertexStride bytes from the part's first vertex
                        // (VertexOffset) in its vertex buffer.
                        byte[] buffer = new byte[step * size];
                        mmp.VertexBuffer.GetData(mmp.VertexOffset * step, buffer, 0, buffer.Length);

                        // get each vertex
                        for (int i = 0; i < buffer.Length; i += step)
                        {
                            // Position is read as the first three floats of each vertex, so the
                            // result holds only for declarations that begin with a Vector3
                            // position. With stride 32, the vertex at byte 64 gives x, y and z
                            // from bytes 64, 68 and 72.
                            float x = BitConverter.ToSingle(buffer, i);
                            float y = BitConverter.ToSingle(buffer, i + 4);
                            float z = BitConverter.ToSingle(buffer, i + 8);
                            Vector3 pos = new Vector3(x, y, z);
                            // Only the mesh's absolute bone transform is applied, with no world
                            // matrix. Example: points (1,-2,0) and (-3,4,5) give min (-3,-2,0) and
                            // max (1,4,5).
                            Vector3 absolutePos = Vector3.Transform(pos, m);
                            if (absolutePos.X < minPos.X)
                            {
                                minPos.X = absolutePos.X;
                            }
                            if (absolutePos.X > maxPos.X)
                            {
                                maxPos.X = absolutePos.X;
                            }
                            if (absolutePos.Y < minPos.Y)
                            {
                                minPos.Y = absolutePos.Y;
                            }
                            if (absolutePos.Y > maxPos.Y)
                            {
                                maxPos.Y = absolutePos.Y;
                            }
                            if (absolutePos.Z < minPos.Z)
                            {
                                minPos.Z = absolutePos.Z;
                            }
                            if (absolutePos.Z > maxPos.Z)
                            {
                                maxPos.Z = absolutePos.Z;
                            }
                        }
                    }
                }

                bb = new BoundingBox(minPos, maxPos);
                savedBoundingBoxes.Add(name, bb);
            }
            else
            {
                bb = (BoundingBox)savedBoundingBoxes[name];
            }
            return bb;
        }
    }
}
