/*
 * Drives a pulsing grab hint built from sprites: a filled circle, a fixed inner ring, an expanding
 * outer ring, a dash cube and a forbidden sprite that replaces the circles. Show and Hide switch
 * the GameObject on and off and restart a fade-in timer. Update runs only while the hint is
 * visible and derives every alpha and size from the time since Show. A one-shot feedback can fire
 * each time the outer ring restarts, optionally only once per showing.
 */
using UnityEngine;

public class GrabHint : MonoBehaviour
{
	public tk2dSprite CircleFill;
	public tk2dSprite Ring;
	public tk2dSprite RingScale;
	public tk2dSprite DashCube;
	public tk2dSprite ForbiddenSprite;
	
	public float CenterTimeBlink = 10.0f;
	public float MinScale = 1.0f;
	public float MaxScale = 2.0f;
	public float ScaleSpeed = 3.0f;
	
	[SerializeField]
	[HideInInspector]
	public float m_maxAlphaCircleFill = 0.8f;
	
	[SerializeField]
	[HideInInspector]
	public float m_maxAlphaCircleRing = 0.8f;
	
	[HideInInspector]
	[SerializeField]
	public float m_maxAlphaInnerCircleRing = 0.8f;

	[SerializeField]
	[HideInInspector]
	public float m_dashCubeAlpha = 0.5f;

	[SerializeField]
	[HideInInspector]
	public float m_apparitionTime = 0.1f;
	
	[BtmEditorLiveTweakData("MaxAlphaCircleFill")]
	public float MaxAlphaCircleFill
	{
		get { return m_maxAlphaCircleFill; }
		set { m_maxAlphaCircleFill = value; }
	}
	
	[BtmEditorLiveTweakData("MaxAlphaCircleRing")]
	public float MaxAlphaCircleRing
	{
		get { return m_maxAlphaCircleRing; }
		set { m_maxAlphaCircleRing = value; }
	}
	
	[BtmEditorLiveTweakData("MaxAlphaInnerCircleRing")]
	public float MaxAlphaInnerCircleRing
	{
		get { return m_maxAlphaInnerCircleRing; }
		set 
		{ 
			m_maxAlphaInnerCircleRing = value;
			if(Ring.HasMesh)
                Ring.color = Ring.color.a(MaxAlphaInnerCircleRing);
		}
	}

	[BtmEditorLiveTweakData("DashCubeAlpha")]
	public float DashCubeAlpha
	{
		get { return m_dashCubeAlpha; }
		set
		{
			m_dashCubeAlpha = value;
			if(DashCube != null && DashCube.HasMesh)
			{
				// An alpha of zero or below hides the dash cube instead of drawing it fully
				// transparent.
				DashCube.Visible = DashCubeAlpha > 0.0f;
				DashCube.color = DashCube.color.a(DashCubeAlpha);
			}
		}
	}
	
	[BtmEditorLiveTweakData("ApparitionTime")]
	public float ApparitionTime
	{
		get { return m_apparitionTime; }
		set { m_apparitionTime = value; }
	}
	
	public float ApparitionFactor 
	{ 
		get { return apparitionTimeAlphaFactor; } 
	}
	
	
	public bool Visible
	{
		get { return m_bvisible; }
		set { m_bvisible = value; }
	}
	
	protected Transform m_transform;
	protected iTween m_tween;
	
	static private Vector3 ScaleFrom = new Vector3(1.0f, 1.0f, 1.0f);
	static private Vector3 ScaleTo = new Vector3(1.1f, 1.1f, 1.0f);

	private void Awake()
	{
		m_transform = transform;
	}

	private void Start()
	{
		// The force flag is needed because Visible already starts false, and Hide would otherwise
		// ignore the call.
		if (!Visible)
			Hide(true);

		// Assigning the property to itself reruns its setter, so the serialized alpha and
		// visibility reach the sprite.
		DashCubeAlpha = DashCubeAlpha;
		Ring.color = Ring.color.a(MaxAlphaInnerCircleRing);
	}

	public void ShowHide(bool _bShow)
	{
		if(Visible != _bShow)
		{
			if(_bShow)
				Show();
			else
				Hide();
		}
	}
	
	public void Show(bool _bWithForbiddenFeedback = false)
	{
		if (!Visible)
		{
			Visible = true;
			gameObject.SetActive(true);
			if(_bWithForbiddenFeedback) 
			{
				ShowForbidden();
			}
			
			if(CircleFill != null)
			{
				c = CircleFill.color;
				c.a = 0.0f;
				CircleFill.color = c;
			}
		}
		
		// The fade-in restarts on every call, even when the hint is already visible, so each call
		// replays the appearance.
		apparitionTimeAlphaFactor = 0.0f;
		timeElapsedSinceShow = 0.0f;
		
		// avoid and exeption
		if(gameObject.activeInHierarchy)
			_updateAlphas(false);
	}
	
	
	public bool ForbiddenVisible
	{
		get { return bForbiddenVisible; } 
	}

	public void ShowForbidden()
	{
		// Has no effect on a hidden hint. When the sprite exists, the three circle sprites are
		// deactivated in its place.
		if(!Visible)
			return;
		
		if(ForbiddenSprite != null)
		{
			bForbiddenVisible = true;
			ForbiddenSprite.gameObject.SetActive(true);
			
			_setCirclesActive(false);
		}
	}
	
	public void HideForbidden()
	{
		if(ForbiddenSprite != null)
		{
			bForbiddenVisible = false;
			ForbiddenSprite.gameObject.SetActive(false);
		}
		
		// Hiding and then showing restarts the fade-in with the circles reactivated, so the hint
		// ends up shown even if it was hidden before.
		ShowHide(false);
		_setCirclesActive(true);
		ShowHide(true);
	}
	
	private void _setCirclesActive(bool _bActivated)
	{
		if(CircleFill != null)
			CircleFill.gameObject.SetActive(_bActivated);
		if(Ring != null)
			Ring.gameObject.SetActive(_bActivated);
		if(RingScale != null)
			RingScale.gameObject.SetActive(_bActivated);
	}
	
	public void Hide(bool _bForce = false)
	{
		// Clears the forbidden state, reactivates the circles for the next Show and lets the
		// once-only feedback play again.
		if (_bForce || Visible)
		{
			Visible = false;
			bForbiddenVisible = false;
			if(ForbiddenSprite != null) ForbiddenSprite.gameObject.SetActive(false);
			_setCirclesActive(true);
			gameObject.SetActive(false);
			
			m_bFeedbackPlayedOnce = false;
		}
	}
	
	public FeedbackOneshot FeedbackHint
	{
		get;
		set;
	}
	
	public ActorBase FeedbackSource
	{
		get; set;
	}
	
	public bool FeedbackHintPlayOnce
	{
		get; set;
	}
	
	protected bool m_bFeedbackPlayedOnce;
	
	private void Update()
	{
		if(!Visible)
			return;
		
		timeElapsedSinceShow += Time.deltaTime;
	    
        if (apparitionTimeAlphaFactor < 1.0f)
		{
		    // The fade-in factor rises linearly to 1 over ApparitionTime. With 0.1 s, 0.05 s after
		    // Show gives 0.5.
		    apparitionTimeAlphaFactor = Mathf.Clamp(timeElapsedSinceShow / ApparitionTime, 0.0f, 1.0f);
		    
		    _updateAlphas();
		}

        // A sine pulse mapped to 0..1 scales x and y between 1 and 1.1.
        float centerEvolutionFactor = Mathf.Sin(timeElapsedSinceShow * ScaleSpeed) * 0.5f + 0.5f;
				
		m_transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, centerEvolutionFactor);
		
		// A sawtooth from 0 to 1 that repeats every CenterTimeBlink seconds. With 10, t = 12.5
		// gives 0.25.
		float ringEvolutionFactor = ( timeElapsedSinceShow % CenterTimeBlink) / CenterTimeBlink;
		
		// center circle
		if(CircleFill != null)
		{	
			c = CircleFill.color;
			c.a = ringEvolutionFactor * MaxAlphaCircleFill * apparitionTimeAlphaFactor;
			CircleFill.color = c;
		}
		
		// inner circle
		if(Ring != null && Ring.sizew != MinScale)
			Ring.sizew = MinScale;
		
		//  forbidden
		if(ForbiddenVisible)
		{
			float colorA = ForbiddenSprite.color.a;
			// The forbidden sprite's alpha pulses between 0.3 and 0.7, scaled by the fade-in.
			float newColorA = apparitionTimeAlphaFactor * Mathf.Lerp(0.3f, 0.7f, centerEvolutionFactor);
			
			if(colorA != newColorA)
				ForbiddenSprite.color = ForbiddenSprite.color.a(newColorA);
		}
		
		// outer circle
		float previousRingScale = RingScale.sizew;
		// The outer ring grows from MinScale to MaxScale over each period and snaps back when the
		// sawtooth wraps.
		RingScale.sizew = Mathf.Lerp(MinScale, MaxScale, ringEvolutionFactor);
		
		// FEEDBACK
		if(!ForbiddenVisible && FeedbackHint != null)
		{
			// Fires when the ring crosses MinScale going up, or when its size drops because the
			// sawtooth wrapped. With FeedbackHintPlayOnce set, it fires only until the next Hide.
			if((previousRingScale <= MinScale && RingScale.sizew >= MinScale) // ring is going larger than is inner circle
			  || previousRingScale > RingScale.sizew) // ring is jumping from max to min
			{
				if(!FeedbackHintPlayOnce || !m_bFeedbackPlayedOnce)
				{
					if(FeedbackSource != null)
						Manager.feedback.play(FeedbackHint, FeedbackSource.getScreen(), FeedbackSource.position, FeedbackSource);
					else
						Manager.feedback.play(FeedbackHint, null, Vector3.zero, null);
					m_bFeedbackPlayedOnce = true;
				}
			}
		}
		
		// Change color
		c = RingScale.color;
		// The outer ring fades out as it grows and reaches zero alpha at full size.
		c.a = (1.0f - ringEvolutionFactor) * MaxAlphaCircleRing * apparitionTimeAlphaFactor;
		RingScale.color = c;
	}
	
	/// <summary>
	/// The default true fades only the dash cube and inner ring, whose alphas Update never sets.
	/// False also sets the fill, the outer ring and the forbidden sprite to the raw fade factor.
	/// </summary>
	protected void _updateAlphas(bool _bOnlyFixed = true)
	{		
		if(!_bOnlyFixed)
		{
			// dynamic circle
			if(CircleFill != null)
				CircleFill.color = CircleFill.color.a(apparitionTimeAlphaFactor);
			if(RingScale != null)
				RingScale.color = RingScale.color.a(apparitionTimeAlphaFactor);

			// Froebidden colors
			if(ForbiddenSprite != null)
				ForbiddenSprite.color = ForbiddenSprite.color.a(apparitionTimeAlphaFactor);
		}
		
		// Dash cube
		if(DashCube != null)
			DashCube.color = DashCube.color.a(apparitionTimeAlphaFactor * DashCubeAlpha);
		
		Ring.color = Ring.color.a(apparitionTimeAlphaFactor * MaxAlphaInnerCircleRing);
	}
	
	
	private float timeElapsedSinceShow;
	
	private float apparitionTimeAlphaFactor;
	
	// Visibility
	private bool m_bvisible;
	
	private bool bForbiddenVisible;

	/// <summary>
	/// Scratch colour reused when reading and rewriting sprite alphas.
	/// </summary>
	private Color c;
}
