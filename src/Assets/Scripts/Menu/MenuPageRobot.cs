/*
 * Shows a chapter's memory block count and switches a set of robot page objects on or off
 * according to the chapter's state. Awake merges the three lists into one list without duplicates,
 * with a parallel array of states. Each setup marks every object active, clears the objects named
 * in the current state's list, and then applies all states in one pass. An object named in several
 * lists is therefore hidden only when the current state's list names it. setup depends on Awake
 * having built the list first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuPageRobot : BaseMonoBehaviour
{
    public UILabel memoryBlockCountLabel;
    public GameObject[] inactiveWhenLocked;
    public GameObject[] inactiveWhenUnlocked;
    public GameObject[] inactiveWhenRepaired;
    public string memoryBlockCountFormat = "{0} / 15";

    private GameObject[] allObjects;
    private bool[] allObjectStates;

    protected void Awake()
    {
        initObjectList();
    }

    public void setup(ChapterSave _chapter)
    {
        // With the default format, a count of 7 gives "7 / 15".
        memoryBlockCountLabel.text = memoryBlockCountFormat.format(_chapter.memoryBlockCount);
        setup(_chapter.state);
    }

    private void initObjectList()
    {
        // Contains rejects duplicates, so each object gets one slot and one SetActive call even
        // when it is listed for several states.
        var objects = new List<GameObject>(inactiveWhenLocked);
        addDistinct(objects, inactiveWhenUnlocked);
        addDistinct(objects, inactiveWhenRepaired);
        allObjects = objects.ToArray();
        allObjectStates = new bool[allObjects.Length];
    }

    private void addDistinct(List<GameObject> _list, GameObject[] _array)
    {
        for (int i = 0, n = _array.Length; i < n; ++i)
        {
            GameObject obj = _array[i];
            if (!_list.Contains(obj)) _list.Add(obj);
        }
    }

    public void setup(ChapterState _state)
    {
        // Resetting every state first stops objects hidden by an earlier call from staying hidden.
        for (int i = 0, n = allObjects.Length; i < n; ++i)
            allObjectStates[i] = true;

        switch (_state)
        {
            // Hidden uses the same list as Locked.
            case ChapterState.Hidden:
            case ChapterState.Locked:
                setActive(inactiveWhenLocked, false);
                break;

            case ChapterState.Unlocked:
                setActive(inactiveWhenUnlocked, false);
                break;

            case ChapterState.Repaired:
                setActive(inactiveWhenRepaired, false);
                break;

            default: throw new ArgumentOutOfRangeException("_state");
        }

        applyStates();
    }

    private void setActive(GameObject[] _objects, bool _active)
    {
        for (int i = 0, n = _objects.Length; i < n; ++i)
        {
            int iObj = allObjects.IndexOf(_objects[i]);
            allObjectStates[iObj] = _active;
        }
    }

    private void applyStates()
    {
        for (int i = 0, n = allObjects.Length; i < n; ++i) allObjects[i].SetActive(allObjectStates[i]);
    }
}
