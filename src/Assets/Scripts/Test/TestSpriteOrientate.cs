using UnityEngine;

public class TestSpriteOrientate : MonoBehaviour
{
	private BtmSprite m_testSprite;

	// Use this for initialization
	void Start()
	{
		m_testSprite = BtmSprite.CreateBtmSprite("SpriteTest", this.gameObject, null);
		m_testSprite.LoadGraphics(1, 1, Color.red);
	}
	
	// Update is called once per frame
	void Update()
	{
		if ((Input.GetKey(KeyCode.LeftControl)) && (Input.GetMouseButton(0)))
		{
			Vector3 pos = Camera.allCameras[0].ScreenToWorldPoint(Input.mousePosition);
			m_testSprite.Orientate(0, 0, pos.x, pos.y, 0);
		}
	}
}
