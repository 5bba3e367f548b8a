/*
 * Records the state of every archivable target on each unpaused frame and can restore either the
 * last keyframe or the state from the start of the level. When a level loads, it builds one
 * Archive per archivable actor found on the level screens, then adds the player, the inventory and
 * the camera. Update saves a pending frame on each archive, and MarkLastFrameAsKeyFrame sets a
 * flag that LateUpdate turns into a keyframe commit. An undo fades the camera in, then pauses,
 * loads the keyframe, unpauses and truncates. Every load runs between preload (begin event,
 * PreLoad) and postload (re-registration, end event).
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

using sizeof_type = System.Type;
using sizeof_int = System.Int32;	

public class BtmRewind: MonoBehaviour
{
	#region events
	public static System.Action onRewindLoadBegin;
	public static System.Action onRewindLoadEnd;
	#endregion // events

	#region member
	public int maxRecordDuration = 30; // seconds
	public int recordFrequency = 2; // number of time per second to record a frame
	public int gameFramerate = 60; // game refresh rate
	/// <summary>
	/// Index of the latest committed keyframe in every archive's list; -1 means none, which is what
	/// hasKeyframe and undoUntilLastKeyFrame test.
	/// </summary>
	int currentKeyFrame = -1; // currentKeyFrame debug

	List<Archive> archives;

	/// <summary>
	/// Filled through PinFrame and read through GetPinnedFrame; clearArchives replaces it on every
	/// level init and unload.
	/// </summary>
	Dictionary<ActorBase, object> pinnedFrames; // archives during level load
	
	int maxRecordFrameCount; // how many frame to store

	 int gameFrameCount;

	/// <summary>
	/// Grows by one per unpaused Update until it reaches maxRecordFrameCount, then stays there.
	/// </summary>
	int recordedFrameCount;

	/// <summary>
	/// False after clearArchives, so the first unpaused Update takes the retry snapshot; loadRetry
	/// leaves it true, so retries keep returning to that first snapshot.
	/// </summary>
	bool hasRetryFrame;

	int currentFrame;
	
	public static bool SaveOnlyKeyFrame = true;

	bool paused;
	public float maxRewindSpeed = 1f;
	public float rewindAcceleration = 1f;
	float rewindSpeed;

	#region bug clean sizeof
	int sizeOfFrame;
	public bool debugSizeof;
	#endregion

	public bool debugSwitches;

	public bool debugClearLog;

	public bool debugDisabled;

	public bool Paused { get { return paused; } }

	public int debugRecordedFrameCount { get { return recordedFrameCount; } }
	#endregion // member

	#region static
	public static BtmRewind instance;
	#endregion // static

	#region init archives
	/// <summary>
	/// Drops the old archive list and pinned frames entirely, so any previous Archive objects are
	/// no longer reached from here.
	/// </summary>
	void clearArchives()
	{
		gameFrameCount = 0;
		recordedFrameCount = 0;
		currentFrame = 0;
		currentKeyFrame = -1;
		hasRetryFrame = false;

		archives = new List<Archive>();
		pinnedFrames = new Dictionary<ActorBase, object>();
	}

	void initArchives()
	{
		// With the defaults, 60/2 gives 30 calls per second, so maxRecordFrameCount is 30*30 =
		// 900; this is both each archive's capacity and the keyframe wrap limit.
		int internalCallPerSec = Mathf.CeilToInt(gameFramerate / (float)recordFrequency); // how many internal call per second
		maxRecordFrameCount = maxRecordDuration * internalCallPerSec; // how many frame to store

		if(debugClearLog)
		{
			BtmUtil.ClearLog();
		}

		clearArchives();

		BtmLevel level = BtmMain.Instance.Level;

		// Probes a fixed 100x100 range of screen coordinates and skips any position where
		// GetScreenAt returns null.
		for (int j = 0; j < 100; ++j)
		{
			for (int i = 0; i < 100; ++i)
			{
				BtmLevelScreen screen = level.GetScreenAt(i, j);
				if (screen != null) 
					addArchive(level, screen);
			}
		}

		IArchivable player = BtmMain.Instance.MainPlayer;

		// The screen scan may already have archived the player through its player layer, so this
		// check avoids a second archive; the player added here bypasses the useArchive test.
		if(!archives.Exists(a => a.target == player)) 
		{	// register all actor on screen? prob not..
			Archive arch_player = new Archive(maxRecordFrameCount);
			arch_player.target = player;
			archives.Insert(0, arch_player);
		}

		Archive arch_inventory = new Archive(maxRecordFrameCount);
		arch_inventory.target = BtmAlimentaryStack.instance;
		// Inserted at index 0 after the player, so the inventory comes first, then a newly added
		// player, the screen actors, and the camera last; preload, load and postload all follow
		// this order.
		archives.Insert(0, arch_inventory);

		Archive arch_camera = new Archive(maxRecordFrameCount);
		arch_camera.target = BtmMain.Instance.MainCamera;
		archives.Add(arch_camera);

		sizeOfFrame = 0;
		int types = 0;

		Dictionary<sizeof_type, sizeof_int> sizes = new Dictionary<sizeof_type, sizeof_int>();
		foreach(Archive a in archives)
		{
			// sizeOfFrame sums every target's sizeOf; types counts archives with a non-zero size,
			// while sizes keeps one entry per archiveType and the last archive of a type wins.
			sizeOfFrame += a.target.sizeOf;
			if(a.target.sizeOf > 0) {
				types++;
			}
			sizes[a.target.archiveType] = a.target.sizeOf;
		}

		if(debugSizeof)
		{
			DebugExt.Log("sizeOfFrame : {0} ({1}/{2} archives)", sizeOfFrame, types, archives.Count);

			foreach(KeyValuePair<sizeof_type, sizeof_int> kvp in sizes) 
			{
				if(kvp.Value != 0) {
					DebugExt.Log("sizeof({0}) : {1}", kvp.Key, kvp.Value);
				}
			}
		}

		// Starts the level's rewind counter at zero; pause() increments it, and the achievement
		// checks read it.
		level.rewindUseCount = 0;
	}

	void addArchive(BtmLevel _level, BtmLevelScreen _screen)
	{
		// Covers only the playable cells, offset by the void margins; GetActorAt takes the row
		// (cy) before the column (cx).
		for (int cx = _level.ScreenVoidWidth; cx < _level.ScreenVoidWidth + _level.PlayableScreenW; ++cx)
		{
			for (int cy = _level.ScreenVoidHeight; cy < _level.ScreenVoidHeight + _level.PlayableScreenH; ++cy)
			{
				addArchive(_screen.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, cy, cx)); 
				addArchive(_screen.GetActorAt(BtmLayer.eBtmLayerType.BLT_Player, cy, cx)); 
			}
		}
	}

	public void PinFrame(ActorBase _actor, object _frame) {
		pinnedFrames[_actor] = _frame;
	}

	public object GetPinnedFrame(ActorBase _actor) {
		object f;
		pinnedFrames.TryGetValue(_actor, out f);
		return f;
	}
	#endregion // init archives


	public void ManuallyAddArchive(ActorBase _actor)
	{
		addArchive(_actor);
	}	

	/// <summary>
	/// Nothing checks for duplicates, so a second call for the same actor, for example through
	/// ManuallyAddArchive, adds a second archive.
	/// </summary>
	void addArchive(ActorBase _actor) {
		if (!_actor) {
			return;
		}

		IArchivable archivableActor = _actor as IArchivable;
		if (archivableActor == null) {
			return;
		}

		if (!archivableActor.useArchive) {
			return;
		}

		Archive archive = new Archive(maxRecordFrameCount);
		archive.target = archivableActor;

		archives.Add(archive);
	}

	#region save functions
	/// <summary>
	/// Commits each archive's pending frame from the last saveFrame; before any save() it commits
	/// null.
	/// </summary>
	void saveKeyFrame()
	{
		for(int i=0; i < archives.Count; i++)
		{
			Archive arch = archives[i];
			arch.saveKeyFrame();
		}
	}

	void loadKeyFrame(int _keyframe) {
		currentKeyFrame = _keyframe;

		preload();

		for(int i=0; i < archives.Count; i++)
		{
			Archive arch = archives[i];
			arch.loadKeyFrame(_keyframe);
		}

		postload();
	}

	void saveFrame()
	{
		for(int i=0; i < archives.Count; i++)
		{
			Archive arch = archives[i];
			arch.save();
		}
	}

	/// <summary>
	/// load(_frame) reads the same list that keyframes are pushed into, so _frame is a keyframe
	/// index.
	/// </summary>
	void loadFrame(int _frame) {
		currentFrame = _frame;

		preload();

		for(int i=0; i < archives.Count; i++)
		{
			Archive arch = archives[i];
			arch.load(_frame);
		}

		postload();
	}

	void saveRetry()
	{
		for(int i=0; i < archives.Count; i++)
		{
			Archive arch = archives[i];
			arch.saveRetry();
		}
	}

	/// <summary>
	/// Resets the counters but not currentKeyFrame, so retry() truncates at whatever keyframe was
	/// last reached.
	/// </summary>
	void loadRetry()
	{
		gameFrameCount = 0;
		recordedFrameCount = 0;
		currentFrame = 0;

		preload();

		for(int i=0; i < archives.Count; i++)
		{
			Archive arch = archives[i];
			arch.loadRetry();
		}

		postload();
	}

	void preload() {
		if(onRewindLoadBegin != null) {
			onRewindLoadBegin();
		}

		for(int i = 0; i < archives.Count; i++) {
			Archive arch = archives[i];
			arch.target.PreLoad();
		}
	}

	/// <summary>
	/// Targets that are not ActorBase, and actors in the inventory, are skipped; blocks register
	/// only when ShouldRegister is set, while other actors always re-register.
	/// </summary>
	void postload() {
		// Initialize actors AFTER loading the data
		foreach(Archive a in archives) {
			ActorBase ab = a.target as ActorBase;
			if(!ab) {
				continue;
			}

			if(ab.isInInventory) {
				continue;
			}

			BtmBlockBase block = ab as BtmBlockBase;
			if (block) {
				if (block.ShouldRegister) {
					block.Register();
				}
			} else {
				ab.Register();
			}
		}

		if(onRewindLoadEnd != null) {
			onRewindLoadEnd();
		}
	}
	#endregion // save functions

	/// <summary>
	/// Besides freezing time and targets, every pause counts as one rewind use for the level.
	/// </summary>
	void pause()
	{
		pauseTime();
		pauseArchives();

		BtmLevel level = BtmMain.Instance.Level;
		level.rewindUseCount++;
	}

	void pauseTime() {
		paused = true;
		Time.timeScale = 0f;
	}

	void pauseArchives() {
		foreach(Archive a in archives) {
			a.target.Pause();
		}
	}

	/// <summary>
	/// Truncating at currentKeyFrame cuts each archive's list back to the keyframe that was just
	/// loaded.
	/// </summary>
	void unpause()
	{
		unpauseTime();
		unpauseArchives();

		truncateArchives();
	}

	void unpauseTime() {
		paused = false;
		Time.timeScale = 1f;
	}

	void unpauseArchives() {
		foreach(Archive a in archives) {
			a.target.Unpause();
		}
	}

	void truncateArchives() {
		if(currentKeyFrame > -1) {
			for(int i=0; i < archives.Count; i++)
			{
				Archive arch = archives[i];
				arch.truncate(currentKeyFrame);
			}
		}
	}
		
	/// <summary>
	/// Restores the retry snapshot without calling pause(), so a retry does not add to
	/// rewindUseCount.
	/// </summary>
	public void retry()
	{		
		loadRetry();

		if (paused) {
			unpauseTime();
			unpauseArchives();
		}

		truncateArchives();
	}

	#region Unity functions
	void Awake() {
		
		instance = this;
		// Starts disabled, so Unity runs no Update or LateUpdate until onLevelLoaded enables the
		// component.
		enabled = false;

		BtmMain.onLevelLoaded += onLevelLoaded;
		BtmMain.onLevelUnloaded += onLevelUnloaded;
	}
	#endregion // Unity functions

	#region events
	void onLevelLoaded() {
		if(BtmMain.Instance.Level.IsInEditMode ()) {
			return;
		}
			
		// Restores timeScale to 1 in case the previous level ended while paused; edit-mode levels
		// get no archives.
		unpauseTime();
		initArchives();
		enabled = true;
	}

	void onLevelUnloaded() {
		clearArchives();
		enabled = false;
	}
	#endregion // events

	#region back forth undo frame
	bool canStepBack { 
		get {
			return currentFrame > 0;
		}
	}

	bool canStepForward {
		get {
			// For example, with recordedFrameCount 3 and currentFrame 2, forward stepping is
			// refused while back stepping is allowed.
			return currentFrame < recordedFrameCount - 1;
		}
	}
	#endregion // back forth undo frame

	#region update functions
	// Update is called once per frame
	void Update () {
		if (debugDisabled) {
			return;
		}

		if(paused) {
			return;
		}

		// save a state of everyone before any update
		if(!hasRetryFrame) {
			saveRetry();
			hasRetryFrame = true;
		}

		gameFrameCount++;
		saveFrame();

		// Once the cap is reached, currentFrame stays at max-1, for example 899 with the defaults,
		// while frames keep being saved.
		if(recordedFrameCount < maxRecordFrameCount) {
			currentFrame = recordedFrameCount;
			recordedFrameCount++;
		}
	}

	public bool hasKeyframe { get { return currentKeyFrame != -1; } }

	/// <summary>
	/// Only sets a request flag, which is refused during pipe moves or when a player is in a state
	/// that rewind does not support.
	/// </summary>
	public void MarkLastFrameAsKeyFrame()
	{
		if(BtmMain.Instance.Level.BlockManager.PipeMoveHandlingOccuring) {
			return;
		}

		if(BtmMain.Instance.PlayerManager.AnyPlayerInRewindIncompatibleState()) {
			return;
		}

		markThisFrameAsKeyFrame = true;
	}

	/**
	 * <summary>Set while an undo to the last keyframe waits for the fade-in to complete.</summary>
	 */
	public bool isUndoingUntilLastKeyframe { get; private set; }

	bool markThisFrameAsKeyFrame;

	/// <summary>
	/// LateUpdate runs after every Update in the frame, so the commit stores the pending frame that
	/// Update just saved. When currentKeyFrame reaches the cap, for example 900, it is reset to -1
	/// and the increment makes it 0.
	/// </summary>
	void LateUpdate() {
		if(markThisFrameAsKeyFrame) {
			if(currentKeyFrame >= maxRecordFrameCount) {
				Debug.Log("Cannot save anymore frame restarting!");
				currentKeyFrame = -1;
			}

			currentKeyFrame++;
			saveKeyFrame();

			markThisFrameAsKeyFrame = false;
		}
	}

	public void undoUntilLastKeyFrame() {
		// No keyframe means nothing to undo; otherwise the real load waits for the 0.05s fade-in
		// callback.
		if(currentKeyFrame < 0) {
			return;
		}

		isUndoingUntilLastKeyframe = true;

		BtmMain.Instance.MainCamera.FadeIn(0.05f,  _fadeInDone, BtmGameplayTable.Current.RewindFadeColor);
		Manager.feedback.play(FeedbackBank.gui.guiRewind, null, Vector3.zero);
	}

	void _fadeInDone() {
		realUndoUntilLastKeyFrame();
		BtmMain.Instance.MainCamera.FadeOut(0.35f, null,BtmGameplayTable.Current.RewindFadeColor);
	}

	/// <summary>
	/// For example, with currentKeyFrame 3 this loads keyframe 3, truncates at 3, and leaves 2, so
	/// the next undo goes one keyframe further back.
	/// </summary>
	void realUndoUntilLastKeyFrame() {
		if (!paused) {
			pause();
		}
		loadKeyFrame(currentKeyFrame);
		if (paused) {
			unpause();
		}

		currentKeyFrame--;
		isUndoingUntilLastKeyframe = false;
	}
		
	int accelerateAndGetFrameDelta()
	{
		// Adds acceleration for one 60 Hz frame, capped at maxRewindSpeed; the ceiling and Max(1)
		// mean at least one frame, so 0.0167 becomes 1.
		rewindSpeed += rewindAcceleration * 0.016666668f;
		rewindSpeed = Mathf.Min(rewindSpeed, maxRewindSpeed);

		int frameDelta;
		float fFrameDelta = rewindSpeed;
		frameDelta = Mathf.CeilToInt(fFrameDelta);
		frameDelta = Mathf.Max(1, frameDelta);

		return frameDelta;
	}
	#endregion // update functions
}
