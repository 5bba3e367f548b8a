using UnityEngine;
using System.Collections.Generic;

// Creates the actors from the block models of the palette: in a level (at a cell of a layer), in the HUD
// (dummy actors) and for the level editor (its block database and what it shows by layer).
public class BtmFactory {

	// actors the game creates by their type rather than by a palette ID chosen in the editor
	public enum EType {
		/// <summary>
		/// Each type aliases a palette slot, so casting it to int gives its palette ID.
		/// </summary>
		ScreenBackgroundSpawner = (int)BtmBlockPalette.PaletteSlot.ScreenBackground,
	}

	public static BtmBlockPalette GetPalette() {
		return BtmGameplayTable.Current.m_defaultBlockPalette;
	}

	public static BtmBlockPalette GetCurrentLevelPalette() {
		if (BtmMain.Instance == null || BtmMain.Instance.Level == null) {
			return null;
		}
		return BtmMain.Instance.Level.ActorPalette;
	}

	public static ActorBase GetActorModel(int _id) {
		// The running level's palette wins; the default palette serves when no level is loaded.
		BtmBlockPalette palette = GetCurrentLevelPalette() ?? GetPalette();
		return _getModel(palette, _id);
	}

	#region in level
	public static ActorBase CreateActor(int _id, float _x, float _y, BtmLevel _level) {
		// The layer comes from the editor layer palette for this ID.
		BtmLayer.eBtmLayerType layerType = _level.Main.m_editorLayerPalette.GetLayerForActor((BtmBlockPalette.PaletteSlot)_id);
		return CreateActor(_id, _x, _y, _level, layerType);
	}

	public static ActorBase CreateActor(EType _type, float _x, float _y, BtmLevel _level, BtmLayer.eBtmLayerType _layerType) {
		return CreateActor((int)_type, _x, _y, _level, _layerType);
	}

	public static ActorBase CreateActor(int _id, float _x, float _y, BtmLevel _level, BtmLayer.eBtmLayerType _layerType) {
		BtmLevelScreen screen = _level.GetScreenAtSafe(_x, _y);
		// Positions outside every screen create nothing and are logged.
		if (screen == null) {
			Debug.LogError("No screen at " + _x + ", " + _y + " to create actor ID " + _id);
			return null;
		}
		return CreateActor(_id, _x, _y, _level, screen.GetLayer(_layerType), true);
	}

	public static ActorBase CreateActor(int _id, float _x, float _y, BtmLevel _level, BtmLayer _layer) {
		return CreateActor(_id, _x, _y, _level, _layer, true);
	}

	// The void border takes the level ground skin; every other ID is its own model.
	public static ActorBase CreateActor(int _id, float _x, float _y, BtmLevel _level, BtmLayer _layer, bool _bRegister) {
		// Only the model changes: _instantiate still gives the actor the Ground ID.
		int modelID = (_id == (int)BtmBlockPalette.PaletteSlot.Ground) ? _level.SkinID : _id;
		ActorBase model = _getModel(_level.ActorPalette, modelID);
		if (model == null) {
			Debug.LogError("No block model for actor ID " + _id);
			return null;
		}

		// made at the origin as its model stands, then moved (what its Awake builds under it, the canon's model, moves with it)
		ActorBase actor = _instantiate(model, _id, Vector3.zero);
		// Level, layer and position are set before Init and Register, which run last and in that
		// order.
		actor.Level = _level;
		actor.LayerID = _layer.Type;
		actor.x = _x;
		actor.y = _y;
		actor.AllowRegister(_bRegister);
		actor.ForceSyncTransform(true);
		actor.Init();
		actor.Register();
		return actor;
	}
	#endregion

	#region HUD
	public static ActorBase CreateDummyActor(int _id, Transform _pivot) {
		ActorBase model = _getModel(GetPalette(), _id);
		if (model == null) {
			Debug.LogError("No block model for actor ID " + _id);
			return null;
		}

		ActorBase actor = _instantiateDummy(model, _id);
		Transform tr = actor.gameObject.transform;
		// Parented to the pivot and reset locally, so the dummy sits exactly on it.
		tr.parent = _pivot;
		tr.localPosition = Vector3.zero;
		tr.localRotation = Quaternion.identity;
		actor.OnDummyActorCreated();
		return actor;
	}
	#endregion

	#region editor
	// One dummy actor per palette ID the editor shows in some layer, in the order of the palette.
	public static void BuildDataBase(BtmLevel _level, out List<ActorBase> _database) {
		BtmLayerPalette layerPalette = _level.Main.m_editorLayerPalette;
		BtmBlockPalette palette = _level.ActorPalette;
		_database = new List<ActorBase>(palette.GetItemCount());

		for (int id = 0; id < palette.GetItemCount(); ++id) {
			BtmLayer.eBtmLayerType layerType;
			// Slots hidden in every layer or without a prefab are skipped, so a database index is
			// not a palette ID.
			if (!layerPalette.IsSlotVisibleInAnyLayer(id, out layerType)) {
				continue;
			}
			ActorBase model = _getModel(palette, id);
			if (model == null) {
				continue;
			}
			ActorBase actor = _instantiateDummy(model, id);
			actor.LayerID = layerPalette.GetLayerForActor((BtmBlockPalette.PaletteSlot)id);
			_database.Add(actor);
		}
	}

	public static bool IsVisibleLayer(BtmLevel _level, BtmLayer.eBtmLayerType _layer) {
		return _level.Main.m_editorLayerPalette.m_layersAttributes[(int)_layer].Visible;
	}

	// Next layer shown by the editor from _layer in _dir (wrapping), -1 when none
	public static int GetNextVisibleLayer(BtmLevel _level, BtmLayer.eBtmLayerType _layer, int _dir) {
		int layerID = (int)_layer;
		for (int i = 0; i < BtmLayer.NumLayer; ++i) {
			// The double modulo keeps negative steps in range: with 5 layers, layer 0 and _dir -1
			// gives (-1 % 5 + 5) % 5 = 4.
			layerID = ((layerID + _dir) % BtmLayer.NumLayer + BtmLayer.NumLayer) % BtmLayer.NumLayer;
			if (IsVisibleLayer(_level, (BtmLayer.eBtmLayerType)layerID)) {
				return layerID;
			}
		}
		return -1;
	}

	public static bool IsVisibleID(BtmLevel _level, BtmLayer.eBtmLayerType _layer, int _id) {
		LayerAttributes attributes = _level.Main.m_editorLayerPalette.m_layersAttributes[(int)_layer];
		// Out-of-range IDs and hidden layers answer false rather than throwing.
		if (!attributes.Visible || _id < 0 || _id >= attributes.m_actorVisibility.Length) {
			return false;
		}
		return attributes.m_actorVisibility[_id] && _getModel(_level.ActorPalette, _id) != null;
	}

	// Next palette ID shown in the layer from _id in _dir (wrapping like the palette does), -1 when none
	public static int GetNextVisibleID(BtmLevel _level, BtmLayer.eBtmLayerType _layer, int _id, int _dir) {
		BtmBlockPalette palette = _level.ActorPalette;
		int id = _id;
		// At most one full turn of the palette, so a layer showing nothing ends with -1.
		for (int i = 0; i < palette.GetItemCount(); ++i) {
			id = palette.GetNextItem(id, _dir);
			if (IsVisibleID(_level, _layer, id)) {
				return id;
			}
		}
		return -1;
	}

	// The palette ID to select in the layer for this actor, -1 if the layer doesn't show it
	public static int GetActorIdLayer(BtmLevel _level, BtmLayer.eBtmLayerType _layer, ActorBase _actor) {
		return IsVisibleID(_level, _layer, _actor.ID) ? _actor.ID : -1;
	}
	#endregion

	static ActorBase _getModel(BtmBlockPalette _palette, int _id) {
		// A missing palette or a negative ID gives no model.
		BtmBlockPaletteItem item = (_palette != null && _id >= 0) ? _palette.GetItem(_id) : null;
		if (item == null || item.m_prefab == null) {
			return null;
		}
		return item.m_prefab.GetComponent<ActorBase>();
	}

	// an actor out of any level that only shows its block (the HUD, the editor's inventory): its behaviour doesn't run
	static ActorBase _instantiateDummy(ActorBase _model, int _id) {
		ActorBase actor = _instantiate(_model, _id, Vector3.zero);
		actor.enabled = false;
		return actor;
	}

	static ActorBase _instantiate(ActorBase _model, int _id, Vector3 _position) {
		GameObject go = (GameObject)Object.Instantiate(_model.gameObject, _position, Quaternion.identity);
		// Keeps the prefab's name, without the "(Clone)" suffix Unity adds.
		go.name = _model.gameObject.name;
		ActorBase actor = go.GetComponent<ActorBase>();
		actor.ID = _id;
		actor.Prefab = _model;
		return actor;
	}
}
