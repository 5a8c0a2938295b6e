/*
 * Computes axis-aligned bounding boxes, one per mesh, in the model's space. Each box comes from
 * reading raw vertex positions out of the mesh parts' vertex buffers, transforming them by the
 * absolute transform of the mesh's parent bone, and keeping the smallest and largest value on each
 * axis. The list overload fills the bone array first and then calls the per-mesh overload for each
 * mesh, in Meshes order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
  
namespace Integrity.Utils
{
    public class ModelHelper
    {
        /// <summary>
        /// bones must hold at least one entry per model bone, because CopyAbsoluteBoneTransformsTo
        /// fills it before any box is computed.
        /// </summary>
        public static List<BoundingBox> CalcBB(Model model, Matrix[] bones, string name)
        {
            List<BoundingBox> boxes = new List<BoundingBox>();

            model.CopyAbsoluteBoneTransformsTo(bones);
            foreach (ModelMesh mesh in model.Meshes)
            {
                boxes.Add(CalcBB(mesh, bones));
            }

            return boxes;
        }

        /// <summary>
        /// Expects bones to hold absolute transforms already, as the list overload provides. Every
        /// part of the mesh adds to a single box.
        /// </summary>
        public static BoundingBox CalcBB(ModelMesh mesh, Matrix[] bones)
        {
            Matrix meshTransform = bones[mesh.ParentBone.Index];
            // These start values make the first vertex replace both bounds. A mesh with no
            // vertices returns a box whose min is float.MaxValue and whose max is float.MinValue.
            Vector3 maxVector = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Vector3 minVector = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            foreach (ModelMeshPart meshPart in mesh.MeshParts)
            {
                // With a 32-byte stride, for example, vertices start at bytes 0, 32, 64 and so on,
                // and each part reads stride × NumVertices bytes.
                int stride = meshPart.VertexBuffer.VertexDeclaration.VertexStride;
                int vertCount = meshPart.NumVertices;

                // Reads NumVertices vertices of stride bytes from the part's first vertex (VertexOffset),
                // with the first 12 bytes of each vertex taken as X, Y and Z floats.
                byte[] vertexBufferData = new byte[stride * vertCount];
                meshPart.VertexBuffer.GetData<byte>(meshPart.VertexOffset * stride, vertexBufferData, 0, vertexBufferData.Length);

                // Moves one whole vertex at a time, so only the leading position floats are read
                // and the rest of each vertex is skipped.
                for (int i = 0; i < vertexBufferData.Length; i += stride)
                {
                    float fx = BitConverter.ToSingle(vertexBufferData, i);
                    float fy = BitConverter.ToSingle(vertexBufferData, i + 4);
                    float fz = BitConverter.ToSingle(vertexBufferData, i + 8);
                    Vector3 pos = new Vector3(fx, fy, fz);
                    // Transforms into model space first, so boxes from different meshes share one
                    // coordinate frame.
                    Vector3 trans = Vector3.Transform(pos, meshTransform);

                    if (trans.X < minVector.X)
                    {
                        minVector.X = trans.X;
                    }

                    if (trans.X > maxVector.X)
                    {
                        maxVector.X = trans.X;
                    }
                    if (trans.Y < minVector.Y)
                    {
                        minVector.Y = trans.Y;
                    }

                    if (trans.Y > maxVector.Y)
                    {
                        maxVector.Y = trans.Y;
                    }
                    if (trans.Z < minVector.Z)
                    {
                        minVector.Z = trans.Z;
                    }

                    if (trans.Z > maxVector.Z)
                    {
                        maxVector.Z = trans.Z;
                    }

                }
            }
            return new BoundingBox(minVector, maxVector);

        }
    }
}
