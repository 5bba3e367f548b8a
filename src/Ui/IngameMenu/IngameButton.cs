/*
 * Base for the in-game HUD buttons: visibility drives both clickability and a per-frame alpha fade
 * toward the shared alpha in Manager.ingameButtons. Each time a button becomes visible, it stays
 * unclickable for the manager's cooldown. Subclasses implement onButtonClicked, which is hooked to
 * the click event on Awake.
 */
using UnityEngine;

public abstract class IngameButton : BaseMonoBehaviour
{
	public SimpleScreenButton	button;
	public MasterColor			alphaController;
	float cooldownTimer;

	bool _visible;
	public bool visible
	{
		get { return _visible; }
		set {
			if (_visible == value)
				return;
			_visible = value;
			if (_visible) cooldownTimer = Manager.ingameButtons.cooldown;
		}
	}

	public GrabHint HintPrefabOrNil = null;
	GrabHint hintPrefabInstance = null;

	public void hintVisible(bool _bVisible)
	{
		if( hintPrefabInstance != null){
			hintPrefabInstance.ShowHide(_bVisible);
			hintPrefabInstance.FeedbackHint	= FeedbackBank.gui.guiHilightButton;
		}
	}


	protected abstract void onButtonClicked ();
	
	protected void Awake ()
	{
		// Setting the field directly skips the setter, so the button starts visible with no
		// cooldown.
		_visible = true;
		button.button.onClick += onButtonClicked;

		if(HintPrefabOrNil != null)
		{
			hintPrefabInstance = Object.Instantiate(HintPrefabOrNil) as GrabHint;
			hintPrefabInstance.Hide(false );
			hintPrefabInstance.transform.parent = this.transform;
			hintPrefabInstance.transform.localPosition = Vector3.zero;
		}
	}

	protected void OnEnable ()
	{
		// Alpha restarts at zero on each enable, so the button fades in.
		alphaController.color.a = 0;
	}

	protected virtual void Update ()
	{
		if (cooldownTimer > 0) cooldownTimer -= Time.deltaTime;
		button.button.enabled = visible && cooldownTimer <= 0f;

		var speed  = visible ? 0.1f : 0.3f;
		var goalAlpha  = visible ? Manager.ingameButtons.buttonsAlpha : 0f;
		// Closes a fraction of the gap each frame, faster when hiding: fading from 0 toward 0.5
		// adds 0.05 on the first frame.
		alphaController.color.a += (goalAlpha - alphaController.color.a) * speed;
	}

	protected bool usable
	{
		get { return button.button.enabled; }
	}
}
