using UnityEngine;

public class TestInstancing : MonoBehaviour
{
	public Transform TestPrefab;

	// Use this for initialization
	void Start()
	{
		Instantiate(TestPrefab);
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
