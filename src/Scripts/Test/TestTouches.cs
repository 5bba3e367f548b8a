/*
 * Creates two coloured copies of DebugCube. While mouse button 0 or 1 is held, the matching cube
 * is moved to the cursor's world position and shown; a released button hides its cube.
 */
using UnityEngine;

public class TestTouches : MonoBehaviour
{
	public GameObject DebugCube;
	private GameObject[] m_debugCubeInstances;
	private static Color[] ColorArray = { Color.red, Color.green, Color.blue, Color.white, Color.yellow, Color.magenta, Color.grey, Color.black };

	// Use this for initialization
	void Start()
	{
		m_debugCubeInstances = new GameObject[2];
		for (int i = 0; i < m_debugCubeInstances.Length; ++i)
		{
			m_debugCubeInstances[i] = Instantiate(DebugCube) as GameObject;
			// Only the first two of the eight colours are used, one per cube, because the array of
			// cubes has length 2.
			m_debugCubeInstances[i].renderer.material.color = ColorArray[i];
		}
	}

	// Update is called once per frame
	void Update()
	{
		for (int i = 0; i < m_debugCubeInstances.Length; ++i)
		{
			if (Input.GetMouseButton(i))
			{
				Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// Shifts the cube 2 units further along world z than the converted cursor point.
				pos.z += 2;
				m_debugCubeInstances[i].transform.position = pos;
				m_debugCubeInstances[i].SetActive(true);
			}
			else
			{
				m_debugCubeInstances[i].SetActive(false);
			}
		}
	}
}
