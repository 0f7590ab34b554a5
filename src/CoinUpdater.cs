using System.Collections;
using UnityEngine;

/// <summary>
/// Counter that a won coin or key flies into: runGetAnimation flies a copy of flyingIcon from the
/// place it was won to this object, in real time.
/// </summary>
public class CoinUpdater : MonoBehaviour
{
    public GameObject flyingIcon;
    public float flyTime = 0.6f;

    public void runGetAnimation(Vector3 worldPosition)
    {
        StartCoroutine(FlyIcon(worldPosition));
    }

    private IEnumerator FlyIcon(Vector3 from)
    {
        GameObject icon = Instantiate(flyingIcon);
        icon.transform.SetParent(transform, false);
        icon.transform.position = from;
        icon.SetActive(true);

        float progress = 0f;
        while (progress < 1f)
        {
            progress = Mathf.Min(progress + Time.unscaledDeltaTime / flyTime, 1f);
            icon.transform.position = Vector3.Lerp(from, transform.position, Mathf.SmoothStep(0f, 1f, progress));
            yield return null;
        }

        Destroy(icon);
    }
}
