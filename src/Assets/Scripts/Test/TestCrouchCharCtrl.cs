/*
 * Moves a CharacterController every physics step with a constant downward push plus half-unit
 * sideways steps from the arrow keys, and toggles a crouch that shrinks the capsule. Update only
 * reads input and records crouch requests in flags. FixedUpdate applies any pending request before
 * moving, so a press or release caught between physics steps is not lost.
 */
using UnityEngine;

public class TestCrouchCharCtrl : MonoBehaviour
{
	private CharacterController m_controller;
	private bool	m_bCrouch;

	private float 	m_height;
	private float 	m_heightCrouch;
	private float 	m_offset;
	private float 	m_offsetCrouch;

	private bool	m_bNeedCrouch = false;
	private bool 	m_bNeedCrouchValue = false;

	public float	CrouchHeightFactor = 0.5f;

	private Vector3 m_move = Vector3.zero;

	// Use this for initialization
	void Start()
	{
		m_controller = GetComponent<CharacterController>();
		m_height = m_controller.height;
		m_offset = m_controller.center.y;

		m_heightCrouch = CrouchHeightFactor * m_height;
		// Lowering the center by half the lost height keeps the capsule's bottom in place; for
		// example, height 2 and factor 0.5 give a crouch height of 1 and move a center at 1 down
		// to 0.5.
		m_offsetCrouch = m_offset - (m_height - m_heightCrouch) * 0.5f;
	}

	// Update is called once per frame
	void Update()
	{
		m_move = Vector3.zero;
		m_move += Vector3.down;

		if (Input.GetKey(KeyCode.LeftArrow))
		{
			m_move += (Vector3.left * 0.5f);
		}
		else if (Input.GetKey(KeyCode.RightArrow))
		{
			m_move -= (Vector3.left * 0.5f);
		}

		if (Input.GetKeyDown(KeyCode.RightControl))
		{
			m_bNeedCrouch = true;
			m_bNeedCrouchValue = true;
		}
		else if (Input.GetKeyUp(KeyCode.RightControl))
		{
			m_bNeedCrouch = true;
			m_bNeedCrouchValue = false;
		}
	}

	void FixedUpdate()
	{
		if (m_bNeedCrouch)
		{
			m_bNeedCrouch = false;
			_crouch(m_bNeedCrouchValue);
		}

		m_controller.Move(m_move);
	}

	void _crouch(bool _bCrouch)
	{
		// Ignores a request that matches the current state.
		if (m_bCrouch == _bCrouch) return;
		Vector3 center = m_controller.center;

		m_bCrouch = _bCrouch;
		if (m_bCrouch == true)
		{
			center.y = m_offsetCrouch;
			m_controller.height = m_heightCrouch;
		}
		else // Uncrouch
		{
			center.y = m_offset;
			m_controller.height = m_height;
		}

		m_controller.center = center;
	}
}
