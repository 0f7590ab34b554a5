using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds five copies of the first child, each darker and with a lower sorting order. Every frame
/// it keeps copy i at 1 + i units above this object, giving a stacked depth look.
/// </summary>
public class MotorDromeSpriteEffect : MonoBehaviour
{
    private Transform _transform;
    private const int _layers = 5;
    public float depthDim = 0.1f;
    private List<Transform> layerParents;

    private void Awake()
    {
        _transform = GetComponent<Transform>();
    }

    private void Start()
    {
        layerParents = new List<Transform>(_layers);

        
        // New copies are parented after this, so they go to the end of the child list and child 0
        // stays the original.
        GameObject copySource = _transform.GetChild(0).gameObject;
        // dims holds one grey tint per layer, indexed like the layers: 0.9 for the nearest copy
        // and 0.3 for the farthest.
        float[] dims = new float[] { 0.9f, 0.6f, 0.5f, 0.4f, 0.3f };

        for (int i = 0; i < _layers; i++)
        {
            GameObject layerParent = Instantiate(copySource, _transform.position + new Vector3(0, 1, 0), _transform.rotation);
            layerParent.transform.parent = _transform;
            layerParents.Add(layerParent.transform);

            SpriteRenderer[] sprites = layerParent.GetComponentsInChildren<SpriteRenderer>();

            for (int k = 0; k < sprites.Length; k++)
            {
                // A sorting order of -i draws each deeper layer behind the one before it.
                sprites[k].sortingOrder = -i;
                sprites[k].color = new Color(dims[i], dims[i], dims[i], 1);
            }
        }
    }

    private void Update()
    {
        for(int i = 0; i < layerParents.Count; i++)
        {
            // The copies are parented to this object, but their positions are set in world space
            // every frame.
            layerParents[i].position = _transform.position + new Vector3(0, 1 + i, 0);
        }
    }
}
