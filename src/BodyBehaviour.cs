using UnityEngine;

public class BodyBehaviour : MonoBehaviour {

    /// <summary>
    /// This holds a layer index from NameToLayer, compared with the collider's layer rather than
    /// used as a bit mask.
    /// </summary>
    int waterLayer;
    GameObject parentGameobject;

    void Awake()
    {
        // The body must have a parent; water entry and exit are passed to it by message.
        parentGameobject = transform.parent.gameObject;
        // The engine refuses a layer lookup in a field initializer, so it is done here.
        waterLayer = LayerMask.NameToLayer("Water");
    }

    void OnTriggerEnter2D (Collider2D other)
    {
        if (other.gameObject.layer == this.waterLayer)
        {
            parentGameobject.SendMessage("BodyEnteredWater");
        }
    }

    void OnTriggerExit2D (Collider2D other)
    {
        if (other.gameObject.layer == this.waterLayer)
        {
            parentGameobject.SendMessage("BodyExitedWater");
        }
    }
}
