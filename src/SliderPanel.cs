/*
 * Lays out and animates result bars on a canvas. Start disables the replay button when Everyplay
 * is off, computes six vertical slot positions from the canvas height and hides every bar. Callers
 * queue SlideAction coroutines through RunSlideAction. Each action waits its delay, places its
 * bar, keeps it invisible for a frame, fires an animator trigger and then shows it. When a round
 * starts, HideBars cancels any actions still waiting and deactivates all five bars. Update keeps
 * the ad button in step with whether an ad was watched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SliderPanel : MonoBehaviour
{
    public class Animations
    {
        /// <summary>
        /// Animator trigger names passed to SlideAction.
        /// </summary>
        public static string slideInFromLeft = "SlideInFromLeft";
        public static string slideInFromRight = "SlideInFromRight";
    }

    public class SlideAction
    {
        private GameObject target;
        private string animation;
        private float delay;
        private Vector3 position;

        /// <summary>
        /// Checked only after the delay, so Cancel stops an action that is still waiting but has no
        /// effect once it has started.
        /// </summary>
        private bool canceled;

        public SlideAction(Slider target, string animation, float delay, Vector3 position)
        {
            this.target = target.gameObject;
            this.animation = animation;
            this.delay = delay;
            this.position = position;

            HasStarted = false;
            canceled = false;
        }

        public bool HasStarted { get; private set; }

        public IEnumerator Run()
        {
            yield return new WaitForSeconds(delay);

            if (!canceled)
            {
                HasStarted = true;

                var canvasGroup = target.GetComponent<CanvasGroup>();

                // The bar is activated and moved to its slot with alpha 0, so it is not seen there
                // before the animation trigger is processed.
                target.SetActive(true);

                target.GetComponent<RectTransform>().anchoredPosition = position;
                canvasGroup.alpha = 0;

                // The end-of-frame wait and the extra frame after the trigger let the animator
                // take over before alpha returns to 1.
                yield return new WaitForEndOfFrame();

                target.GetComponent<Animator>().SetTrigger(animation);

                yield return null;

                canvasGroup.alpha = 1;
            }
        }

        public void Cancel()
        {
            canceled = true;
        }
    }

    public GameObject canvasObj;
    public Slider winPrizesBar;
    public Slider watchAdBar;
    public Slider viewReplayBar;
    public Slider scoreBar;
    public Slider missionCompleteBar;

    /// <summary>
    /// Built in Awake from three of the five bars.
    /// </summary>
    private Slider[] bars;

    /// <summary>
    /// Hidden from the inspector because Start overwrites them from the canvas height.
    /// </summary>
    [HideInInspector]
    public Vector3 position0;
    [HideInInspector]
    public Vector3 position1;
    [HideInInspector]
    public Vector3 position2;
    [HideInInspector]
    public Vector3 position3;
    [HideInInspector]
    public Vector3 position4;
    [HideInInspector]
    public Vector3 position5;

    public Button watchAdButton;
    public Image watchAdImage;

    public Sprite watchAdImageDisabled;
    public Sprite watchAdImageEnabled;

    public Button viewReplayButton;

    /// <summary>
    /// Actions started since the last HideBars, kept so the ones still waiting can be cancelled.
    /// </summary>
    List<SlideAction> actions;


    void Awake()
    {
        actions = new List<SlideAction>(3);

        bars = new Slider[] { viewReplayBar, winPrizesBar, missionCompleteBar };
    }

    void Start()
    {
        Debug.Log("Everyplay banner: gotVideo = " + GameManager.Instance.EveryplayManager.GotVideo + " IsEnabled = " + GameManager.Instance.EveryplayManager.IsEnabled);

        if (GameManager.Instance.EveryplayManager.IsEnabled)
        {
            // Check if Everyplay is enabled
            viewReplayButton.interactable = true;
        }
        else
        {
            viewReplayButton.interactable = false;
        }

        float height = canvasObj.GetComponent<RectTransform>().sizeDelta.y;

        // Slots span 35% to 90% of the canvas height, split into thirds. With height 1000: min
        // 350, max 900, bar height 183.33, position1 350, position3 533.33, position5 716.67,
        // position2 441.67, position4 625, and position0 350 - 91.67*1.5 = 212.5.
        float minYPos = height*0.35f;
        float maxYPos = height*0.9f;

        float barHeight = (maxYPos - minYPos)/3.0f;

        position1 = new Vector2(0, minYPos); // Lowest Slot
        position3 = new Vector2(0, minYPos + barHeight); // Middle Slot
        position5 = new Vector2(0, minYPos + barHeight * 2); // Highest Slot
        position2 = position1 + ((position3 - position1) / 2); // In between lowest & middle
        position4 = position3 + ((position5 - position3) / 2); // In between middle & highest
        position0 = new Vector2(0, minYPos - ((position2.y - position1.y) * 1.5f)); // Below the lowest

        // The panel starts with every bar inactive.
        HideBars ();
    }

    void OnEnable()
    {
        BaseScene.GameStateChanged += GameStateChanged;
    }

    void OnDisable()
    {
        BaseScene.GameStateChanged -= GameStateChanged;
    }

    public void Update()
    {
        // Checked every frame, so the button follows the flag without any event.
        if (GameManager.Instance.adWatched)
        {
            watchAdButton.interactable = false;
            watchAdImage.sprite = watchAdImageDisabled;
        }
        else
        {
            watchAdButton.interactable = true;
            watchAdImage.sprite = watchAdImageEnabled;
        }
    }

    public void RunSlideAction(SlideAction slideAction)
    {
        actions.Add(slideAction);


        StartCoroutine(slideAction.Run());
    }

    private void HideBars()
    {
        foreach (SlideAction action in actions)
        {
            if (!action.HasStarted)
            {
                action.Cancel();
            }
        }

        // Cleared after cancelling, so the list holds only actions run after this call.
        actions.Clear();

        winPrizesBar.gameObject.SetActive(false);
        watchAdBar.gameObject.SetActive(false);
        viewReplayBar.gameObject.SetActive(false);
        scoreBar.gameObject.SetActive(false);
        missionCompleteBar.gameObject.SetActive(false);
    }

    private void GameStateChanged(GameStateEvent gameStateEvent)
    {
        switch (gameStateEvent)
        {
            // Only the start of a round hides the bars; the other states leave them as they are.
            case GameStateEvent.RoundStarted:
                HideBars();
                break;
            case GameStateEvent.RoundEnded:
                break;
            case GameStateEvent.GameStarted:
                break;
            case GameStateEvent.GameEnded:
                break;
        }
    }
}
