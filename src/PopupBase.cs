/*
 * Base for popups. Each popup gets its own Canvas and GraphicRaycaster so it can draw above other
 * UI and receive clicks. Enabling recentres it, resets its scale and applies the sorting order
 * stored by SetSortingOrder; on the next frame, Update selects firstSelectedButton in the
 * EventSystem. Disabling reports the popup to the MenuHandler found among its parents.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class PopupBase : MonoBehaviour
{
    public GameObject firstSelectedButton;

    protected Canvas _canvas;
    protected int _sortingOrder;
    private MenuHandler _menuHandlerScript;
    private bool _firstFrame;


    /// <summary>
    /// Looks up MenuHandler on first use when Start has not yet cached it.
    /// </summary>
    protected MenuHandler MenuHandlerScript
    {
        get {
            if ( _menuHandlerScript == null ) {
                _menuHandlerScript = GetComponentInParent<MenuHandler>();
            }
            return _menuHandlerScript;
        }
        private set {
            _menuHandlerScript = value;
        }
    }


    protected virtual void Awake ()
    {
        _canvas = gameObject.AddComponent<Canvas>();
        _canvas.sortingLayerName = "UI";
        gameObject.AddComponent<GraphicRaycaster>();
    }


    protected virtual void Start ()
    {
        _menuHandlerScript = GetComponentInParent<MenuHandler>();
    }


    protected virtual void OnEnable ()
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.localPosition = new Vector3( 0, 0, 0 );
        rt.localScale = new Vector3( 1, 1, 1 );

        // A nested canvas needs overrideSorting to use its own sortingOrder. The order is 0 unless
        // SetSortingOrder ran before this enable.
        _canvas.overrideSorting = true;
        _canvas.sortingOrder = _sortingOrder;

        _firstFrame = true;
    }


    protected virtual void OnDisable ()
    {
        // The lazy property, so a popup disabled before Start is still reported.
        if ( MenuHandlerScript != null ) {
            MenuHandlerScript.PopupDismissed( this );
        } else {
            Debug.LogError("PopupBase:OnDisable  _menuHandlerScript was null");
        }
    }


    protected virtual void Update ()
    {
        if ( _firstFrame ) {
            _firstFrame = false;
            OnFirstFrame();
        }
    }


    protected void OnFirstFrame ()
    {
        EventSystem.current.SetSelectedGameObject( firstSelectedButton );
    }


    public virtual void Hide ()
    {
        gameObject.SetActive( false );
    }


    /// <summary>
    /// Takes effect on the next OnEnable, not on a popup that is already shown.
    /// </summary>
    public void SetSortingOrder ( int order )
    {
        _sortingOrder = order;
    }
}
