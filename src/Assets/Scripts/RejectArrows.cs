/*
 * Drives four directional arrows around an actor, each with a base part and a trail part. Awake
 * gathers the four serialized arrows into m_arrows. Slot i is tied to row i of ActorBase.Neighbour
 * and to bit i of every direction mask. Start then pushes the tweakable colours and UV scale to
 * all four arrows. Callers show or activate bases and trails by mask or by index, and optional
 * coroutines ramp alpha along fadeInCurve. Hide clears either layer and stops any running fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RejectArrows : MonoBehaviour{

	public RejectArrow RejectN;
	public RejectArrow RejectS;
	public RejectArrow RejectE;
	public RejectArrow RejectW;
	
	/// <summary>
	/// Last actor passed to ShowBaseArrows; Hide resets it to null.
	/// </summary>
	protected ActorBase m_actorSurrounded = null;
	/// <summary>
	/// Indexed by direction id; the same index selects the Neighbour offset and the mask bit.
	/// </summary>
	protected RejectArrow[] m_arrows = new RejectArrow[4];

	[BtmEditorLiveTweakDataAttribute("BaseArrowColor")]
	[SerializeField][HideInInspector] Color baseArrowColor = Color.white;
	/// <summary>
	/// The setter recolours all four arrows at once, so it relies on Awake having filled m_arrows.
	/// </summary>
	public Color BaseArrowColor {
		get { return baseArrowColor; }
		set {
			baseArrowColor = value;
			applyBaseArrowColor();
		}
	}
	[BtmEditorLiveTweakDataAttribute("TrailArrowColor")]
	[SerializeField][HideInInspector] Color trailArrowColor = Color.white;
	public Color TrailArrowColor {
		get { return trailArrowColor; }
		set {
			trailArrowColor = value;
			applyTrailArrowColor();
		}
	}
	[BtmEditorLiveTweakDataAttribute("TrailArrowUvScale")]
	[HideInInspector][SerializeField] float trailArrowUvScale = 1;
	/// <summary>
	/// Same pattern as the colour properties: store the value, then push it to each arrow.
	/// </summary>
	public float TrailArrowUvScale {
		get { return trailArrowUvScale; }
		set {
			trailArrowUvScale = value;
			applyTrailUvScale();
		}
	}
	
	/// <summary>
	/// The time of its last key sets the length of both fades, and its values are used directly as
	/// alpha.
	/// </summary>
	public AnimationCurve fadeInCurve = AnimationCurve.Linear(0, 0, 1, 1);

   //========================================================================================
   // MonoBehaviour
   //----------------------------------------------------------------------------------------
   void Awake ()
   {
      // E and W are stored in the reverse of declaration order, so slot 2 is W and slot 3 is E;
      // the slot number is what Dir receives and what masks test.
      m_arrows[0] = RejectN;
      m_arrows[1] = RejectS;
      m_arrows[3] = RejectE;
      m_arrows[2] = RejectW;

      for(int i = 0; i < 4; i++)
      {
         m_arrows[i].Init();
         m_arrows[i].Dir(i);
         // Every trail starts hidden.
         m_arrows[i].ShowTrail(false, false);
      }
   }

	/// <summary>
	/// Re-applies the serialized tweak values once all arrows exist.
	/// </summary>
	void Start() {
		applyBaseArrowColor();
		applyTrailArrowColor();
		applyTrailUvScale();
	}
	
	void applyBaseArrowColor() {
		for(int i = 0; i < 4; i++) {
			m_arrows[i].SetBaseColor(BaseArrowColor);
		}
	}
	void applyTrailArrowColor() {
		for(int i = 0; i < 4; i++) {
			m_arrows[i].SetTrailColor(TrailArrowColor);
		}
	}
	void applyTrailUvScale() {
		for(int i = 0; i < 4; i++) {
			m_arrows[i].TrailUvScale = TrailArrowUvScale;
		}
	}

	/// <summary>
	/// Places each arrow at the actor plus _scale times its Neighbour offset and shows or hides its
	/// base by mask; the default mask 0xF shows all four. With a null actor the arrows keep their
	/// old positions, which is how Hide uses it.
	/// </summary>
	public void ShowBaseArrows(ActorBase _around, int _dirMask=0xF, float _scale=1f, bool _fadeIn=false, bool _flip=false)
	{
		m_actorSurrounded = _around;

		for(int i = 0; i < 4; ++i)
		{
			RejectArrow arrow = m_arrows[i];

			int x = ActorBase.Neighbour[i,0];
			int y = ActorBase.Neighbour[i,1];
			if (_around != null)
				arrow.InitPosition(_around.x + _scale*x, _around.y + _scale*y);

			// Example: mask 0x5 sets bits 0 and 2, so slots 0 and 2 (N and W) are shown.
			bool activated = ((_dirMask & (1 << i)) > 0);
			arrow.ShowBasis(activated, _flip);
		}

		// Without a fade, alpha goes to full immediately.
		if ( ! _fadeIn) {
			setAlpha(1.0f);
			return;
		}

		StartCoroutine( fadeIn() );
	}
	
	IEnumerator fadeIn()
	{
		float timer = 0;
		float time = fadeInCurve.keys[fadeInCurve.length-1].time;
		while(timer<time)
		{
			setAlpha(fadeInCurve.Evaluate(timer));
			timer += Time.deltaTime;
			yield return null;
		}
		// Forces full alpha at the end, because the loop exits before evaluating the curve at its
		// final time.
		setAlpha(1);
	}
	
	void setAlpha(float _alpha)
	{
		for(int i = 0; i < 4; i++)
			m_arrows[i].alpha = _alpha;
	}

	public void ShowBaseArrow(int _dirId, bool _bShow, bool _flip=false)
	{
		m_arrows[_dirId].ShowBasis(_bShow, _flip);
	}

	public void ActivateBaseArrow(int _dirId, bool _bValue)
	{
		m_arrows[_dirId].SetBasisActive(_bValue);
	}
	
	public void ActivateBaseArrows(int _dirMask)
	{
		for(int i = 0; i < 4; i++)
		{
			if ((_dirMask & (1<<i)) > 0)
				m_arrows[i].SetBasisActive(true);
			else
				m_arrows[i].SetBasisActive(false);
		}
	}
	
	public bool IsBaseArrowVisible(int _dirId)
	{
		return m_arrows[_dirId].IsBasisVisible();
	}
	
	public bool IsTrailVisible(int _dirId)
	{
		return m_arrows[_dirId].IsTrailVisible();
	}
	
	public bool IsAnyTrailVisible()
	{
		for(int i = 0; i < 4; i++)
		{
			if (IsTrailVisible(i))
				return true;
		}
		return false;
	}

	public bool IsBaseArrowActivated(int _dirId)
	{
		// An arrow counts as activated only when its base is visible as well as active.
		return IsBaseArrowVisible(_dirId) && m_arrows[_dirId].IsBasisActive();
	}

	public void Hide(bool _baseArrow, bool _trails)
	{
		if (_baseArrow)
			ShowBaseArrows(null, 0, 0);

		if (_trails)
			ShowTrails(0);

		// Also stops every running fade, which leaves alpha wherever it was interrupted.
		StopAllCoroutines();
	}

	public void ShowTrail(int _dirId, bool _bValue, bool _bFadeInOut, bool _flip=false)
	{
		// Returns early when the state would not change, so repeated calls don't restart a fade.
		if (m_arrows[_dirId].IsTrailVisible()==_bValue)
			return;
		m_arrows[_dirId].ShowTrail(_bValue, _flip);

		// Fades run only when showing; hiding is immediate.
		if (_bFadeInOut && _bValue)
			StartCoroutine(fadeInOutTrail(_dirId, _bValue, 2));
	}

	IEnumerator fadeInOutTrail(int _dirId, bool _bFadeIn, float _speed)
	{
		float timer = 0;
		float time = fadeInCurve.keys[fadeInCurve.length-1].time;
		while(timer<time)
		{
			m_arrows[_dirId].alphaTrail = fadeInCurve.Evaluate(timer);
			// Time advances at _speed times real time; ShowTrail passes 2, so the trail fade takes
			// half the curve length.
			timer += Time.deltaTime*_speed;
			yield return null;
		}
		m_arrows[_dirId].alphaTrail = 1;
	}

	/// <summary>
	/// Unlike ShowTrail, this sets every trail regardless of its current state and never fades.
	/// </summary>
	public void ShowTrails(int _dirMask, bool _flip=false)
	{
		for(int i = 0; i < 4; i++)
		{
			if ((_dirMask & (1<<i)) > 0)
				m_arrows[i].ShowTrail(true, _flip);
			else
				m_arrows[i].ShowTrail(false, _flip);
		}
	}
}
