/*
 * Animates the bobblehead that delivers promotions. AppearAnimation asks PromotionManager to pick
 * the next item and, if one exists, FixedUpdate swings body and hand from their start angles to
 * their end angles over appearTime. ShowBubble then records and hands the item to the bubble, and
 * a looping wobble begins. Hide closes the bubble and plays the swing backwards, deactivating the
 * object at the end; HeadTouched kicks the head rigidbody.
 */
using UnityEngine;
using System;

public class BobbleheadController : MonoBehaviour 
{

    public float rotation;

    public GameObject rotationPoint;
    public GameObject handRotationPoint;
    public GameObject torso;
    public Rigidbody2D head;
    public BobbleheadBubble bubble;

    public AnimationCurve easingCurve;
    public AnimationCurve wobbleCurve;
    /// <summary>
    /// Counts down from appearTime; above 0 means a swing is in progress.
    /// </summary>
    private float _timer = 0;

    public float appearTime = 0.4f;
    public float wobbleTime = 1.0f;
    public float wobbleAngle = 10f;
    
    /// <summary>
    /// -1 means no wobble; 0 or more is the elapsed time within the current wobble cycle.
    /// </summary>
    private float _wobbleTimer = -1;

    private float _startRotation = -60;
    private float _endRotation;

    private float _handStartRotation = 90;
    private float _handEndRotation;

    /// <summary>
    /// True while appearing, false while disappearing.
    /// </summary>
    private bool _direction = true;

    /// <summary>
    /// Starts true, so Hide does nothing until an AppearAnimation has found an item.
    /// </summary>
    private bool _hidden = true;

    /// <summary>
    /// The menus open on a new Menu scene after every match, so each return to the menus may bring
    /// the next promotion.
    /// </summary>
    void Start()
    {
        AppearAnimation();
	}

    public void AppearAnimation()
    {
        // Must run before the availability check, since it clears and recomputes the next item.
        SingletonBase<GameManager>.Instance.PromotionManager.SetupNextPromotionItem();
        
		if (SingletonBase<GameManager>.Instance.PromotionManager.IsNextPromotionItemAvailable()) 
		{
            _timer = appearTime;
			_hidden = false;

            _direction = true;
            rotationPoint.transform.localEulerAngles = new Vector3(0, 0, _startRotation);
            handRotationPoint.transform.localEulerAngles = new Vector3(0, 0, _handStartRotation);
		
			this.gameObject.SetActive (true);
		}
    }

    public void DisappearAnimation()
    {
        _timer = appearTime;
        _direction = false;
        
        // Stops the wobble so it does not overwrite the reverse swing angles.
        _wobbleTimer = -1;
    }


    void FixedUpdate()
    {
        if (_timer > 0)
        {
            _timer -= Time.fixedDeltaTime;

            if (_timer <= 0)
            {
                // The pose below is still computed this step with rPer 1, so the final angles are
                // exact.
                _timer = 0;
                if (_direction)
                {
                    //Show up animation is over
                    ShowBubble();

                    _wobbleTimer = 0;
                }
                else
                {
                    //Show off animation is over
                    this.gameObject.SetActive(false);
                }
            }

            //calculate percentage
            float rPer = 1 - _timer / appearTime;
            // Example: appearTime 0.4 and _timer 0.1 give 0.75 before easing; if the end angle is
            // 0, an eased 0.75 puts the body at -60 + 0.75 × 60 = -15.
            rPer = easingCurve.Evaluate(rPer);
            if (_direction)
            {
                rotationPoint.transform.localEulerAngles = new Vector3(0, 0, _startRotation + rPer * (_endRotation - _startRotation));
                handRotationPoint.transform.localEulerAngles = new Vector3(0, 0, _handStartRotation + rPer * (_handEndRotation - _handStartRotation));
            }
            else
            {
                // The reverse swing goes from the end angles back to the start angles.
                rotationPoint.transform.localEulerAngles = new Vector3(0, 0, _endRotation + rPer * (_startRotation - _endRotation));
                handRotationPoint.transform.localEulerAngles = new Vector3(0, 0, _handEndRotation + rPer * (_handStartRotation - _handEndRotation));
            }
        }


        // Runs after the swing block each step, so its angles win. Body and hand move in opposite
        // directions around their end angles: with wobbleAngle 10 the body goes from end - 5 to
        // end + 5 as the curve goes from 0 to 1.
        if (_wobbleTimer >= 0)
        {
            _wobbleTimer += Time.fixedDeltaTime;
            if (_wobbleTimer >= wobbleTime)
            {
                _wobbleTimer -= wobbleTime;
            }
            float wPer = _wobbleTimer / wobbleTime;
            wPer = wobbleCurve.Evaluate(wPer);
            rotationPoint.transform.localEulerAngles = new Vector3(0, 0, _endRotation - wobbleAngle * 0.5f + wPer * (wobbleAngle));
            handRotationPoint.transform.localEulerAngles = new Vector3(0, 0, _handEndRotation + wobbleAngle * 0.5f - wPer * (wobbleAngle));
        }

    }

    private void ShowBubble()
    {
        if (SingletonBase<GameManager>.Instance.PromotionManager.IsNextPromotionItemAvailable())
        {
            // GetNextPromotionItem records the view and saves before the bubble is filled;
            // consuming afterwards means a second ShowBubble finds nothing.
            Utils.PromotionItem item = SingletonBase<GameManager>.Instance.PromotionManager.GetNextPromotionItem();
            bubble.Refresh(item);
            SingletonBase<GameManager>.Instance.PromotionManager.ConsumeNextPromotionItem();
        }
    }

	public void Hide(){
		if (_hidden) {
			return;
		}
		bubble.Hide ();
		DisappearAnimation ();
		_hidden = true;
	}

    public void HeadTouched()
	{
        float forcePower = 15;
        // Angle between -0.5π and -0.2π radians, pointing downward; at -0.5π the impulse is (0,
        // -15).
        float direction = UnityEngine.Random.Range(-0.5f * Mathf.PI, -0.2f * Mathf.PI);
        Vector2 force = new Vector2(forcePower * Mathf.Cos(direction), forcePower * Mathf.Sin(direction));
        head.AddForce(force, ForceMode2D.Impulse);
    }

	public void DismissSelected()
	{
		// The same flag enables the bubble's dismiss button.
		if (bubble.item.dismissable) {
			Hide ();
		}
	}
}
