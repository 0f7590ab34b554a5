/*
 * Cycles through every SpriteRenderer under this object and crossfades between them. Start hides
 * them all and shows the first. Every blinkTime seconds Update makes the next sprite current,
 * wrapping at the end, and starts it at alpha 0. Over the next fadeTime seconds that sprite fades
 * up while the previous one fades down by the same amount.
 */
using UnityEngine;

public class ChildSpriteBlinker : MonoBehaviour
{
    protected SpriteRenderer[] _sprites;
    private int _currentIndex;
    private int _previousIndex;
    private float _currentOpacity;
    private float _previousOpacity;
    private float _timer;

    public float blinkTime = 0.1f;

    public float fadeTime = 0.02f;

    public float maxOpacity = 1f;

	private void Start ()
	{
	    _sprites = GetComponentsInChildren<SpriteRenderer>();

        if (_sprites == null)
            return;

        foreach (SpriteRenderer sprite in _sprites)
        {
            sprite.enabled = false;
        }

        // Starting previous at the last index means the first step hides the last sprite, and
        // later steps crossfade from the last sprite back to the first.
        _previousIndex = _sprites.Length - 1;
        _sprites[_currentIndex].enabled = true;
    }

	private void Update ()
	{
	    // _timer starts at 0, so the first Update steps at once: the last sprite is hidden,
	    // previous becomes 0 and index 1 becomes current.
	    _timer -= Time.deltaTime;

        if (_timer <= 0f)
        {
            // Adding blinkTime instead of resetting to it keeps the time left over, so a long
            // frame does not shift later steps.
            _timer += blinkTime;
            _sprites[_previousIndex].enabled = false;
            _previousIndex = _currentIndex;
            _currentIndex++;

            if (_currentIndex >= _sprites.Length)
            {
                _currentIndex = 0;
            }

            SpriteRenderer spriteRenderer = _sprites[_currentIndex];
            spriteRenderer.enabled = true;

            Color spriteRendererColor = spriteRenderer.color;
            spriteRenderer.color = new Color(spriteRendererColor.r, spriteRendererColor.g, spriteRendererColor.b, 0f);
        }

        // Example: blinkTime 0.1 and fadeTime 0.02. After 0.01 s of a step _timer is 0.09, so (0.1
        // - 0.09) / 0.02 = 0.5 and the new sprite gets half of maxOpacity. From 0.02 s onward the
        // clamp holds it at 1.
        float newOpacity = Mathf.Clamp((blinkTime - _timer) / fadeTime, 0f, 1f) * maxOpacity;

        SpriteRenderer currentSpriterenderer = _sprites[_currentIndex];
        float currentColorR = currentSpriterenderer.color.r;
        float currentColorG = currentSpriterenderer.color.g;
        float currentColorB = currentSpriterenderer.color.b;
	    currentSpriterenderer.color = new Color(currentColorR, currentColorG, currentColorB, newOpacity);

	    SpriteRenderer previousSpriterenderer = _sprites[_previousIndex];
	    float previousColorR = previousSpriterenderer.color.r;
	    float previousColorG = previousSpriterenderer.color.g;
	    float previousColorB = previousSpriterenderer.color.b;
	    // The previous sprite gets the remainder, so the two alphas always add up to maxOpacity.
	    previousSpriterenderer.color = new Color(previousColorR, previousColorG, previousColorB, maxOpacity - newOpacity);
    }
}
