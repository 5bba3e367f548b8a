/*
 * Base for timed notification popups: showPopup makes the popup visible for popupDuration seconds,
 * and Update then counts down and polls the two popup buttons each frame while visible. Subclasses
 * supply onClicked, which runs after the popup hides when the full-page button is clicked.
 */
using UnityEngine;

public abstract class NotificationPopup : BaseMonoBehaviour
{
	public AnimationGroup		popupAnim;
	public FaceblockPopupButtons popupButtons;
	public FeedbackOneshot		FeedbackShow;
	public FeedbackOneshot		FeedbackClick;
	public float popupDuration = 10f;
		
	bool _visible;
	float timer;

	protected abstract void onClicked ();

	protected virtual void Awake ()
	{
		popupAnim.play(true, true);
	}
	
	protected virtual void OnDestroy ()
	{
		// Going through the setter releases this popup's share of MenuManager.popupCount if it is
		// destroyed while visible.
		visible = false;
	}
	
	public bool visible
	{
		get { return _visible; }
		private set {
			// Only real transitions change popupCount, which keeps the increments and decrements
			// balanced.
			if (_visible == value)
				return;

			_visible = value;
			popupButtons.enabled = value;
			
			if (value)
				MenuManager.popupCount++;
			else
				MenuManager.popupCount--;
		}
	}

	protected void Update ()
	{
		if (visible)
			updatePopup();
	}

	protected void showPopup ()
	{
		visible = true;
		timer = popupDuration;

		popupAnim.play( false, false );
		Manager.feedback.play( FeedbackShow);
	}

	protected void hidePopup ()
	{
		visible = false;
		popupAnim.play( true, false );
	}

	void updatePopup ()
	{
		timer -= Time.deltaTime;
		if (timer < 0)
			hidePopup();
		
		if (popupButtons.buttonShowFullPage.isMouseOver)
			Manager.input.pausedThisFrame = true;
		
		if (popupButtons.buttonClosePopup.isClicked)
		{
			Manager.feedback.play( FeedbackClick);
			hidePopup();
		}
		else if (popupButtons.buttonShowFullPage.isClicked)
		{
			Manager.feedback.play( FeedbackClick);
			hidePopup();
			onClicked();
		}
	}
}
