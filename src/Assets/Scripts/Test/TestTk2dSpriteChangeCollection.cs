/*
 * Switches the tk2dSprite on the block's visual between sprite IDs 1 and 0 with the up and down
 * arrow keys.
 */
using UnityEngine;

[RequireComponent(typeof(BtmBlockBase))]
public class TestTk2dSpriteChangeCollection : MonoBehaviour
{
	private BtmBlockBase m_block;
	private tk2dSprite m_visual;

	void Start()
	{
		m_block = GetComponent<BtmBlockBase>();
		// A block without a visual leaves m_visual null, and Update then ignores key presses.
		if (m_block.VisualBase != null)
		{
			m_visual = m_block.VisualBase.GetComponent<tk2dSprite>();
		}
	}

	void Update()
	{
		if (m_visual != null)
		{
			if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				m_visual.spriteId = 1;
			}
			else if (Input.GetKeyDown(KeyCode.DownArrow))
			{
				m_visual.spriteId = 0;
			}
		}
	}
}
