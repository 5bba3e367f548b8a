// Stand-in for 2D Toolkit's sprite animation library and clips: clips by name, with their frame count, fps and
// wrap mode (no art: a frame is just a sprite id).
using System;
using UnityEngine;

public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once }

	public string name;
	public float fps = 30f;
	public int[] frames = new int[0];
	public WrapMode wrapMode = WrapMode.Once;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dSpriteAnimationClip GetClipByName(string _name) { return Array.Find(clips, c => c.name == _name); }
}
