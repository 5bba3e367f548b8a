// Stand-in for 2D Toolkit's sprite collection: the names of its sprites (ids are their indices). No art.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public string[] spriteNames = new string[0];

	public int GetSpriteIdByName(string _name) { return Array.IndexOf(spriteNames, _name); }
}
