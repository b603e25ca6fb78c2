// Stand-in for the board's model art: the content pipeline imports models
// through Assimp, which won't load on every machine. Each model is a plain
// box in one colour, its sides shaded so that its shape reads, built at run
// time with VertexPositionColor vertices and a BasicEffect.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Melveren
{
	public static class BoxModel
	{
		// inside: the faces are seen from inside the box
		public static Model Create(GraphicsDevice dev, Vector3 min, Vector3 max, Color color, bool inside)
		{
			var verts = new VertexPositionColor[24];
			var indices = new short[36];
			float[] shades = { 0.8f, 0.8f, 0.5f, 1.0f, 0.65f, 0.65f };
			for (int face = 0; face < 6; face++)
			{
				int axis = face / 2, u = (axis + 1) % 3, v = (axis + 2) % 3;
				Vector3 normal = Vector3.Zero;
				SetAxis(ref normal, axis, face % 2 == 0 ? -1 : 1);
				for (int i = 0; i < 4; i++)
				{
					Vector3 p = Vector3.Zero;
					SetAxis(ref p, axis, GetAxis(face % 2 == 0 ? min : max, axis));
					SetAxis(ref p, u, GetAxis(i == 0 || i == 3 ? min : max, u));
					SetAxis(ref p, v, GetAxis(i < 2 ? min : max, v));
					verts[face * 4 + i] = new VertexPositionColor(p, new Color(color.ToVector3() * shades[face]));
				}
				// front faces wind clockwise as the viewer sees them
				Vector3 c = Vector3.Cross(verts[face * 4 + 1].Position - verts[face * 4].Position,
					verts[face * 4 + 2].Position - verts[face * 4].Position);
				bool flip = (Vector3.Dot(c, normal) > 0) != inside;
				int[] order = flip ? new[] { 0, 2, 1, 0, 3, 2 } : new[] { 0, 1, 2, 0, 2, 3 };
				for (int i = 0; i < 6; i++)
					indices[face * 6 + i] = (short)(face * 4 + order[i]);
			}

			var part = new ModelMeshPart();
			part.VertexBuffer = new VertexBuffer(dev, typeof(VertexPositionColor), verts.Length, BufferUsage.WriteOnly);
			part.VertexBuffer.SetData(verts);
			part.IndexBuffer = new IndexBuffer(dev, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
			part.IndexBuffer.SetData(indices);
			part.NumVertices = verts.Length;
			part.PrimitiveCount = indices.Length / 3;
			var mesh = new ModelMesh(dev, new List<ModelMeshPart> { part });
			part.Effect = new BasicEffect(dev);
			var bone = new ModelBone();
			bone.AddMesh(mesh);
			mesh.ParentBone = bone;
			return new Model(dev, new List<ModelBone> { bone }, new List<ModelMesh> { mesh });
		}

		static float GetAxis(Vector3 p, int axis)
		{
			return axis == 0 ? p.X : axis == 1 ? p.Y : p.Z;
		}

		static void SetAxis(ref Vector3 p, int axis, float value)
		{
			if (axis == 0) p.X = value;
			else if (axis == 1) p.Y = value;
			else p.Z = value;
		}
	}
}
