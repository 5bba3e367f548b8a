using System.Collections.Generic;
using UnityEngine;

// Plays the sound assets (AudioNodesBase) on audio sources, with the volume of their category, the level's
// attenuation factor and the distance of their owner; holds the background music player.
public class AudioManager : MonoBehaviour
{
	// A played sound asset: one audio source per started node, until its oneshots are over and its loops stopped.
	public class AudioNodesHandler
	{
		public AudioNodesBase nodes;
		public IAudioAttenuationSource owner;
		public GameObject root;
		public List<AudioNode> playingNodes = new List<AudioNode>();
		public List<AudioSource> sources = new List<AudioSource>();
		public List<float> distanceFactors = new List<float>();
		public float fade = 1.0f;
		public bool stopping = false;
		// the owner's distance is first taken at the next Update (a block may play as its level loads)
		public bool distancePending = true;
	}

	public float m_musicVolume = 1.0f;
	public float m_sfxVolume = 1.0f;
	// Time for a stopped sound to fade out, in seconds.
	public float m_stopFadeTime = 0.5f;

	// Set by the level (fades out the sound effects when it is finished).
	public float LevelAttenuationFactor { get; set; }

	public AudioBackgroundMusicPlayer MusicPlayer { get { return m_musicPlayer; } }

	private AudioBackgroundMusicPlayer m_musicPlayer;
	private readonly List<AudioNodesHandler> m_handlers = new List<AudioNodesHandler>();

	void Awake()
	{
		Manager.audio = this;
		LevelAttenuationFactor = 1.0f;
		m_musicPlayer = GetComponent<AudioBackgroundMusicPlayer>();
		if (m_musicPlayer == null)
		{
			m_musicPlayer = gameObject.AddComponent<AudioBackgroundMusicPlayer>();
		}
	}

	void OnDestroy()
	{
		if (Manager.audio == this)
		{
			Manager.audio = null;
		}
	}

	// Starts the nodes of _nodes for _owner (null: heard everywhere); _bSkipOneshots starts only the loops.
	// Returns the handler to stop the loops, or null when no loop was started (the oneshots end by themselves,
	// and no sound asset plays nothing).
	public AudioNodesHandler play(IAudioAttenuationSource _owner, AudioNodesBase _nodes, bool _bSkipOneshots)
	{
		// A null asset plays nothing and returns null.
		if (_nodes == null)
		{
			return null;
		}
		AudioNodesHandler handler = new AudioNodesHandler();
		handler.nodes = _nodes;
		handler.owner = _owner;
		// One GameObject per play hosts all its sources, so destroying it releases them together.
		handler.root = new GameObject("audio_" + _nodes.name);
		handler.root.transform.parent = transform;
		bool bLoop = false;
		foreach (AudioNode node in _nodes.nodes)
		{
			bool bNodeLoop = node.type == AudioNode.AudioNodeType.Loop;
			if (!bNodeLoop && _bSkipOneshots)
			{
				continue;
			}
			AudioSource source = handler.root.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.clip = node.clip;
			source.loop = bNodeLoop;
			handler.playingNodes.Add(node);
			handler.sources.Add(source);
			handler.distanceFactors.Add(1.0f);
			bLoop |= bNodeLoop;
		}
		// Volumes are set before Play so no source starts at full volume. distancePending keeps
		// every distance factor at 1 until the first Update.
		_updateVolumes(handler, true);
		foreach (AudioSource source in handler.sources)
		{
			source.Play();
		}
		// Registered even when null is returned, so oneshots play to their end.
		m_handlers.Add(handler);
		return bLoop ? handler : null;
	}

	// Stops the sound (fading it out unless _bImmediate) and clears the handler.
	public void stop(ref AudioNodesHandler _handler, bool _bImmediate)
	{
		if (_bImmediate)
		{
			// The caller's handle is nulled in both branches, so it cannot be stopped twice.
			_release(_handler);
		}
		else
		{
			_handler.stopping = true;
		}
		_handler = null;
	}

	public bool isPlaying(AudioNodesBase _nodes)
	{
		foreach (AudioNodesHandler handler in m_handlers)
		{
			if (handler.nodes == _nodes && !handler.stopping)
			{
				return true;
			}
		}
		return false;
	}

	void Update()
	{
		// Loops backwards because _release removes entries from m_handlers.
		for (int i = m_handlers.Count - 1; i >= 0; --i)
		{
			AudioNodesHandler handler = m_handlers[i];
			// a sound whose owner is gone stops with it
			Object ownerObject = handler.owner as Object;
			if (handler.owner != null && ownerObject == null)
			{
				handler.stopping = true;
			}
			if (handler.stopping)
			{
				// The fade falls linearly. With 0.5 s it is at 0.5 after 0.25 s. A fade time of
				// zero or less stops the sound in one frame.
				handler.fade -= (m_stopFadeTime > 0.0f) ? Time.deltaTime / m_stopFadeTime : 1.0f;
			}
			// loops play until stopped, oneshots until their clip is over
			bool bAlive = false;
			for (int n = 0; n < handler.sources.Count; ++n)
			{
				// A handler with no sources is released on its first Update.
				bAlive |= handler.playingNodes[n].type == AudioNode.AudioNodeType.Loop || handler.sources[n].isPlaying;
			}
			if (!bAlive || handler.fade <= 0.0f)
			{
				_release(handler);
				continue;
			}
			bool bDistance = handler.distancePending || (handler.owner != null && handler.owner.IsAttenuationSourceDirty());
			handler.distancePending = false;
			_updateVolumes(handler, bDistance);
		}
	}

	// Category volume x level attenuation (sound effects) x fade x node volume x owner distance;
	// the distance of a loop is followed each frame, the one of a oneshot when it starts or when its source says it moved.
	private void _updateVolumes(AudioNodesHandler _handler, bool _bOneshotDistance)
	{
		float volume = _handler.nodes.IsSfx ? m_sfxVolume * LevelAttenuationFactor : m_musicVolume;
		volume *= Mathf.Clamp01(_handler.fade);
		for (int n = 0; n < _handler.sources.Count; ++n)
		{
			AudioNode node = _handler.playingNodes[n];
			AudioSource source = _handler.sources[n];
			if (_handler.owner != null && !_handler.distancePending && (node.type == AudioNode.AudioNodeType.Loop || _bOneshotDistance))
			{
				_handler.distanceFactors[n] = node.Attenuation(_handler.owner.EvalutateDistance(node));
			}
			// Sfx volume 0.8, level factor 0.5, fade 1, node volume 1 and distance factor 0.5 give
			// 0.2.
			source.volume = volume * node.volume * _handler.distanceFactors[n];
		}
	}

	private void _release(AudioNodesHandler _handler)
	{
		foreach (AudioSource source in _handler.sources)
		{
			source.Stop();
		}
		Destroy(_handler.root);
		m_handlers.Remove(_handler);
	}
}
