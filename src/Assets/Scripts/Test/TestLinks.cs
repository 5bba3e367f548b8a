/*
 * Logs the instance IDs of its own GameObject and two linked objects at start and on right click,
 * and destroys the first linked GameObject on left click.
 */
using UnityEngine;

public class TestLinks : MonoBehaviour
{
	public GameObject m_links1;
	public Transform m_links2;

	// Use this for initialization
	void Start()
	{
		Debug.Log(name + "ID " + this.gameObject.GetInstanceID());
		Debug.Log(m_links1.name + "ID " + m_links1.GetInstanceID());
		Debug.Log(m_links2.name + "ID " + m_links2.GetInstanceID());
	}
	
	// Update is called once per frame
	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Debug.Log("Destroy");
			// Unity's overloaded null check also reports a destroyed object as null, so later left
			// clicks skip Destroy.
			if (m_links1 != null)
			{
				Destroy(m_links1);
			}
		}
		else if (Input.GetMouseButtonDown(1))
		{
			Debug.Log(name + "ID " + this.gameObject.GetInstanceID());
			Debug.Log(m_links1.name + "ID " + m_links1.GetInstanceID());
			Debug.Log(m_links2.name + "ID " + m_links2.GetInstanceID());
			Debug.Log(m_links1.name);
		}
	}
}
