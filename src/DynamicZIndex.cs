using UnityEngine;

/// <summary>
/// Raises the sorting order of every sprite under the parent CarBehavior when a sprite enters this
/// trigger with a higher sortingOrder than this object's sprite. Colliders named ufobeam_front are
/// ignored.
/// </summary>
public class DynamicZIndex : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        SpriteRenderer sr = other.gameObject.GetComponent<SpriteRenderer>();

        if (other.gameObject.name.Equals("ufobeam_front")) {
            return;
        }

        if (sr != null) {
            int playerZIndex = sr.sortingOrder;
            int triggerZIndex = GetComponent<SpriteRenderer>().sortingOrder;

            if (playerZIndex > triggerZIndex) {
                Transform bottomPart = GetComponentInParent<CarBehavior>().transform;
                SpriteRenderer[] botSpriteRenderers = bottomPart.GetComponentsInChildren<SpriteRenderer>();

                for (int i = 0; i < botSpriteRenderers.Length; i++) {
                    // The entering order is added, not assigned. An entry at 5 turns a car sprite
                    // at 2 into 7, and each such entry raises the orders again.
                    botSpriteRenderers[i].sortingOrder = playerZIndex + botSpriteRenderers[i].sortingOrder;
                }
            }
        }
        

    }
}
