/*
 * Places a shadow sprite under its owner actor each frame, on top of the first actor found
 * straight below it in the level grid. The shadow's alpha and size come from animation curves
 * evaluated on the vertical distance to that actor. An optional idle transform corrects these
 * values. The alpha is then multiplied by an appear factor that ramps from 0 to 1 after each
 * visibility change. Only leftPart is driven, and when nothing is found below, LateUpdate leaves
 * the shadow as it was.
 */
using UnityEngine;
public class DecalShadow : BaseMonoBehaviour {

	public ActorBase owner;
	public Transform additionnalIdleTransform;
	public tk2dSubSpriteSimple leftPart;
	public tk2dSubSpriteSimple rightPart;

	[BtmEditorLiveTweakData("FadeOverDistance")]
	public AnimationCurve FadeOverDistance { get { return fadeOverDistance; } set { fadeOverDistance = value; } }
	
	[SerializeField] [HideInInspector] AnimationCurve fadeOverDistance;

	[BtmEditorLiveTweakData("ScaleOverDistance")]
	public AnimationCurve ScaleOverDistance { get { return scaleOverDistance; } set { scaleOverDistance = value; } }

	[SerializeField] [HideInInspector] AnimationCurve scaleOverDistance;
	[SerializeField] [HideInInspector] float additionnalCurveScale = 1;

	[BtmEditorLiveTweakData("AdditionnalIdleFade")]
	public AnimationCurve AdditionnalIdleFade { get { return additionnalIdleFade; } set { additionnalIdleFade = value; } }

	[SerializeField] [HideInInspector] AnimationCurve additionnalIdleFade;

	[BtmEditorLiveTweakData("AdditionnalIdleScale")]
	public AnimationCurve AdditionnalIdleScale { get { return additionnalIdleScale; } set { additionnalIdleScale = value; } }

	[SerializeField] [HideInInspector] AnimationCurve additionnalIdleScale;

	[BtmEditorLiveTweakData("AdditionnalCurveScale")]
	public float AdditionnalCurveScale { get { return additionnalCurveScale; } set { additionnalCurveScale = value; } }

	[BtmEditorLiveTweakData("AppearSpeed")]
	public float AppearSpeed { get { return appearSpeed; } set { appearSpeed = value; } }

	[HideInInspector] [SerializeField] float appearSpeed = 2.0f;
	/// <summary>
	/// Fade-in progress in [0,1]. The visible setter resets it to 0 and LateUpdate advances it at
	/// appearSpeed per second, so with appearSpeed 2 the shadow reaches full alpha after 0.5 s.
	/// </summary>
	float appearFactor = 0;

	[BtmEditorLiveTweakData("DepthOffset")]
	public float DepthOffset { get { return depthOffset; } set { depthOffset = value; } }

	[HideInInspector] [SerializeField] float depthOffset = 0.2f;//to be in front of the wall !

	public Vector3 ScaleFactor = Vector3.one;

	// Use this for initialization
	void Start () {
		rightPart.gameObject.SetActive(false);
	}
	
	public bool visible
	{
		get
		{
			return gameObject.activeInHierarchy;
		}
		set
		{
			// Showing or hiding restarts the fade-in, and the alpha is zeroed so the shadow stays
			// transparent until LateUpdate recomputes it.
			gameObject.SetActive(value);
			appearFactor = 0;
			leftPart.color = leftPart.color.a(0);
		}
	}

	bool _filterActor(ActorBase _actor) => (_actor.Material == eMaterial.BigMama);

	// Update is called once per frame
	void LateUpdate () {
		if(owner == null || owner.Level == null)
		{
			return;
		}

		// Searches downward (dirx 0, diry -1) from the owner's grid cell, passing _filterActor,
		// which singles out actors whose material is BigMama.
		ActorBase firstHit = owner.Level.GetFirstActorInDirection(owner.GlobalLiID, owner.GlobalCoID, 0, -1, null, 0, _filterActor);
		if(firstHit != null)
		{
			// The shadow sits on the top edge of the hit actor's collider, or on the top edge of
			// its beam collider when it has one.
			Vector2 colliderBounds = firstHit.m_collider.maxBounds;
            BtmBeamBoxCollider beamCollider = firstHit.GetBeamCollider();
            if (beamCollider != null)
            {
                colliderBounds = beamCollider.maxBounds;
            }

            Vector3 position = owner.position;
			Vector3 newPos;
			newPos.x = position.x;
			newPos.y = colliderBounds.y;
			newPos.z = firstHit.VisualBase.transform.position.z - depthOffset;

			Vector3 scale = leftPart.scale;
			Color col = leftPart.color;
			float distance = Mathf.Abs(position.y - firstHit.y);

			col.a = fadeOverDistance.Evaluate(distance);
			scale.x = scaleOverDistance.Evaluate(distance);
			scale.y = scale.x;

			if(additionnalIdleTransform != null)//need to take count of the big mamma idle
			{
				// The idle transform's local y, scaled by additionnalCurveScale, shrinks the
				// shadow and adjusts its alpha through the idle curves, and its local x shifts the
				// shadow sideways.
				float yIdle = additionnalIdleTransform.localPosition.y * additionnalCurveScale;
				float idleScale = additionnalIdleScale.Evaluate(yIdle);
				scale.x -= idleScale;
				scale.y = scale.x;
				col.a += additionnalIdleFade.Evaluate(yIdle);//add float

				newPos.x += additionnalIdleTransform.localPosition.x;
			}


			col.a *= appearFactor;
			leftPart.scale = ScaleFactor.mult(scale);
			leftPart.color = col;
			leftPart.transform.position = newPos;

			// The factor is applied before it is advanced, so the first frame after a reset is
			// fully transparent.
			if(appearFactor < 1)
			{
				appearFactor += Time.deltaTime * appearSpeed;
				appearFactor = Mathf.Clamp(appearFactor, 0, 1);
			}
		}
	}
}
