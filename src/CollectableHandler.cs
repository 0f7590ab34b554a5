/*
 * Shows collectables one at a time in array order. Start gives each non-null item a back-reference
 * to this handler and hides all but index 0. Each ObjectCollected call then shows the next
 * non-null entry, and does nothing once the end is passed.
 */
using UnityEngine;

public class CollectableHandler : MonoBehaviour
{
    public GameObject[] collectables;
    private int _currentObjectIndex;

    private void Start()
    {
        _currentObjectIndex = 0;
        for (int i = 0; i < collectables.Length; ++i)
        {
            if (collectables[i] == null)
                continue;
            collectables[i].GetComponent<CollectableItemBehavior>().handler = this;
            if (i != _currentObjectIndex)
                collectables[i].SetActive(false);
        }
    }

    public void ObjectCollected()
    {
        _currentObjectIndex++;
        if (_currentObjectIndex >= collectables.Length)
            return;

        if (collectables[_currentObjectIndex] != null)
            collectables[_currentObjectIndex].SetActive(true);
        else
        {
            // A null slot is skipped by pre-incrementing until a non-null entry or the array end
            // is reached; e.g. with slots [A, null, C], collecting A shows C.
            while (++_currentObjectIndex < collectables.Length)
            {
                if (collectables[_currentObjectIndex] != null)
                {
                    collectables[_currentObjectIndex].SetActive(true);
                    break;
                }
            }
        }
    }
}
