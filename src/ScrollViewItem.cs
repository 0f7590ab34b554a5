/*
 * Base component whose empty virtual Awake and Start hooks subclasses may override.
 */
using UnityEngine;

public class ScrollViewItem : MonoBehaviour
{
    protected virtual void Awake()
    {

    }

    protected virtual void Start()
    {

    }

}
