using UnityEngine;

// An animated sprite that shows only part of its quad: tLeft (0 to 1) of its width is cut off on the left
// (a pipe on the screen's border shows no half that would stick out of it). Build() applies it.
public class tk2dAnimatedSubSpriteSimple : tk2dAnimatedSprite
{
	public float tLeft = 0.0f;

	public override void Build()
	{
		base.Build();
		int count = GetVertexNum();
		float minX = float.MaxValue;
		float maxX = float.MinValue;
		float maxU = 0.0f;	// the texture's u on the right side
		for (int i = 0; i < count; ++i)
		{
			float x = GetVertex(i).x;
			minX = Mathf.Min(minX, x);
			// On ties, the last rightmost vertex gives maxU.
			if (x >= maxX) maxU = GetUV(i).x;
			maxX = Mathf.Max(maxX, x);
		}
		float left = minX + tLeft * (maxX - minX);
		for (int i = 0; i < count; ++i)
		{
			Vector3 v = GetVertex(i);
			if (v.x < left)
			{
				// the texture is cut with the quad, not squeezed into what is left of it
				Vector2 uv = GetUV(i);
				// Example: u runs from 0 to 1 and tLeft is 0.25; the left vertex moves a quarter
				// of the way in and takes u 0.25.
				uv.x += (maxU - uv.x) * (left - v.x) / (maxX - v.x);
				SetUV(i, uv);
				v.x = left;
				SetVertex(i, v);
			}
		}
	}
}
