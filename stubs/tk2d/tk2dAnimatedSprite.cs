// Stand-in for 2D Toolkit's animated sprite. There is no art: a clip plays for its frame count / fps (0.5 s when
// the library has no such clip, for ever when it loops), showing its frames' sprite ids, then stops on its last one.
using UnityEngine;

public class tk2dAnimatedSprite : tk2dSprite
{
	const float UnknownClipTime = 0.5f;

	public tk2dSpriteAnimation anim;
	string m_clipName;
	tk2dSpriteAnimationClip m_clip;
	float m_clipTime;
	bool m_playing;

	public void Play(string _name)
	{
		m_clipName = _name;
		m_clip = anim != null ? anim.GetClipByName(_name) : null;
		m_clipTime = 0f;
		m_playing = true;
		_showFrame();
	}

	// the clip of that index in the library
	public void Play(int _clipId)
	{
		Play(anim != null && _clipId >= 0 && _clipId < anim.clips.Length ? anim.clips[_clipId].name : null);
	}

	public bool isPlaying() { return m_playing; }
	public bool isPlaying(string _name) { return m_playing && m_clipName == _name; }

	void _showFrame()
	{
		if (m_clip == null || m_clip.frames.Length == 0)
			return;
		int frame = (int)(m_clipTime * m_clip.fps);
		spriteId = m_clip.frames[m_clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop ? frame % m_clip.frames.Length : Mathf.Min(frame, m_clip.frames.Length - 1)];
	}

	protected virtual void Update()
	{
		if (!m_playing)
			return;
		m_clipTime += Time.deltaTime;
		_showFrame();
		if (m_clip != null && m_clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop)
			return;
		float length = m_clip != null && m_clip.fps > 0f ? m_clip.frames.Length / m_clip.fps : UnknownClipTime;
		if (m_clipTime >= length)
			m_playing = false;
	}
}
