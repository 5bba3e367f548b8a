/*
 * Shows either the locked or the unlocked objects of a gallery page and hides the other group.
 */
using UnityEngine;

public class MenuPageGallery : BaseMonoBehaviour
{
    public GameObject[] lockedObjects;
    public GameObject[] unlockedObjects;

    public void setup(bool _unlocked)
    {
        foreach (GameObject obj in lockedObjects) obj.SetActive(!_unlocked);
        foreach (GameObject obj in unlockedObjects) obj.SetActive(_unlocked);
    }
}
