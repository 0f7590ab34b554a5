/*
 * Configurable popup whose text, image, button callbacks and display time are staged by Init and
 * applied to its child objects when the object is enabled. Init must come before activation:
 * without it OnEnable and OnDisable return at once and skip the PopupBase logic. OnDisable clears
 * the staged content, removes button listeners and resets the initialized flag, so every showing
 * needs a fresh Init. A positive display time makes the popup hide itself after that many seconds
 * and ignore Hide until then. An optional curve drives the content's scale while it is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;



[RequireComponent(typeof(Animator))]
public class Popup : PopupBase
{
    public delegate void BtnDelegate();

    public GameObject titleObj;
    public GameObject descriptionObj;
    public GameObject extraText1;
    public GameObject extraText2;
    public GameObject extraText3;
    public GameObject imageObj;
    public GameObject image2Obj;
    public GameObject button1Obj;
    public GameObject button2Obj;
    public GameObject content;
    public bool useScaleAnimation;
    public AnimationCurve scaleCurve;
    public float scaleSpeed;

    /// <summary>
    /// Position along scaleCurve, advanced by scaleSpeed per second and reset to 0 on each enable.
    /// </summary>
    private float _timer;
    private string _title;
    private string _description;
    private string _extraText1;
    private string _extraText2;
    private string _extraText3;
    private Sprite _sprite;
    private Vector2 _imageScale;
    private float _timeToShow;
    private bool _timedPopup;
    private BtnDelegate _btn1Delegate;
    private BtnDelegate _btn2Delegate;
    private Animator _myAnimator;
    private bool _initialized = false;


    protected override void Awake()
    {
        base.Awake();
        _myAnimator = GetComponent<Animator>();
    }


    /// <summary>
    /// Evaluates scaleCurve at the accumulated timer each frame. With scaleSpeed 2, curve time 1 is
    /// reached after half a second; later values follow the curve's wrap mode.
    /// </summary>
    protected override void Update()
    {
        if ( useScaleAnimation ) {
            _timer += Time.deltaTime * scaleSpeed;
            float sc = scaleCurve.Evaluate(_timer);
            content.transform.localScale = new Vector3( sc, sc, 1 );
        }
    }

    protected override void OnEnable()
    {
        if ( !_initialized ) {
            return;
        }
        base.OnEnable();

        if ( titleObj != null ) {
            titleObj.GetComponent<Text>().text = _title;
        }

        if ( descriptionObj != null ) {
            descriptionObj.GetComponent<Text>().text = _description;
        }

        if ( extraText1 != null ) {
            extraText1.GetComponent<Text>().text = _extraText1;
        }

        if ( extraText2 != null ) {
            extraText2.GetComponent<Text>().text = _extraText2;
        }

        if ( extraText3 != null ) {
            extraText3.GetComponent<Text>().text = _extraText3;
        }

        if ( titleObj != null ) {
            titleObj.GetComponent<Text>().text = _title;
        }

        if ( imageObj != null ) {
            Image img = imageObj.GetComponent<Image>();

            // Without a staged sprite the image keeps its current one but is still resized below.
            if ( _sprite != null ) {
                img.sprite = _sprite;
            }

            // we want to get the new actual size of our new sprite from the image, and then
            // adjust our scale parameters(by using sizeDelta)
            img.SetNativeSize();
            
            Debug.Log("image native size set " + img.GetComponent<RectTransform>().rect.size);
            
            // get the true width and height...
            Vector2 trueSize = img.GetComponent<RectTransform>().rect.size;
            
            // Sizes the image to its native size times _imageScale. For a 200 by 100 sprite and a
            // scale of (0.5, 2), the size becomes 100 by 200.
            imageObj.GetComponent<RectTransform>().sizeDelta = new Vector2( trueSize.x * _imageScale.x, trueSize.y * _imageScale.y );
        }

        if ( button1Obj != null ) {
            Button b = button1Obj.GetComponent<Button>();
            b.onClick.AddListener( () => {
                if ( _btn1Delegate != null ) {
                    _btn1Delegate();
                }
            });
        }

        if ( button2Obj != null ) {
            Button b = button2Obj.GetComponent<Button>();
            b.onClick.AddListener( () => {
                if ( _btn2Delegate != null ) {
                    _btn2Delegate();
                }
            });
        }

        // Init's default of -1, or any value up to zero, leaves the popup shown until it is
        // hidden.
        if ( _timeToShow > 0 ) {
            _timedPopup = true;
            StartCoroutine( ShowForLimitedTimeRoutine() );
        } 

        _timer = 0;
    }


    protected override void OnDisable ()
    {
        if ( !_initialized ) {
            return;
        }

        base.OnDisable();

        // Clearing the delegates and listeners stops callbacks from one showing firing in the
        // next.
        _btn1Delegate = null;
        _btn2Delegate = null;

        if ( button1Obj != null ) {
            Button b = button1Obj.GetComponent<Button>();
            b.onClick.RemoveAllListeners();
        }

        if ( button2Obj != null ) {
            Button b = button2Obj.GetComponent<Button>();
            b.onClick.RemoveAllListeners();
        }

        _title = null;
        _description = null;
        _extraText1 = null;
        _extraText2 = null;
        _extraText3 = null;
        _sprite = null;
        _initialized = false;
        _timedPopup = false;
    }


    /// <summary>
    /// Stages content for the next enable. OnEnable reads these values only when the object becomes
    /// active, so call this while the popup is inactive.
    /// </summary>
    public void Init ( string title = "", string description = "", string extraText1 = "", string extraText2 = "", string extraText3 = "", 
                       Sprite image = null, Vector2 imageScale = new Vector2 (), BtnDelegate btn1Del = null, BtnDelegate btn2Del = null, float timeToShow = -1 )
    {
        _title = title;
        _description = description;
        _extraText1 = extraText1;
        _extraText2 = extraText2;
        _extraText3 = extraText3;
        _btn1Delegate = btn1Del;
        _btn2Delegate = btn2Del;
        _sprite = image;
        _timeToShow = timeToShow;
        _imageScale = imageScale;

        // A zero scale, which the default parameter also gives, is treated as no scaling.
        if ( _imageScale.Equals( default(Vector2) ) ) {
            _imageScale = Vector2.one;
        }

        _initialized = true;
    }


    public override void Hide ()
    {
        // While a timed popup is shown, Hide does nothing and the coroutine deactivates the popup
        // instead.
        if ( _timedPopup ) {
            return;
        }

        base.Hide();
    }


    /// <summary>
    /// SpriteState is a struct, so it is copied, edited and assigned back. up becomes the resting
    /// sprite and down the pressed one.
    /// </summary>
    public void SetButtonImage ( GameObject buttonObj, Sprite up, Sprite down )
    {
        Button b = buttonObj.GetComponent<Button>();
        SpriteState spriteState = b.spriteState;
        spriteState.pressedSprite = down;
        b.spriteState = spriteState;

        buttonObj.GetComponent<Image>().sprite = up;
    }


    public void OnButton1Click ()
    {
        if ( _btn1Delegate != null ) {
            _btn1Delegate();
        }
    }


    public void OnButton2Click ()
    {
        if ( _btn2Delegate != null ) {
            _btn2Delegate();
        }
    }


    private IEnumerator ShowForLimitedTimeRoutine ()
    {
        // WaitForSeconds uses scaled time, so a time scale of zero holds the popup open.
        yield return new WaitForSeconds( _timeToShow );

        gameObject.SetActive( false );
    }
}
