/*
 * Unity component whose Start and Update bodies are empty, so it does nothing.
 */
using UnityEngine;

public class NineSliceScale : MonoBehaviour
{
	
	void Start()
	{
	}
	
	void Update()
	{
	}
}
