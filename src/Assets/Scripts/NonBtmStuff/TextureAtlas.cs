/*
 * Stores atlas settings and packing results, where atlasRects[i] is the rectangle of textures[i].
 */
using UnityEngine;

[System.Serializable]
public class TextureAtlas : ScriptableObject
{
	public int padding;
	public Texture2D[] textures;
	public bool premultiplyAlpha;
	public bool additive;
	public bool solidify;
	
	public int maxAtlasSize = 2048;

	// Results of atlas creation
	public Texture2D atlas;
	public Rect[] atlasRects;
	
	public Rect this[Texture2D tex] {
		get {
			// An absent texture gives -1, so the next line throws; check contains first.
			int i = System.Array.IndexOf(textures, tex);
			return atlasRects[i];
		}
	}
	
	public bool contains(Texture2D tex) {
		int i = System.Array.IndexOf(textures, tex);
		return i != -1;
	}
}
