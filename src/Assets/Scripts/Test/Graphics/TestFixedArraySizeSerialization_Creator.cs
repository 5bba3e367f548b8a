using UnityEngine;

public class TestFixedArraySizeSerialization_Creator : MonoBehaviour
{
	public GameObject Template;

	// Use this for initialization
	void Start()
	{
		Instantiate(Template);
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetMouseButton(1))
		{
			Instantiate(Template);
		}
	}
}
