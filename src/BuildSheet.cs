/*
 * Asset data for one build: executable name, output folder, symbols, platform bitmask, development
 * flag.
 */
using UnityEngine;

public class BuildSheet : BaseScriptableObject {
	public string executableName;
	public string outputFolder;
	public string symbols;
	[BitMask(typeof(BuildPlatform))] public BuildPlatform platforms;
	public bool developmentBuild = false;
}
