/*
 * Two-tap quit button for a networked match. The first click arms it: active sprites and a
 * localized quit label appear for activeDuration seconds, after which Update restores the inactive
 * look. A second click while armed tells the opponent this side left, schedules the host or client
 * shutdown, and returns to the previous screen through the parent GameUI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;


public class MultiplayerQuitButton : MonoBehaviour 
{
    public Sprite quitInactiveUp;
    public Sprite quitInactiveDown;
    public Sprite quitActiveUp;
    public Sprite quitActiveDown;
    public Text quitText;
    public Image targetImage;
    public float activeDuration = 2f;

    private bool _isActivated = false;

    private float _timer = 0;


    void Start ()
    {
        SetInactiveSprites();

        quitText.text = string.Empty;
    }


    void Update ()
    {
        if ( _isActivated )
        {
            // Counts down in unscaled time, so the window still expires when the time scale is
            // zero. The reset happens on the first frame after the timer reaches zero or below.
            if ( _timer <= 0 )
            {
                SetInactiveSprites();
                quitText.text = string.Empty;
                _isActivated = false;
            }
            else
            {
                _timer -= Time.unscaledDeltaTime;
            }
        }
    }


    public void OnClick ()
    {
        if ( _isActivated )
        {
            MyNetworkManager.disconnectionInfo.disconnectedMyself = true;

            // The host notifies through an RPC and the client through a command. The stop method
            // is invoked by name on the manager half a second later.
            if ( NetworkServer.active ) {
                SingletonBase<GameManager>.Instance.multiplayerSettings.player.RpcOpponentLeft( false );
                NetworkManager.singleton.Invoke( "StopHost", 0.5f );
            } else if ( NetworkClient.active ) {
                SingletonBase<GameManager>.Instance.multiplayerSettings.player.CmdOpponentLeft( false );
                NetworkManager.singleton.Invoke( "StopClient", 0.5f );
            }

            GetComponentInParent<GameUI>().OnClickBack();
        }
        else
        {
            SetActiveSprites();
            _timer = activeDuration;
            quitText.text = SingletonBase<LocalizationManager>.Instance.GetString( "quit" );
            _isActivated = true;
        }
    }


    void SetInactiveSprites ()
    {
        Button b = gameObject.GetComponent<Button>();
        // SpriteState is a struct, so it is copied, edited and assigned back for the change to
        // take effect.
        SpriteState spriteState = b.spriteState;
        spriteState.pressedSprite = quitInactiveDown;
        b.spriteState = spriteState;
        targetImage.sprite = quitInactiveUp;
    }


    void SetActiveSprites ()
    {
        Button b = gameObject.GetComponent<Button>();
        SpriteState spriteState = b.spriteState;
        spriteState.pressedSprite = quitActiveDown;
        b.spriteState = spriteState;
        targetImage.sprite = quitActiveUp;
    }
}
