/*
 * Loads scenes additively by name and keeps a static list of the ones currently loaded. load
 * starts the async load on a proxy MonoBehaviour and marks the scene loaded at once. When the
 * loaded scene's root registers itself through registerRoot, activate and unload can then act on
 * that root.
 */
using System;
using UnityEngine;
using System.Collections;
using Object = UnityEngine.Object;

[System.Serializable]
public class SceneReference {
	public Object scene;
	public string name;
}

[System.Serializable]
public class LoadableScene : SceneReference {
	/// <summary>
	/// Shared by every LoadableScene, so isLoaded and registerRoot search across all of them.
	/// </summary>
	static readonly System.Collections.Generic.List<LoadableScene> loadedScenes = new System.Collections.Generic.List<LoadableScene>();

	public bool loaded { get; private set; }
	AsyncOperation loadOperation;
	public AsyncOperation loading { get { return loadOperation; } }

	public Coroutine load() {
		if (loaded) {
			DebugExt.LogWarning("'{0}' already loaded ({1} scenes loaded)", name, loadedScenes.Count);
			return null;
		}
		// Marked loaded before the async load finishes, so a second load call in the meantime
		// returns null.
		loaded = true;
		loadedScenes.Add(this);
		MonoBehaviourProxy.init();
		return MonoBehaviourProxy.instance.StartCoroutine(loadCoroutine());
	}

	IEnumerator loadCoroutine() {
		// Loads additively, so the scene is added next to the current one instead of replacing it.
		loadOperation = Application.LoadLevelAdditiveAsync(name);
		yield return loadOperation;
		loadOperation = null;
	}

	public void unload() {
		if (!loaded) {
			DebugExt.LogWarning("'{0}' is not loaded ({1} scenes loaded)", name, loadedScenes.Count);
			return;
		}
		loaded = false;
		loadedScenes.Remove(this);
		// The root is unloaded and cleared only if one was registered.
		if (root) {
			root.unload();
			root = null;
		}
	}

	public static bool isLoaded(SceneReference _scene) {
		// Scenes match by name, not by reference.
		return loadedScenes.Exists(l => { return l.name == _scene.name; });
	}

	public LoadableSceneRoot root { get; private set; }

	public static LoadableScene registerRoot(LoadableSceneRoot _root) {
		var loadedScene = loadedScenes.Find(l => { return l.name == _root.scene.name; });
		if (loadedScene == null) {
			Debug.LogError("scene '{0}' is not loaded, cannot register its root".format(_root.scene.name), _root);
			return null;
		}
		// A second registration for the same scene logs an error and keeps the first root.
		if (loadedScene.root != null) {
			Debug.LogError("scene '{0}' already has a registered root".format(_root.scene.name), loadedScene.root);
			return loadedScene;
		}
		loadedScene.root = _root;
		return loadedScene;
	}

	public void activate() {
		if (!loaded) {
			DebugExt.LogError("scene '{0}' is not loaded, cannot activate it", name);
			return;
		}
		if (!root) {
			DebugExt.LogError("scene '{0}' does not have a registered root, cannot activate it", name);
			return;
		}
		DebugExt.LogTime("scene '{0}' activating", name);
		root.activate();
	}
}
