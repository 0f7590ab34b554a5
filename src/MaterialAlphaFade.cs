using UnityEngine;

/// <summary>
/// Fades the renderer's material alpha back and forth between minAlpha and 1, one fade each way
/// every fadeDuration seconds.
/// </summary>
public class MaterialAlphaFade : MonoBehaviour {

    public float fadeDuration = 1f;

    public float minAlpha;

    private float _alpha;
    private Renderer _renderer;
    private Material _material;

    private void Awake()
    {
        _renderer = GetComponent<Renderer>();
        // Reading .material gives this renderer its own material instance, so other renderers
        // using the same material keep their alpha.
        _material = _renderer.material;
    }

    private void Update()
    {
        // Example: with fadeDuration 1, Time.time 1.5 gives PingPong 0.5, t = 0.5 and alpha
        // halfway between minAlpha and 1.
        float t = Mathf.PingPong(Time.time, fadeDuration) / fadeDuration;
        _alpha = Mathf.Lerp(minAlpha, 1f, t);

        Color materialColor = _material.color;
        _material.color = new Color(materialColor.r, materialColor.g, materialColor.b, _alpha);
    }
}
