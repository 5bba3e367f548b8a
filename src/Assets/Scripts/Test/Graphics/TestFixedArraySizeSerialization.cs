/*
 * Exposes the fourth entry of a serialized four-element bool array as a property, and logs "Ok"
 * every frame while it is set.
 */
using UnityEngine;

public class TestFixedArraySizeSerialization : MonoBehaviour
{
	[SerializeField]
	protected bool[] m_connec = new bool[4];

	[BtmEditorData("Connector4", "Connector 3")]
	public bool ConnectorN { get { return m_connec[3]; } set { m_connec[3] = value; } }

	void Awake()
	{
	}

	void Start()
	{
	
	}

	// Update is called once per frame
	void Update()
	{
		if (ConnectorN)
			Debug.Log("Ok");
	}
}
