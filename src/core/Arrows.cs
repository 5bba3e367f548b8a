using UnityEngine;

public class Arrows : MonoBehaviour
{
	// Arrows Ref:
	// 0 left
	// 1 right
	// 2 up
	// 3 down
	public tk2dSprite
		N, // Right	
		S, // Left
		E, // Up
		W; // Bottom

	protected tk2dSprite[]
		arrows = new tk2dSprite[4];

	protected Color
		Off = Color.grey,
		On = Color.white;

	protected ActorBase
		m_owner;

	// Use this for initialization
	void Awake()
	{
		arrows[0] = N;
		arrows[1] = S;
		arrows[3] = E;
		arrows[2] = W;

		Enable(false); // is using base.gameObject.SetActive() hence need to be call from Awake() and not Start()
	}

	public void Show( int _activeMask, int _unactiveMask )
	{
		_activate(_activeMask);
		_unactivate(_unactiveMask);
		_hide(~(_activeMask | _unactiveMask));
	}

	protected void _activate( int _mask )
	{
		for (int i = 0 ; i < arrows.Length ; i++)
		{
			if ((_mask & (1 << i)) > 0)
			{
				_visibleAndColor(i, arrows[i], On);
			}
		}
	}

	protected void _unactivate( int _mask )
	{
		for (int i = 0 ; i < arrows.Length ; i++)
		{
			if ((_mask & (1 << i)) > 0)
			{
				_visibleAndColor(i, arrows[i], Off);
			}
		}
	}

	protected void _visibleAndColor( int _dir, tk2dSprite _arrow, Color _color )
	{
		// Readjust the position on the visible actor at the considered direction
		if (m_owner != null)
		{
			ActorBase foundActor = m_owner.Level.GetActorAt(m_owner.LayerID, m_owner.GlobalLiID + ActorBase.Neighbour[_dir, 1], m_owner.GlobalCoID + ActorBase.Neighbour[_dir, 0], null);
			if (foundActor != null)
			{
				Vector3 position = _arrow.transform.position;
				position.z = foundActor.VisualBase.transform.position.z - 0.01f;
				_arrow.transform.position = position;
			}
		}
		_arrow.Visible = true;
		_arrow.color = _color;
	}

	protected void _hide( int _mask )
	{
		for (int i = 0 ; i < arrows.Length ; i++)
		{
			if ((_mask & (1 << i)) > 0)
			{
				arrows[i].Visible = false;
			}
		}
	}

	public void Enable( bool enable )
	{
		base.gameObject.SetActive(enable);
	}

	internal void Owner(ActorBase _owner)
	{
		m_owner = _owner;
	}
}
