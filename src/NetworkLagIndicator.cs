/*
 * Shows a lag icon while MyNetworkManager reports network problems, switching it only when that
 * flag changes. A coroutine started in each OnEnable and stopped in OnDisable alternates the icon
 * between two sprites every 40 frames, counting frames only while the icon is shown.
 */
using System.Collections;
using UnityEngine;

using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

using UI = UnityEngine.UI;


public class NetworkLagIndicator : MonoBehaviour
{
    public GameObject lagIndicatorImageObj = null;
    public Sprite lagIndicatorImage1 = null;
    public Sprite lagIndicatorImage2 = null;

    private MyNetworkManager myNetworkManager;
    private UI.Image _image;
    
    private Coroutine _spriteSwitchRoutine;

    /// <summary>
    /// Mirrors the icon's active state so that Update touches the icon only when the state changes.
    /// </summary>
    private bool _showingLagIndicator;

    #region MonoBehaviour_methods

    void Start()
    {
        myNetworkManager = NetworkManager.singleton as MyNetworkManager;
        _image = lagIndicatorImageObj.GetComponent<UI.Image>();
    }

    void OnEnable()
    {
        lagIndicatorImageObj.SetActive(false);
        _showingLagIndicator = false;
        _spriteSwitchRoutine = StartCoroutine(SwitchSpriteEveryNFrames(40));
    }

    void OnDisable()
    {
        StopCoroutine(_spriteSwitchRoutine);
    }

    void Update()
    {
        if(myNetworkManager.NetworkProblemsDetected && !_showingLagIndicator)
        {
            lagIndicatorImageObj.SetActive(true);
            _showingLagIndicator = true;
        }
        else if(!myNetworkManager.NetworkProblemsDetected && _showingLagIndicator)
        {
            lagIndicatorImageObj.SetActive(false);
            _showingLagIndicator = false;
        }
    }
    #endregion



    private IEnumerator SwitchSpriteEveryNFrames(int n)
    {
        int frameCount = 0;
        while( true )
        {
            yield return null;
            // The count is not reset when the icon hides, so a shown icon resumes from where it
            // stopped.
            if( _showingLagIndicator ) frameCount++;

            if ( frameCount >= n )
            {
                frameCount = 0;
                // Any sprite other than the first, including none, is replaced by the first.
                if ( _image.sprite == lagIndicatorImage1 )
                {
                    _image.sprite = lagIndicatorImage2;
                }
                else
                {
                    _image.sprite = lagIndicatorImage1;
                }
            }
        }
    }
}
