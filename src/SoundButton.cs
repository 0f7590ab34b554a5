/*
 * Extends the UI Button so that state changes also play sounds and move parts of the button.
 * DoStateTransition compares each new state with the one stored from the last call. Entering
 * Pressed plays the down sound, records its time and shifts buttonContent by contentOffset.
 * Leaving Pressed for Normal or Highlighted puts the content back and starts a coroutine that
 * plays the up sound no sooner than 0.15 s after the down sound. When a highlight transform is
 * set, Update copies the target's scale, anchors and position onto it each frame, minus the
 * current press offset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class SoundButton : Button, IBeginDragHandler, IEndDragHandler, IDragHandler {
    private const bool DISABLE_HIGHLIGHTS = true;

    public string onButtonDownSound;
    public string onButtonUpSound;
    public GameObject highlightImageObj;
    public GameObject postionHighlightToAnotherObj;
    public GameObject buttonContent;
    /// <summary>
    /// Subtracted from the target position in Update while pressed, so the default (0, 3) draws the
    /// highlight 3 units below the button.
    /// </summary>
    public Vector2 onBtnDownHighlightOffset = new Vector2(0, 3);
    public Vector2 contentOffset;
    public bool positionHighlightToButton = true;

    private Vector3 _originalContentPosition;
    private SelectionState _previousState;
    /// <summary>
    /// Real time of the last down sound; it is set only when a down sound plays.
    /// </summary>
    private float _downPressTime;
    private RectTransform _targetTransform;
    private RectTransform _highlightTransform;
    private Vector2 _currentOffset = Vector2.zero;

    protected override void Start() {
        base.Start();

        this.highlightImageObj = null;

        if (this.highlightImageObj != null) {
            this._highlightTransform = this.highlightImageObj.GetComponent<RectTransform>();

            if (this.postionHighlightToAnotherObj != null) {
                this._targetTransform = this.postionHighlightToAnotherObj.GetComponent<RectTransform>();
            } else {
                this._targetTransform = this.GetComponent<RectTransform>();
            }

            this.UnHighlight();
        }

        // Captured once, so the press offset is always applied relative to this position and
        // repeated presses do not drift.
        if (this.buttonContent != null) {
            this._originalContentPosition = this.buttonContent.GetComponent<RectTransform>().anchoredPosition;
        }
    }

    private void Update() {
        if (this._highlightTransform != null && this.positionHighlightToButton) {
            this._highlightTransform.localScale = this._targetTransform.localScale;
            this._highlightTransform.anchorMin = this._targetTransform.anchorMin;
            this._highlightTransform.anchorMax = this._targetTransform.anchorMax;
            this._highlightTransform.anchoredPosition = this._targetTransform.anchoredPosition - this._currentOffset;
        }
    }

    /// <summary>
    /// The sound and offset work runs only when the state changes, while the _previousState update
    /// and the base transition run on every call.
    /// </summary>
    protected override void DoStateTransition(SelectionState state, bool instant) {
        if (state != this._previousState) {
            switch (state) {
                case SelectionState.Normal:
                    // Only a release from Pressed undoes the offset and plays the up sound;
                    // entering Normal from Highlighted only hides the highlight.
                    if (this._previousState == SelectionState.Pressed) {
                        this.UnOffsetHighlight();

                        if (!this.onButtonUpSound.Equals(string.Empty)) {
                            this.StartCoroutine(this.PlayButtonUpSound());
                        }

                        this.UnOffsetContent();
                    }

                    this.UnHighlight();
                    break;
                case SelectionState.Highlighted:
                    if (this._previousState == SelectionState.Pressed) {
                        this.UnOffsetHighlight();

                        if (!this.onButtonUpSound.Equals(string.Empty)) {
                            this.StartCoroutine(this.PlayButtonUpSound());
                        }

                        this.UnOffsetContent();
                    }

                    this.Highlight();
                    break;
                // The highlight reset and offset happen only when a down sound is set, but the
                // content shifts on every press.
                case SelectionState.Pressed:
                    if (!this.onButtonDownSound.Equals(string.Empty)) {
                        this.PlayButtonDownSound();
                        // reset highlight animation
                        this.ResetAnimation();

                        this.OffsetHighlight();
                    }

                    this.OffsetContent();
                    break;
                default:
                    break;
            }
        }

        this._previousState = state;
        base.DoStateTransition(state, instant);
    }

    /// <summary>
    /// Delays the up sound so it starts at least 0.15 s of real time after the down sound. Released
    /// after 0.05 s, waitTime is 0.10 and the sound waits that long; released after 0.3 s, waitTime
    /// is negative and the sound plays at once.
    /// </summary>
    IEnumerator PlayButtonUpSound() {
        // delay before playing sound
        float timeSinceDownPress = Time.realtimeSinceStartup - this._downPressTime;
        float waitTime = 0.15f - timeSinceDownPress;
        // if release time is less then the prepress time
        if (waitTime > 0) {
            // wait for time needed
            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(waitTime));
        }

        SingletonBase<AudioManager>.Instance.FXPlayOneShot(onButtonUpSound, true);
    }

    void PlayButtonDownSound() {
        SingletonBase<AudioManager>.Instance.FXPlayOneShot(onButtonDownSound, true);
        // Stored right after the sound starts, so PlayButtonUpSound measures from this press.
        this._downPressTime = Time.realtimeSinceStartup;
    }

    private void OffsetHighlight() {
        if (this._highlightTransform != null) {
            this._currentOffset = this.onBtnDownHighlightOffset;
        }
    }

    private void UnOffsetHighlight() {
        if (this._highlightTransform != null) {
            this._currentOffset = Vector2.zero;
        }
    }

    private void Highlight() {
        if (this.highlightImageObj != null) {
            this.highlightImageObj.SetActive(true);
        }
    }

    private void ResetAnimation() {
        if (this.highlightImageObj != null) {
            this.highlightImageObj.GetComponent<Animator>().SetTrigger("Reset");
        }
    }

    private void UnHighlight() {
        if (this.highlightImageObj != null) {
            this.highlightImageObj.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the offset from the stored original instead of adding to the current position, so two
    /// Pressed transitions in a row leave the content in the same place.
    /// </summary>
    private void OffsetContent() {
        if (this.buttonContent != null) {
            this.buttonContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(this._originalContentPosition.x + this.contentOffset.x, this._originalContentPosition.y + this.contentOffset.y);
        }
    }

    private void UnOffsetContent() {
        if (this.buttonContent != null) {
            this.buttonContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(this._originalContentPosition.x, this._originalContentPosition.y);
        }
    }

    /// <summary>
    /// Because these drag handlers exist, Unity's event system delivers drags that start on this
    /// button here rather than to a parent drag handler.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {

    }

    public void OnEndDrag(PointerEventData eventData) {

    }

    public void OnBeginDrag(PointerEventData eventData) {

    }
}
