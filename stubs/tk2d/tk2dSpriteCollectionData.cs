// Stand-in for 2D Toolkit's sprite collection: what a sprite refers to. No art.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
}
