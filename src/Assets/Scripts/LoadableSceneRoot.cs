/*
 * Registers the root with LoadableScene on Awake, then hides it until activate; unload destroys
 * the root's GameObject.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class LoadableSceneRoot : BaseMonoBehaviour {

	public SceneReference scene;
	public Object[] registeredObjects;
	public LoadableScene loadedScene { get; private set; }

	protected void Awake() {
		loadedScene = LoadableScene.registerRoot(this);
		gameObject.SetActive(false);
	}

	public void activate() {
		gameObject.SetActive(true);
	}

	public void unload() {
		Destroy(gameObject);
	}

	public T getRegisteredObject<T>() where T : Object {
		// The lambda matches entries of type T, and the as cast yields null when the result is not
		// a T.
		return registeredObjects.Find(o => { return o is T; }) as T;
	}
	
}
