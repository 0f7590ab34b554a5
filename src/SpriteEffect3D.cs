/*
 * Fakes depth under a sprite object by building stacked copies of its child sprites in darker
 * shades. Each copy is shifted down and drawn behind the original on the Arena sorting layer. Each
 * copy group gets its own RotationMovement with the same speed as the source's.
 */
using UnityEngine;

public class SpriteEffect3D : MonoBehaviour {

	public float depthDim = 0.1f;
    public bool useGreenInline = true;

	void Start () {
        CreateLayers();
	}

    void CreateLayers()
    {
        // Requires a RotationMovement on this object. When it has a parent movement, that speed is
        // copied first so the layers created below inherit it.
        RotationMovement m = GetComponent<RotationMovement>();
        
        if (m.parentMovement != null)
        {
            m.speed = m.parentMovement.speed;
        }

        // Five layers get sorting orders -1 to -5, brightness 0.9 down to 0.3 and y offsets of 0
        // to 4 units, so deeper layers sit lower and darker. For example, i = 2 gives order -3,
        // grey 0.5 and a shift of 2 units down.
        float[] colorArr = new float[5] { 0.9f, 0.6f, 0.5f, 0.4f, 0.3f };
        for (int i = 0; i < 5; i++)
        {
            CreateChild(-1 - i, new Color(colorArr[i], colorArr[i], colorArr[i], 1), i);
        }

        if(useGreenInline)
        {
            // The black layer uses order -6 and offset -1, so it sits one unit above the original
            // and behind all the grey layers.
            CreateChild(-6, Color.black, -1f);
        }
    }

    void CreateChild(int sortingOrder, Color color, float yOffset)
    {
        Transform trans = GetComponent<Transform>();
        int childCount = trans.childCount;

        RotationMovement m = GetComponent<RotationMovement>();

        GameObject g = new GameObject();
        // Each layer group is a sibling of this object, placed at its position minus yOffset and
        // given its rotation.
        g.transform.parent = transform.parent;
        g.transform.position = new Vector3(trans.position.x, trans.position.y - yOffset, trans.position.z);
        g.transform.rotation = transform.rotation;

        RotationMovement m2 = g.AddComponent<RotationMovement>();
        m2.speed = m.speed;

        for (int i = 0; i < childCount; i++)
        {
            Transform child = trans.GetChild(i);
            SpriteRenderer sr = child.GetComponent<SpriteRenderer>();

            if (sr == null)
            {
                continue;
            }

            // The originals are moved onto Arena as well, so the negative sorting orders put the
            // copies behind them. Children without a SpriteRenderer get no copy.
            sr.sortingLayerName = "Arena";

            // Positioned in world space before being parented to the group. The copy keeps the
            // sprite but takes the layer's tint in place of the original color.
            GameObject child2 = new GameObject();
            child2.transform.position = new Vector3(child.position.x, child.position.y - yOffset, child.position.z);
            child2.transform.rotation = g.transform.rotation;

            SpriteRenderer sr2 = child2.AddComponent<SpriteRenderer>();
            sr2.sprite = sr.sprite;
            sr2.color = color;
            sr2.sortingLayerName = "Arena";
            sr2.sortingOrder = sortingOrder;

            child2.transform.parent = g.transform;
        }
    }
}
