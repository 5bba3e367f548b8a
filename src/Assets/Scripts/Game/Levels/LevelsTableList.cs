/*
 * A Unity ScriptableObject asset holding level names as strings.
 */
using UnityEngine;

public class LevelsTableList : ScriptableObject
{

	public string[] levelNames;

}
