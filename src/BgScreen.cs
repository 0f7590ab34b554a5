using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the arena's background screen, either following one transform close up or showing the
/// whole scene, and records every second frame into tiles of recordTexture for replay.
/// </summary>
public class BgScreen : MonoBehaviour {

    private const int _bgScreenWidth = 118;
    private const int _bgScreenHeight = 50;
    /// <summary>
    /// 15 x 20 tiles give the 300 frame slots used as the wrap limit in RecordFrame and
    /// PlayRecordedFrame; changing these without that limit breaks the wrap.
    /// </summary>
    private const int _recordingWidth = 15;
    private const int _recordingHeight = 20;
    
    public Camera screenCamera;
    public Camera recordCamera;
    
    public Transform bgScreenQuad;
    public float closeUpCameraSize;
    public float farAwayCameraSize;
    public float replayCameraSize;

    //buffers which hold the rendered image from one frame until the next, because camera.targetTexture is a handle and only filled at the end of the camera's update
    //this limits us to only record every two frames
    public RenderTexture bufferRtx1;
    public RenderTexture bufferRtx2;

    public RenderTexture recordTexture;
    
    private Transform _cameraTransform;
    private Transform _recordCameraTransform;
    private Transform _transformToFollow;
    private bool _following;
    private bool _playback;
    private int _playbackHead;          //frame to be rendered next (for replay)
    private int _recordedFramesPlayed;  //decides when to stop playback (never play back same frame twice)
    private bool _recordingAlreadyViewed;    //controls whether replay button is shown in victory screen    
    
    private int _recordingHead;         //frame to be recorded into, moves to left one, then down one, then left one, ..
    private bool _recordingFull;        //allows playback before the whole recording is full
    private int _recordedFrameCount;

    private bool _previousFrameSkipped; //capture on every second frame, due to framebuffer only being copied from upon camera update

    private GameObject _recordQuad;     
    public Material recordScreenMaterial;
    private Material _recordQuadMaterial; 
    private Texture2D _recordQuadTexture2D;
    private Vector3 _recordQuadPos,  
                    _recordQuadLowerRight;

    private GameObject _canvas;
    public GameObject canvasPrefab;

    void Awake() {
        _cameraTransform = transform;
        
        //record texture is inside recordQuad
        _recordQuadPos = new Vector3(0, -2000f, 0);
        // Lower right corner used as the origin when playing back tiles, 826 units right and 500
        // down from the quad centre.
        _recordQuadLowerRight = new Vector3(_recordQuadPos.x + 826, _recordQuadPos.y -500, 0);
        _recordQuad = GameObject.CreatePrimitive(PrimitiveType.Quad);
        //record quad is hidden behind the wall (in 'x')
        _recordQuad.transform.localScale = new Vector3(1770f, 1000f, 1f);
        _recordQuad.transform.position = _recordQuadPos;
        // Turned 180 degrees so the playback camera, also turned 180 degrees in StartPlayback,
        // faces its front.
        _recordQuad.transform.eulerAngles = new Vector3(0, 180f, 0);
        _recordQuad.GetComponent<Renderer>().sharedMaterial = recordScreenMaterial;
        _recordQuadMaterial = _recordQuad.GetComponent<Renderer>().sharedMaterial;
        _recordQuadMaterial.SetTexture("_MainTex", recordTexture); 
        
        

        //record camera: setup to center on the background screen when rendering to the recordRenderTexture
        recordCamera.targetTexture = recordTexture;
        recordCamera.orthographicSize = 500;
        _recordCameraTransform = recordCamera.transform;
    }

    void Start() {
        GetCanvas();
        ViewWholeScene();
    }

    void OnPreRender() {
        // While paused, skipping here also freezes the record/skip alternation, so recording
        // resumes on the same parity.
        if (Time.timeScale == 0) {
            return;
        }
        
        //follow object and rendering position update
        if (_following) {
            //null obj ref exceptions
            if (_transformToFollow == null) {
                _following = false;
                ViewWholeScene();
            } else {
                _cameraTransform.position = new Vector3(_transformToFollow.position.x, _transformToFollow.position.y ,_cameraTransform.position.z);
            }
        }

        //every second frame is skipped, to solve the issue of updating framebuffer
        if (_playback) {

            //record camera not rendering, replay from recorded texture
            if (_previousFrameSkipped) {
                // Playback advances only on every second frame, so a recording plays at the same
                // rate it was captured.
                PlayRecordedFrame();
                _previousFrameSkipped = false;
            } else {
                _previousFrameSkipped = true;
            }

        } else if (_previousFrameSkipped) {
            //record camera rendering
            screenCamera.targetTexture = bufferRtx1;
            // Records into the tile only on frames where bufferRtx1 is the target, so the previous
            // frame's image is already filled.
            RecordFrame();
            _previousFrameSkipped = false;
        } else {
            //skip frame, so that framebuffer gets update in first camera render -- unfortunately this limits us to recording every second frame. :(
            screenCamera.targetTexture = bufferRtx2;
            _previousFrameSkipped = true;
        }
    }


    public void FollowTransform(Transform t) {
        Debug.Log("BgScreen FollowTransform");

        _transformToFollow = t;
        screenCamera.orthographicSize = closeUpCameraSize;
        _following = true;
        // Switching view ends any replay and clears the recording, so a new one starts from tile
        // 0.
        StopPlayback();
        
        
    }
    public void ViewWholeScene() {
        Debug.Log("BgScreen ViewWholeScene");
        screenCamera.orthographicSize = farAwayCameraSize;
        _cameraTransform.position = new Vector3(0, 0, _cameraTransform.position.z);
        _following = false;
        StopPlayback();
    }

    public void StartPlayback() {
        if (!GetCanvas().activeSelf) {
            GetCanvas().SetActive(true);
        }

        _playback = true;
        _recordedFramesPlayed = 0;
        _recordingAlreadyViewed = true;
        
        _following = false;

        //3d rotation of this camera
        _cameraTransform.eulerAngles = new Vector3(0, 180, 0);
        _cameraTransform.position = new Vector3(_cameraTransform.position.x, _cameraTransform.position.y, 10);
        // Playback never records, so one buffer is enough here.
        screenCamera.targetTexture = bufferRtx1;  //no split frames required for playback

        //recordings from the end of the recording, not the beginning
        if (!_recordingFull) {
            _playbackHead = 0;
        } else {
            // Once the ring has wrapped, the oldest frame sits in the tile the head writes next;
            // e.g. head 42 means playback starts at tile 42.
            _playbackHead = _recordingHead;
            if (_playbackHead >= 300) {
                _playbackHead = 0;
            }
        }
        screenCamera.orthographicSize = replayCameraSize;
    }

    public bool CanShowRecording() {
        //has not yet been played back, therefore show
        if (!_recordingAlreadyViewed) {
            return true;
        }
        return false;
    }

    public float GetRecordingDuration() {
        int targetFrameRate = (Application.targetFrameRate > 0) ? Application.targetFrameRate : 60;        //if not set, assume 60
        // Integer division: 150 frames at 60 fps give 150 / 30 = 5 seconds, and any remainder is
        // dropped.
        return _recordedFrameCount / (targetFrameRate / 2);     //runs at half speed
    }

    private void StopPlayback() {
        if (_playback) {
            Debug.Log("Stopping playback");

            _playback = false;
            // Clears the recording only when leaving playback, so switching views without a replay
            // keeps recording into the ring.
            _recordedFrameCount = 0;
            _recordingHead = 0;
            _recordingFull = false;     
            _recordingAlreadyViewed = false;     
            
            _cameraTransform.eulerAngles = new Vector3(0, 0, 0);
            _cameraTransform.position = new Vector3(_cameraTransform.position.x, _cameraTransform.position.y, -10);
        }        
    }

    private void PlayRecordedFrame() {
        //record head is at the top left, moves right first, then left boarder, then one space down ...
        int frameX = _playbackHead % _recordingWidth;
        int frameY = _playbackHead / _recordingWidth;

        //_recordQuadLowerRight -- where to start with the top left frame from, accounting for half frame height
        float frameToBufferXOffset = _recordQuadLowerRight.x - (frameX * _bgScreenWidth);
        float frameToBufferYOffset = _recordQuadLowerRight.y + (frameY * _bgScreenHeight) + (_bgScreenHeight / 2f);

        _cameraTransform.position = new Vector3(frameToBufferXOffset, frameToBufferYOffset, _cameraTransform.position.z);
        _playbackHead++;
        _recordedFramesPlayed++;

        //loop around (although current settings will not reach the right end of the quad.
        if (_playbackHead >= 300) {
            _playbackHead = 0;
        }

        //last frame recorded has been reached, go back to idle camera position
        if (_recordedFramesPlayed >= _recordedFrameCount) { 
            ViewWholeScene();
        }


    }

    private void RecordFrame() {
        //record head is at the top left, moves right first, then left boarder, then one space down ...
        int frameX = _recordingHead % _recordingWidth;
        int frameY = _recordingHead / _recordingWidth; 
        SetRecordCameraPosition(frameX, frameY);
        _recordingHead++;

        //loop around
        if (_recordingHead >= 300) {
            _recordingHead = 0;
            // After 300 frames the head wraps and overwrites the oldest tile.
            _recordingFull = true;
        }
        if (_recordedFrameCount < 300) {
           _recordedFrameCount++; 
        }
        

    }

    private void SetRecordCameraPosition(int frameX, int frameY) {
        // Each tile is one screen size, 118 x 50; frame 0 is centred half a tile in from the
        // record camera's corner.
        float frameToBufferXOffset = (bgScreenQuad.position.x + recordCamera.pixelRect.width/2) - (frameX * _bgScreenWidth) - (_bgScreenWidth/2);
        float frameToBufferYOffset = (bgScreenQuad.position.y + recordCamera.pixelRect.height/2) - (frameY* _bgScreenHeight) - (_bgScreenHeight/2);

        _recordCameraTransform.position = new Vector3(frameToBufferXOffset, frameToBufferYOffset, _recordCameraTransform.position.z);
    }

    private GameObject GetCanvas() {
        // A canvas whose parent is gone is replaced, so it is rebuilt and reattached to the arena
        // screen.
        if (_canvas == null || (_canvas.transform.parent == null)) {

            if (_canvas != null) {
                Destroy(_canvas.gameObject);
                _canvas = null;
            }

            //create new one
            _canvas = Instantiate(canvasPrefab); //canvas found in here

            //attach to arena
            ArenaBackground arena = FindObjectOfType<ArenaBackground>();
            // An online match has no arena until its players are in: the canvas then stays
            // detached, so the next call rebuilds it.
            if (arena == null) return _canvas;
            _canvas.transform.SetParent(arena.screenPlaceHolder.transform.parent);
            _canvas.transform.position = arena.GetScreenPosition();
            _canvas.transform.localScale = new Vector3(_bgScreenWidth, _bgScreenHeight, 1);
        }
        
        return _canvas;
    }
}
