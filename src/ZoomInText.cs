/*
 * Animates a text object while enabled: each frame its scale and x position follow curves sampled
 * by time since enable, with the alternative scale curve in multiplayer. When a round starts, the
 * text is reset and switched off.
 */
using UnityEngine;
using Utils;

public class ZoomInText : MonoBehaviour {

    public AnimationCurve scaleEasing;
    public AnimationCurve scaleEasingAlternative;
    public AnimationCurve horizontalOffset;

    public float horizontalSpeed;
    public float maxOffset;

    public float scaleSpeed = 0.2f;

    private float timePassed = 0;

    private Transform _transform;

    private bool easingCompleted;

    private Vector3 origPos;

    private AnimationCurve _selectedScaleEasing;

	// Use this for initialization
	void Awake () {
        _transform = GetComponent<Transform>();
        origPos = _transform.position;
	}
	
	void Start () {
    }

    // Update is called once per frame
    void Update () {
        timePassed += Time.deltaTime;

        float scale = _selectedScaleEasing.Evaluate(timePassed * scaleSpeed);
        _transform.localScale = new Vector3(scale, scale, 1);

        float xPos = horizontalOffset.Evaluate(timePassed * horizontalSpeed) * maxOffset;
        // The curve value times maxOffset becomes the absolute world x, not an offset from
        // origPos; y and z are kept.
        _transform.position = new Vector3(xPos, _transform.position.y, _transform.position.z);
    }

    void OnEnable()
    {
        BaseScene.GameStateChanged += DisableText;

        timePassed = 0;
        _selectedScaleEasing = scaleEasing;

        if (SingletonBase<GameManager>.Instance.selectedGameMode == GameMode.Multiplayer)
        {
            _selectedScaleEasing = scaleEasingAlternative;
        }
    }

    void OnDisable()
    {
        BaseScene.GameStateChanged -= DisableText;
    }

    void DisableText(GameStateEvent gameState)
    {
        // Zero scale and the stored position leave the text ready to zoom in again from nothing on
        // the next enable.
        if (gameState == GameStateEvent.RoundStarted)
        {
            _transform.position = origPos;
            _transform.localScale = new Vector3(0, 0, 0);
            // Deactivating calls OnDisable, which removes this handler; the next OnEnable adds it
            // again.
            gameObject.SetActive(false);
        }
    }
}
