/*
 * At Start, copies the configured sorting layer name and order onto this object's Renderer.
 */
using UnityEngine;

public class SortingLayerSetter : MonoBehaviour {

    public string sortingLayerName;
    public int orderInLayer;

    // Use this for initialization
    void Start()
    {
        Renderer r = GetComponent<Renderer>();
        r.sortingLayerName = sortingLayerName;
        r.sortingOrder = orderInLayer;
    }
}
