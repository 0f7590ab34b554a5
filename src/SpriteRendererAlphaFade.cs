/*
 * Animates a SpriteRenderer's alpha in one of two modes. PingPong swings between minAlpha and 1
 * with a period of 2 × fadeDuration. FadeOut waits waitTime, then fades linearly over fadeTime
 * from the alpha held when the mode was set down to 0.
 */
using UnityEngine;

public class SpriteRendererAlphaFade : MonoBehaviour
{
    // Inspector
    public enum Mode
    {
        PingPong,
        FadeOut
    }
    public float fadeDuration = 1.0f;
    public float minAlpha;

    public float waitTime = 1.0f;
    public float fadeTime = 1.0f;

    // Private
    SpriteRenderer _spriteRenderer;
    float _alpha;
    Color _origColor;
    Mode _fadeMode;
    float _fadeTimer;
    float _waitTimer;
    float _startFadeTime;
    float _startAlpha;
    Renderer _renderer;

    /// <summary>
    /// Assigning FadeOut restarts both timers every time, even if the mode is already FadeOut. It
    /// reads _spriteRenderer, so it needs Awake to have run.
    /// </summary>
    public Mode FadeMode
    {
        get
        {
            return _fadeMode;
        }
        set
        {
            _fadeMode = value;
            if (_fadeMode == Mode.FadeOut)
            {
                _waitTimer = waitTime;
                _fadeTimer = fadeTime;

                _startFadeTime = fadeTime;
                _startAlpha = _spriteRenderer.color.a;
            }
        }
    }
    
    void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _origColor = _spriteRenderer.color;
    }

    void Update()
    {
        if (_fadeMode == Mode.PingPong)
        {
            // Example: with fadeDuration 1 and minAlpha 0.2, Time.time 0.5 gives t = 0.5 and alpha
            // 0.6. At 1.5, PingPong returns 0.5 again on the way back down.
            float t = Mathf.PingPong(Time.time, fadeDuration) / fadeDuration;
            _alpha = Mathf.Lerp(minAlpha, 1, t);

            Color currentColor = _spriteRenderer.color;
            _spriteRenderer.color = new Color(currentColor.r, currentColor.g, currentColor.b, _alpha);
        }
        else if (_fadeMode == Mode.FadeOut)
        {
            if (_waitTimer > 0)
            {
                _waitTimer -= Time.deltaTime;
            }
            else if (_fadeTimer > 0)
            {
                _fadeTimer -= Time.deltaTime;

                // Clamping ends the fade at exactly alpha 0. After that both timers are spent and
                // Update no longer touches the color.
                if (_fadeTimer < 0)
                {
                    _fadeTimer = 0;
                }

                // Example: start alpha 0.8 with fadeTime 2, after 0.5 s of fading, gives 1.5 / 2 ×
                // 0.8 = 0.6.
                _alpha = _fadeTimer / (_startFadeTime) * _startAlpha;

                Color currentColor = _spriteRenderer.color;
                _spriteRenderer.color = new Color(currentColor.r, currentColor.g, currentColor.b, _alpha);
            }
        }
    }
}
