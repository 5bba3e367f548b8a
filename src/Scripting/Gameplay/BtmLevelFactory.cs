/*
 * Reads and writes levels as JSON text and models each screen of a level grid. BtmLevelFactory
 * maps a level name and type to a path, loads game-package levels through Unity Resources and
 * community levels from a folder under the project path, and writes saves only into that community
 * folder. It also lists level names from a resource table or from the folder's .txt files.
 * BtmLevelScreen owns one root GameObject and one BtmLayer per layer type, routes each actor to
 * the layer matching its LayerID, derives its world bounds lazily from its grid ID, and serializes
 * to and from Factory.Data.Screen records.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;
using System.Collections.Generic;
using Boomlagoon.Json;
using Factory.Data;

public class BtmLevelFactory  {

	public enum eLevelListType {
		GamePackage,
		Community,
	}

	public delegate void OnLevelBuild( List<String> _list );
	public delegate void OnLevelDataLoaded( Factory.Data.Level _data );

	/// <summary>
	/// Running totals across full loads, used only to log an average load time.
	/// </summary>
	static int totalLoadCount = 0;
	static System.TimeSpan totalLoadTime = new System.TimeSpan();

	/// <summary>
	/// Project-relative path inside a Resources folder. LoadLevel passes it through
	/// BtmUtil.getResourcePath before Resources.Load rather than reading it from disk.
	/// </summary>
	const string LevelDataPath = "Assets/5-LevelsData/Resources/levels/";
	const string AppdataLevelPath = "/CommunityLevels/";


	public static string CommunityLevelsPath {
		get {
			return BtmUtil.projectPath + AppdataLevelPath;
		}
	}

	/// <summary>
	/// Example: name "level01" of type Community gives CommunityLevelsPath + "level01.txt". Any
	/// other enum value throws.
	/// </summary>
	public static string GetLevelPath( string _levelName, BtmLevel.LevelType _type ) {
		switch ( _type ) {
			case BtmLevel.LevelType.GamePackage:
				return LevelDataPath + _levelName + ".txt";
			case BtmLevel.LevelType.Community:
				return CommunityLevelsPath + _levelName + ".txt";
			default:
				throw new ArgumentOutOfRangeException( "_type" );
		}
	}

	public static void SaveLevel( BtmLevel _level ) {

		// Game-package levels are never written in place. Debug builds save a copy as a Community
		// level, which also switches the level's Type through _save. Other builds only log an
		// error.
		if ( _level.Type == BtmLevel.LevelType.GamePackage ) {
			if (Debug.isDebugBuild) {
				CheckCommunityFolderCreated();
				Debug.LogWarning( "This should't be authorized in the final version" );
				_save( _level, BtmLevel.LevelType.Community );
			}
			else {
				Debug.LogError("cannot save a GamePackage level in standalone!");
			}
		}
		else {
			CheckCommunityFolderCreated();
			_save(_level, _level.Type);
		}
	}

	/// <summary>
	/// A given _dataOrNil is written as is; otherwise the level fills a fresh data object. The file
	/// is written as ASCII and replaces any existing file.
	/// </summary>
	private static void _save( BtmLevel _level, BtmLevel.LevelType _levelType, Factory.Data.Level _dataOrNil = null ) {

		// Type is set before the path is built, so the path follows the type being saved to.
		_level.Type = _levelType;
		string levelFileName = GetLevelPath(_level.Name, _level.Type);
		Factory.Data.Level data = _dataOrNil ?? new Factory.Data.Level();
		if (_dataOrNil == null) {
			_level.Save( data );
		}
		var json = data.toJson();
		File.WriteAllText( levelFileName, json.ToString(), Encoding.ASCII );
	}

	public static void LoadLevel( BtmLevel _level, OnLevelDataLoaded _dataLoadedCallbackOrNil = null ) {
		System.DateTime start = System.DateTime.Now;

		string levelFileName = GetLevelPath(_level.Name, _level.Type);
		// A callback marks an internal reload such as SaveMovePar. In that case there is no log
		// line and no timing, and the level itself is not loaded.
		if (_dataLoadedCallbackOrNil == null) {
			Debug.Log( "Try loading level: " + levelFileName );
		}

		if ( _level.Type == BtmLevel.LevelType.GamePackage ) {
			// load level in game package
			string RessourcesPath = BtmUtil.getResourcePath( levelFileName );
			var json = Resources.Load( RessourcesPath, typeof( TextAsset ) ) as TextAsset;
			var level_json = JsonObject.Parse( json.text );
			Factory.Data.Level level_data = new Factory.Data.Level();
			level_data.readFrom(level_json);
			if (_dataLoadedCallbackOrNil != null) {
				_dataLoadedCallbackOrNil( level_data );
			}
			else {
				_level.Load( level_data );
			}

			// Releases the text asset once its contents have been parsed and handed on.
			Resources.UnloadAsset( json );
		}
		else {
			// try load level in appdata
			try {
				string levelData = File.ReadAllText( levelFileName );
				var level_json = JsonObject.Parse( levelData );
				Factory.Data.Level level_data = new Factory.Data.Level();
				level_data.readFrom(level_json);
				if (_dataLoadedCallbackOrNil != null) {
					_dataLoadedCallbackOrNil(level_data);
				}
				else {
					_level.Load(level_data);
				}
			}
			catch ( Exception e ) {
				Debug.LogError( "Fail loading level " + levelFileName );
				Debug.LogError( "Error details: " + e.Message );
			}
		}

		if (_dataLoadedCallbackOrNil == null) {
			System.TimeSpan time = System.DateTime.Now - start;
			totalLoadCount++;
			totalLoadTime += time;
			// Example: 3 loads totalling 0.9 s give an average of 0.3 s. The tick counts are
			// wrapped in DateTime only to format them as seconds.milliseconds.
			long avgLoadTicks = totalLoadTime.Ticks / totalLoadCount;
			var str = string.Format( "Level '{0}' loaded in {1:ss.fff} s (avg : {2:ss.fff} s)", _level.Name, new System.DateTime( time.Ticks ), new System.DateTime( avgLoadTicks ) );
			DebugExt.Log( str );
		}
	}

	/// <summary>
	/// These statics carry the level and value from SaveMovePar to the callback. LoadLevel invokes
	/// the callback synchronously, so both are read within the same call.
	/// </summary>
	private static BtmLevel SaveMoveParLevel;
	private static int SaveMoveParValue;
	/// <summary>
	/// Changes only the move par in the stored file. It reloads the level's saved data rather than
	/// its live state, sets movePar, and writes the data back to the same type, so unsaved edits
	/// are not included. If a community load fails, the callback never runs and nothing is written.
	/// </summary>
	public static void SaveMovePar( BtmLevel _level, int _movePar ) {
		SaveMoveParLevel = _level;
		SaveMoveParValue = _movePar;
		LoadLevel( _level, _OnLevelDataLoaded );
	}

	private static void _OnLevelDataLoaded( Factory.Data.Level _data ) {
		_data.movePar = SaveMoveParValue;
		_save(SaveMoveParLevel, SaveMoveParLevel.Type, _data );
	}

	/// <summary>
	/// Reads the same resource table as the GamePackage listing. Names are pushed in table order,
	/// so the last name ends up on top. The shared helper list is cleared before and after.
	/// </summary>
	public static void ListHelperLevelNames( ref Stack<string> _levelStack ) {
		HelperList.Clear();

		LevelsTableList levelsTable = Resources.Load( "levelsTable/levelsListHelper" ) as LevelsTableList;
		string[] gamepackageLevelPaths = levelsTable.levelNames;
		_fillList(gamepackageLevelPaths, ref HelperList);
		_levelStack.Clear();
		foreach (string levelName in HelperList) {
			_levelStack.Push(levelName);
		}
		HelperList.Clear();
	}

	/// <summary>
	/// Shared buffer for listings. ListLevelNames passes this same list to the callback, and the
	/// next listing clears it, so a callback that keeps the names must copy them.
	/// </summary>
	static List<string> HelperList = new List<string>( 100 );
	public static void ListLevelNames( eLevelListType _listType, OnLevelBuild _callback ) {
		
		if ( _listType == eLevelListType.GamePackage ) {
			// go in resource fodler
			HelperList.Clear();
			LevelsTableList levelsTable = Resources.Load( "levelsTable/levelsListHelper" ) as LevelsTableList;
			string[] gamepackageLevelPaths = levelsTable.levelNames;
			_fillList( gamepackageLevelPaths, ref HelperList );
			_callback( HelperList );
		}
		else if ( _listType == eLevelListType.Community ) {

			// go in app data
			HelperList.Clear();
			// Creates the community folder if needed. A failing GetFiles yields an empty list
			// rather than an error.
			var folderFilePath = CheckCommunityFolderCreated();
			string LevelCommunityPath = folderFilePath + "/";
			string[] communityLevelPaths = null;
			try {
				communityLevelPaths = Directory.GetFiles( LevelCommunityPath, "*.txt" );
			}
			catch ( Exception ) {
				communityLevelPaths = null;
			}
			if ( communityLevelPaths != null ) {
				_fillList( communityLevelPaths, ref HelperList );
			}
			_callback( HelperList );
		}
	}

	/// <summary>
	/// Creates the directory when absent and returns its absolute path.
	/// </summary>
	public static string CheckCommunityFolderCreated() {
		var communityDirInfo = new DirectoryInfo( CommunityLevelsPath );
		if ( !communityDirInfo.Exists ) {
			communityDirInfo.Create();
		}
		return communityDirInfo.FullName;
	}

	/// <summary>
	/// Keeps only file names without directory or extension, e.g. ".../levels/level01.txt" becomes
	/// "level01". Null or empty input adds nothing.
	/// </summary>
	static void _fillList( string[] _filePaths, ref List<string> _list ) {
		if ( _filePaths != null ) {
			if ( _filePaths.Length > 0 ) {
				foreach ( var filePath in _filePaths ) {
					_list.Add( Path.GetFileNameWithoutExtension( filePath ) );
				}
			}
		}
	}



}


/// <summary>
/// One screen-sized cell of the level grid, identified by an (x, y) cell ID. Its bounds are cached
/// and rebuilt after the ID changes.
/// </summary>
public class BtmLevelScreen {
    public BtmLevelScreen(BtmLevel _level, int _x, int _y) {
        m_level = _level;
        // The root is named after the grid position and parented under the level root. Layers
        // exist before the ID is set.
        m_screenRoot = new GameObject("screen_"+_x+"_"+_y);
        m_screenRootTR = m_screenRoot.transform;
        m_screenRootTR.parent = m_level.Root;
        _createLayers();
        _changeID(_x, _y);
    }

    public bool IsAttachedBackground(ScreenBackgroundSpawner _background) {
        return this.m_backgroundSpawner == _background;
    }
    public ScreenBackgroundSpawner AttachedBackground {
        get {
            return this.m_backgroundSpawner;
        }
    }
#region ACCESSORS
    public BtmCellID ID {
        get { return m_id; }
    }
    public Transform Root {
        get { return m_screenRootTR; }
    }
    public BtmLevel Level {
        get { return m_level; }
    }
    /// <summary>
    /// First cell column of this screen: screen x times the full screen width, e.g. x 2 with width
    /// 20 gives 40.
    /// </summary>
    public int OffsetCo {
        get {
            return m_id.x * Level.FullScreenW;
        }
    }
    public int OffsetLi {
        get {
            return m_id.y * Level.FullScreenH;
        }
    }
    public Color AmbiantColor {
        get {
            if (m_backgroundSpawner != null && m_backgroundSpawner.ScreenBackground != null) {
                return m_backgroundSpawner.ScreenBackground.AmbiantColor;
            }
            return Color.white;
        }
        set {
            if (m_backgroundSpawner != null && m_backgroundSpawner.ScreenBackground != null) {
                m_backgroundSpawner.ScreenBackground.AmbiantColor = value;
            }
        }
    }
    public bool EditorEmpty {
        get { return m_editorEmpty; }
        set { m_editorEmpty = value; }
    }
#endregion
    public void RefreshAmbiantColor() {
        m_level.Main.MainCamera.RefreshAmbiantColor(this);
    }

    public void GetMinCellID(out BtmCellID _globalCellID) {
        _recomputeBounds();
        BtmGridUtil.GetCellID(m_boundMin.x, m_boundMin.y, out _globalCellID);
    }

    /// <summary>
    /// Does nothing when the ID is unchanged. Otherwise it renames the root, moves every layer's
    /// elements by the difference and then updates the ID.
    /// </summary>
    public void ShiftScreenID(int _newx, int _newy) {
        if (m_id.x != _newx || m_id.y != _newy) {
            var deltaCo = m_id.x - _newx;
            var deltaLi = m_id.y - _newy;
            m_screenRoot.name = "screen_"+_newx+"_"+_newy;
            _shitElem(deltaCo, deltaLi);
            _changeID(_newx, _newy);
        }
    }

    protected void _shiftRoot(int _deltax, int _deltay) {
        Vector3 currentPos = m_screenRootTR.position;
        currentPos.x += _deltax * Level.FullScreenW * BtmGridUtil.CellUnitarySize;
        currentPos.y += _deltay * Level.FullScreenH * BtmGridUtil.CellUnitarySize;
        m_screenRootTR.position = currentPos;
    }

    /// <summary>
    /// The offset is negated because delta is old minus new. Moving from x 1 to x 3 gives delta -2
    /// and shifts elements by +2 full screen widths in world units.
    /// </summary>
    protected void _shitElem(int _deltax, int _deltay) {
        float offsetX = -1f * _deltax * Level.FullScreenW * BtmGridUtil.CellUnitarySize;
        float offsetY = -1f * _deltay * Level.FullScreenH * BtmGridUtil.CellUnitarySize;
        foreach ( var keyVal in m_layers ) {
            var currentLayer = keyVal.Value;
            currentLayer.ShiftElement( offsetX, offsetY );
        }
    }

    /// <summary>
    /// Marks the bounds dirty so the next bound query rebuilds them from the new ID.
    /// </summary>
    protected void _changeID(int _x, int _y) {
        m_id.x = _x;
        m_id.y = _y;
        m_bBoundsDirty = true;
    }

    /// <summary>
    /// Only the first spawner is kept; later calls are ignored while one is attached.
    /// </summary>
    public void AttachBackgroundSpawner(ScreenBackgroundSpawner _backgroundSpawner) {
        if (this.m_backgroundSpawner == null) {
            this.m_backgroundSpawner = _backgroundSpawner;
        }
    }

    /// <summary>
    /// Sets the block's position first, then registers it on the layer matching its LayerID.
    /// </summary>
    public void RegisterBlockAtAA(BtmBlockBase _block, float _x, float _y) {
        _block.x = _x;
        _block.y = _y;
        RegisterActorAA(_block);
    }
    public bool DeleteBlockAt(BtmLayer.eBtmLayerType _layedID, float _x, float _y, bool _bEditorCallback) {
        var layer = m_layers[_layedID];
        return layer.DeleteActorAt(_x, _y, _bEditorCallback);
    }

    /// <summary>
    /// Every layer type from 0 to NumLayer-1 is created in the constructor, so any such LayerID
    /// finds its layer.
    /// </summary>
    public void RegisterActorAA(ActorBase _actor) {
        var layer = m_layers[_actor.LayerID];
        layer.RegisterActor(_actor);
    }

    public void AttachActorToRoot(ActorBase _actor) {
        var layer = m_layers[_actor.LayerID];
        layer.AttachActorToRoot(_actor);
    }

    public void UnregisterActorAA(ActorBase _actor) {
        var layer = m_layers[_actor.LayerID];
        layer.UnregisterActor(_actor);
    }

    public BtmLayer GetLayer(BtmLayer.eBtmLayerType _layerID) {
        var layer = m_layers[_layerID];
        return layer;
    }

    public ScreenBackgroundSpawner GetBackgroundSpawner() {
        // The spawner is taken to be the first actor in the Background1 grid list. The result is
        // null when that layer is empty or its first actor is another type.
        var backgroundLayer = m_layers[BtmLayer.eBtmLayerType.BLT_Background1];
        return backgroundLayer.actorGridList.Count > 0 ? backgroundLayer.actorGridList[0] as ScreenBackgroundSpawner : null;
    }

    public ActorBase GetActorAt(BtmLayer.eBtmLayerType _layerID, int _localLi, int _localCo, FilterActorSearch _filterActorSearch = null ) {
        var layer = m_layers[_layerID];
        var actor = layer.GetActorAtSafe(_localLi, _localCo, _filterActorSearch);
        return actor;
    }

    public void GetCenterPos(out float _x, out float _y) {
        _recomputeBounds();
        _x = m_center.x;
        _y = m_center.y;
    }

    public Vector2 GetMinBounds() {
        _recomputeBounds();
        return m_boundMin;
    }

    public Vector2 GetMaxBounds() {
        _recomputeBounds();
        return m_boundMax;
    }

    /// <summary>
    /// Direction IDs: 0 top (max y), 1 bottom (min y), 2 left (min x), 3 right (max x). Any other
    /// ID gives 0.
    /// </summary>
    public float GetBoundInDirID(int _dirID) {
        _recomputeBounds();
        switch (_dirID) {
            case 0: return m_boundMax.y;
            case 1: return m_boundMin.y;
            case 2: return m_boundMin.x;
            case 3: return m_boundMax.x;
            default : return 0f;
        }
    }

    /// <summary>
    /// Tests two corners of the collider's local box, scaled to world units and shrunk by 1%. This
    /// lets a box that exactly fills the screen still pass the strict check below.
    /// </summary>
    public bool Contains(float _x, float _y, BtmBoxCollider _collider) {
        var boundsMin = _collider.minBoundsLocal;
        var boundsMax = _collider.maxBoundsLocal;
        return (Contains(_x + boundsMin.x * BtmGridUtil.CellUnitarySize * 0.99f, _y + boundsMin.y * BtmGridUtil.CellUnitarySize * 0.99f) && Contains(_x + boundsMax.x * BtmGridUtil.CellUnitarySize * 0.99f, _y + boundsMax.y * BtmGridUtil.CellUnitarySize * 0.99f));
    }

    public bool Contains(float _x, float _y) {
        _recomputeBounds();
        // The comparison is strict, so a point exactly on an edge counts as outside.
        if( _x > m_boundMin.x && _x < m_boundMax.x && _y > m_boundMin.y && _y < m_boundMax.y ) {
            return true;
        }
        return false;
    }

    protected void _createLayers() {
        var numLayer = BtmLayer.NumLayer;
        m_layers = new Dictionary<BtmLayer.eBtmLayerType, BtmLayer>( numLayer );
        for ( int i = 0; i < numLayer; ++i ) {
            var layerID = (BtmLayer.eBtmLayerType)i;
            m_layers.Add( layerID, new BtmLayer( layerID, this ) );
        }
    }

    protected bool m_bBoundsDirty = true;
    /// <summary>
    /// Bounds are centered on the point from GetSCreenCenter. Example: 20 cells of size 1 give min
    /// x at center-10 and max x at center+10.
    /// </summary>
    protected void _recomputeBounds() {
        if( m_bBoundsDirty ) {
            float fullWidth = Level.FullScreenW * BtmGridUtil.CellUnitarySize;
            float boxSizeTotalHeight = Level.FullScreenH * BtmGridUtil.CellUnitarySize;

            float halfWidth = fullWidth * 0.5f; // in case unity difine thoe sizes by their half
            float halfHeight = boxSizeTotalHeight * 0.5f;

            BtmGridUtil.GetSCreenCenter(ref m_id, fullWidth, boxSizeTotalHeight, out m_center.x, out m_center.y);
            m_boundMin.x = m_center.x - halfWidth;
            m_boundMin.y = m_center.y - halfHeight;
            m_boundMax.x = m_center.x + halfWidth;
            m_boundMax.y = m_center.y +halfHeight;
            m_bBoundsDirty = false;
        }
    }


    /// <summary>
    /// Uses the same center as the full bounds, but sized by the playable width and height instead
    /// of the full screen size.
    /// </summary>
    public void getPlayableBounds(out Vector2 _min, out Vector2 _max) {
        _recomputeBounds();

        float boxSizeTotalWidth = Level.PlayableScreenW * BtmGridUtil.CellUnitarySize;
        float boxSizeTotalHeight = Level.PlayableScreenH * BtmGridUtil.CellUnitarySize;
        float halfWidth = boxSizeTotalWidth * 0.5f;
        float halfHeight = boxSizeTotalHeight * 0.5f;
        _min.x = m_center.x - halfWidth;
        _min.y = m_center.y - halfHeight;
        _max.x = m_center.x + halfWidth;
        _max.y = m_center.y +halfHeight;
    }

    protected UnityEngine.Vector2 m_center = Vector2.zero;
    protected Vector2 m_boundMin;
    protected Vector2 m_boundMax;
    protected BtmCellID m_helperID;
    protected BtmCellID m_id;
    protected BtmLevel m_level;
    protected GameObject m_screenRoot;
    protected Transform m_screenRootTR;
    private Dictionary<BtmLayer.eBtmLayerType, BtmLayer> m_layers;
    protected ScreenBackgroundSpawner m_backgroundSpawner;
    private bool m_editorEmpty = false;

    /// <summary>
    /// Editor-emptied screens are never saved. With IgnoreEmptyScreens set, a screen whose physics
    /// layer has nothing to save is skipped too.
    /// </summary>
    public bool RequireSave {
        get {
            if (EditorEmpty) {
                return false;
            }
            BtmLayer physicsLayer;
            if (m_level.IgnoreEmptyScreens && m_layers.TryGetValue(BtmLayer.eBtmLayerType.BLT_Physics, out physicsLayer) && !physicsLayer.ContainsActorToSave()) {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// A screen qualifies only when its player layer needs no saving and its physics layer holds
    /// nothing to save.
    /// </summary>
    public bool RequireAutoDestroy {
        get {
            BtmLayer playerLayer = GetLayer(BtmLayer.eBtmLayerType.BLT_Player);
            if (playerLayer.RequireSave) {
                return false;
            }
            BtmLayer physicsLayer;
            if (m_layers.TryGetValue(BtmLayer.eBtmLayerType.BLT_Physics, out physicsLayer) && physicsLayer.ContainsActorToSave()) {
                return false;
            }
            return true;
        }
    }
#region SERIALIZATION_LOAD
  /// <summary>
  /// The ID takes co as x and li as y. Layers load with the screen's minimum bound as origin. A
  /// background spawner is then created, without spawning, if none was loaded.
  /// </summary>
  public void Load(Factory.Data.Screen _data) {
      _changeID(_data.co, _data.li);
      _recomputeBounds();
      var firstX = m_boundMin.x;
      var firstY = m_boundMin.y;
      foreach ( var jsonlayer in _data.layers ) {
         BtmLayer layer = m_layers[jsonlayer.id];
         layer.Load(jsonlayer, firstX, firstY);
      }
      CreateBackgroundIfUnexisting(false);
    }
#endregion
#region SERIALIZATION_SAVE
    public void Save(Factory.Data.Screen _data) {
        _data.co = m_id.x;
        _data.li = m_id.y;
        // Replaces the layer list; each layer that requires saving then adds its own data to the
        // screen.
        _data.layers = new List<Factory.Data.Layer>();
        foreach ( var keyVal in m_layers) {
            var currentLayer = keyVal.Value;
            if (currentLayer.RequireSave) {
                currentLayer.Save(_data);
            }
        }
    }
#endregion
    public void Resize(int _oldW, int _oldH, int _newW, int _newH){
        foreach ( var keyVal in m_layers) {
            var currentLayer = keyVal.Value;
            currentLayer.Resize(_oldW, _oldH, _newW, _newH);
        }
    }

    public void CreateVoid() {
        m_layers[BtmLayer.eBtmLayerType.BLT_Physics].CreateVoid();
    }

    /// <summary>
    /// Creates a ScreenBackgroundSpawner at the screen center on the Background1 layer when none is
    /// attached. When bSpawn is true, it also makes the spawner spawn its background if not yet
    /// created.
    /// </summary>
    public void CreateBackgroundIfUnexisting(bool bSpawn) {
        if (this.m_backgroundSpawner == null) {
            float _cenetrX, _centerY;
            GetCenterPos(out _cenetrX, out _centerY);
            this.m_backgroundSpawner = BtmFactory.CreateActor(BtmFactory.EType.ScreenBackgroundSpawner , _cenetrX, _centerY, m_level, BtmLayer.eBtmLayerType.BLT_Background1) as ScreenBackgroundSpawner;
        }
        if (this.m_backgroundSpawner != null) {
            if (bSpawn) {
                m_backgroundSpawner.SpawnBackgroundIfNotCreated();
            }
        }
    }

    public void ClearContent() {
        EditorEmpty = true;
        foreach ( var keyVal in m_layers) {
            var currentLayer = keyVal.Value;
            currentLayer.ClearContent();
        }
    }
    /// <summary>
    /// Clears this screen, which also marks it editor-empty, and copies each layer from the
    /// matching layer of the source. It then ensures a spawned background.
    /// </summary>
    public void CopyContentEditor(BtmLevelScreen _copyScreen) {
        ClearContent();
        _recomputeBounds();
        foreach (var keyVal in m_layers ) {
            keyVal.Value.CopyContentEditor(_copyScreen.m_layers[keyVal.Key]);
        }
        CreateBackgroundIfUnexisting(true);
    }


    public bool GetFirstEmptyBlockID(BtmLayer.eBtmLayerType _layerType, ref BtmCellID _localCellID, bool _bIncludeVoid) {
        return m_layers[_layerType].GetFirstEmptyBlockID(ref _localCellID, _bIncludeVoid);
    }

    /// <summary>
    /// Clears every layer's content and marks the screen editor-empty.
    /// </summary>
    public void Destroy() {
        ClearContent();
    }
}
