/*
 * Runs a round-based arena match: each round it loads a level with its background and foreground,
 * places the camera, counts down sudden death and mission timers, and ends in slow motion before
 * the next round, a retry or the end of the game. Start calls Initialize, then RestartRound, then
 * Pause, so the scene waits frozen at timeScale 0 until StartGame unpauses it. Methods share the
 * cars list, the loaded arena, the round settings, the timers and the roundOver flag. Static
 * events report scores, state changes, cars and timer ticks, and subclasses hook in through
 * virtual methods such as HandleHits, HandleSuddenDeath and UpdatePlayerStatistics.
 */
using System.Collections.Generic;
using Serializer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

public class BaseScene : MonoBehaviour {
    /// <summary>
    /// playerWon is true when the score also ends the round. ItemCollected passes the item count as
    /// score, and a mission timeout passes 0.
    /// </summary>
    public delegate void PlayerScoredEventHandler(int player, int score, bool playerWon);
    /// <summary>
    /// These events are static, so handlers attach to the type rather than to one scene instance.
    /// </summary>
    public static event PlayerScoredEventHandler PlayerScored;

    public delegate void GameStateChangedEventHandler(GameStateEvent gameStateEvent);
    public static event GameStateChangedEventHandler GameStateChanged;

    public delegate void CarAddedEventHandler(CarBehavior car);
    public static event CarAddedEventHandler CarAdded;

    public delegate void CarRemovedEventHandler(CarBehavior car);
    public static event CarRemovedEventHandler CarRemoved;

    /// <summary>
    /// Receives whole seconds, floored. It is raised when the floored value changes and once at the
    /// start of each round.
    /// </summary>
    public delegate void SuddenDeathTimerEventHandler(int secondsLeft);
    public static event SuddenDeathTimerEventHandler SuddenDeathTimerTick;

    /// <summary>
    /// Counts whole seconds left until _missionEndTime. It is raised once at round start and then
    /// on each whole-second change.
    /// </summary>
    public delegate void MissionTimerEventHandler(int secondsLeft);
    public static event MissionTimerEventHandler MissionTimerTick;

    /// <summary>
    /// Cloned at the helmet's position on every HelmetHit.
    /// </summary>
    [HideInInspector]
    public ParticleSystem helmetHitEffect;

    /// <summary>
    /// Set by EndRound and cleared by RestartRound. While it is true the sudden death countdown
    /// stops and a mission timeout cannot end the round a second time.
    /// </summary>
    [HideInInspector]
    public bool roundOver = false;

    /// <summary>
    /// Arena component of the level prefab that LoadLevel instantiates. CleanUpScene destroys it
    /// and sets it to null before the next round.
    /// </summary>
    [HideInInspector]
    public Arena mapScript;

    /// <summary>
    /// Time scale used during slow motion. Initialize turns 0 into 1. EndRound multiplies
    /// newRoundDelay by this value because Invoke counts scaled time. With a delay of 2 and a speed
    /// of 0.25 it waits 0.5 scaled seconds, which is still 2 real seconds.
    /// </summary>
    public float slowmotionSpeed;
    public float newRoundDelay;

    /// <summary>
    /// Set by HelmetHit, read by subclass HandleHits, and cleared in Update right after it. A hit
    /// is therefore only visible for the frame it happened in.
    /// </summary>
    protected bool _helmet1Hit = false;
    protected bool _helmet2Hit = false;
    /// <summary>
    /// AI helmets hit this frame. It is cleared in Update together with the two flags.
    /// </summary>
    protected List<GameObject> _aiHelmetsHit;

    /// <summary>
    /// Cars in spawn order. LoadCar adds to it, and RemoveCar and CleanUpCars take cars out. The
    /// camera framing and the background screen both read it.
    /// </summary>
    public List<CarBehavior> cars { get; private set; }

    protected bool _paused = false;
    /// <summary>
    /// Seconds left before sudden death. HandleSuddenDeath keeps subtracting from it, so it goes
    /// below zero once the time has passed.
    /// </summary>
    protected float _suddenDeathTimer;
    /// <summary>
    /// Scaled seconds since the round started. RestartRound resets it to 0, and Update only
    /// advances it while timeScale is non-zero.
    /// </summary>
    protected float _gameTimer;
    /// <summary>
    /// Stays -1 until StartGame or Retry sets it. EndGame only adds play time when it is 0 or more.
    /// </summary>
    private float _gameStartTime = -1;

    protected ScoreCounter _scoreCounter;
    protected GameManager _gman;
    protected ArenaBackground _arenaBackgroundScript;
    protected GameObject _arenaForeGroundObj;
    protected GameObject _bgScreenObj;
    protected BgScreen _bgScreenScript;
    protected float _originalFixedDeltaTime;

    /// <summary>
    /// Remembers whether the round is in slow motion, so Unpause can bring slow motion back after a
    /// pause instead of resetting to normal speed.
    /// </summary>
    private bool _slowMotionActive = false;

    /// <summary>
    /// Fetched from GameManager on every RestartRound. ItemCollected and Update read it without a
    /// null check, so they rely on a round having started.
    /// </summary>
    protected RoundSettings _roundSettings;
    /// <summary>
    /// Set only when a mission is active at round start. Otherwise these two fields keep their
    /// values from the last round.
    /// </summary>
    protected bool _missionTimerEnabled;
    protected float _missionEndTime;
    /// <summary>
    /// Reset to 0 at round start only inside an active mission.
    /// </summary>
    protected int _itemsCollected;

    /// <summary>
    /// LoadLevel picks this value at random. RestartRound uses it to flip the x of collectables.
    /// </summary>
    public bool LevelMirrored { get; set; }

    protected Camera _levelCamera;

    /// <summary>
    /// Copied from PlayerData each round. RandomCarIdByDifficulty uses it to weight AI car sizes.
    /// </summary>
    protected int _currentGameDifficulty;
    /// <summary>
    /// Camera y for Default camera placement, worked out once in Initialize.
    /// </summary>
    protected float _cameraHeight;



    protected virtual void Awake() {
        // The capacity of 2 is only a starting size. The list grows if more cars are added.
        cars = new List<CarBehavior>(2);

        _aiHelmetsHit = new List<GameObject>();
    }

    protected virtual void Start() {
        // Order matters. Initialize finds the camera and creates the BgScreen that RestartRound
        // positions, and Pause then holds the first round until StartGame.
        Initialize();

        RestartRound();
        Pause();
    }

    protected virtual void OnEnable() {

    }

    protected virtual void OnDisable() {

    }

    /// <summary>
    /// Needs a MainCamera-tagged object with a CameraResizer. The BgScreen made here is kept for
    /// the whole scene, not rebuilt each round.
    /// </summary>
    protected virtual void Initialize() {
        _gman = GameManager.Instance;
        _originalFixedDeltaTime = GlobalConstants.FixedDeltaTime;

        _levelCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        // Puts the camera so that its y plus its orthographic half-height equals half the level
        // height. The top of the view then lines up with that height. With a height of 720 and a
        // target ortho height of 300, the camera y is 60.
        _cameraHeight = GlobalConstants.LevelHeightInPixels / 2f - _levelCamera.GetComponent<CameraResizer>().TargetOrthoHeight();

        // A speed of 0 would freeze time during slow motion and make the new-round delay zero.
        if (slowmotionSpeed == 0)
            slowmotionSpeed = 1;

        _bgScreenObj = (GameObject)Instantiate(Resources.Load("Scene/BgScreen"), Vector3.zero, Quaternion.identity);
        _bgScreenScript = _bgScreenObj.transform.FindChild("BgScreenCamera").GetComponent<BgScreen>();
    }

    /// <summary>
    /// Frames the cars, the ball and any sudden death balls. Horizontally the frame is kept inside
    /// the goals, and at the top it is kept below the ball launcher. Each frame the camera moves 3%
    /// of the way to the frame centre and sizes itself by the same 3% easing. Only football arenas
    /// (with a ScoreCounter) are framed; other levels keep the camera where the round put it.
    /// </summary>
    void UpdateLevelCameraPositionAndZoom() {
        if (_scoreCounter == null) {
            return;
        }

        //remember perceived global min and max dimensions of the arena until next update
        float minx = 1e6f;
        float maxx = -1e6f;
        float maxy = -1e6f;
        float miny = 1e6f;


        //get the min and max perceived dimensions in current frame and store them
        foreach (var car in cars) {
            // Cars are measured by their physics body position, while balls use their transform.
            if (car.Body.position.x < minx) {
                minx = car.Body.position.x;
            }
            if (car.Body.position.x > maxx) {
                maxx = car.Body.position.x;
            }
            if (car.Body.position.y > maxy) {
                maxy = car.Body.position.y;
            }
            if (car.Body.position.y < miny) {
                miny = car.Body.position.y;
            }
        }

        // The ball, and after it the sudden death balls, widen the frame only when a ball exists.
        if (_scoreCounter != null && _scoreCounter.ball != null) {
            if (_scoreCounter.ball.transform.position.x < minx) {
                minx = _scoreCounter.ball.transform.position.x;
            }
            if (_scoreCounter.ball.transform.position.x > maxx) {
                maxx = _scoreCounter.ball.transform.position.x;
            }
            if (_scoreCounter.ball.transform.position.y > maxy) {
                maxy = _scoreCounter.ball.transform.position.y;
            }
            if (_scoreCounter.ball.transform.position.y < miny) {
                miny = _scoreCounter.ball.transform.position.y;
            }


            if (_scoreCounter != null && _scoreCounter.spawnedSuddenDeathBalls != null) {
                for (int i = 0; i < _scoreCounter.spawnedSuddenDeathBalls.Count; i++) {
                    // A destroyed ball stays in the list as null and is skipped.
                    if (_scoreCounter.spawnedSuddenDeathBalls[i] == null) {
                        continue;
                    }
                    if (_scoreCounter.spawnedSuddenDeathBalls[i].transform.position.x < minx) {
                        minx = _scoreCounter.spawnedSuddenDeathBalls[i].transform.position.x;
                    }
                    if (_scoreCounter.spawnedSuddenDeathBalls[i].transform.position.x > maxx) {
                        maxx = _scoreCounter.spawnedSuddenDeathBalls[i].transform.position.x;
                    }
                    if (_scoreCounter.spawnedSuddenDeathBalls[i].transform.position.y > maxy) {
                        maxy = _scoreCounter.spawnedSuddenDeathBalls[i].transform.position.y;
                    }
                    if (_scoreCounter.spawnedSuddenDeathBalls[i].transform.position.y < miny) {
                        miny = _scoreCounter.spawnedSuddenDeathBalls[i].transform.position.y;
                    }
                }
            }
        }



        // A missing goal leaves its x at 0, which then sets the horizontal clamp.
        float blueGoalX = 0;
        if (_scoreCounter.blueGoal != null) {
            blueGoalX = _scoreCounter.blueGoal.transform.position.x;

        }

        float redGoalX = 0;
        if (_scoreCounter.redGoal != null) {
            redGoalX = _scoreCounter.redGoal.transform.position.x;
        }

        float goalPerceivedGap = Mathf.Abs(redGoalX - blueGoalX);

        float numericalAspectRatio = (float)Screen.width / Screen.height;

        // Wider screens keep a larger margin from the goals. 16:9 (about 1.78) gives 200, and 4:3
        // (about 1.33) gives 100. For example, with blueGoalX at -500 and a buffer of 200, minx
        // can go no lower than -300.
        float camMinbuffer = 100;
        if (numericalAspectRatio > 1.5f) {
            camMinbuffer = 200;
        }
        if (minx < blueGoalX + camMinbuffer) {
            minx = blueGoalX + camMinbuffer;
        }
        if (maxx > redGoalX - camMinbuffer) {
            maxx = redGoalX - camMinbuffer;
        }

        float ballLauncherPoint = 0;
        if (_scoreCounter.ballLauncher != null) {
            ballLauncherPoint = _scoreCounter.ballLauncher.transform.position.y;

        }

        // Keeps the top of the frame 30 units below the launcher's y, or below 0 if there is no
        // launcher.
        float camMaxBuffer = 30;
        if (maxy > ballLauncherPoint - camMaxBuffer) {
            maxy = ballLauncherPoint - camMaxBuffer;
        }


        float perceivedCenterX = (maxx + minx) / 2;
        float perceivedCenterY = (maxy + miny) / 2;

        float offsetX = perceivedCenterX - _levelCamera.transform.position.x;
        float offsetY = perceivedCenterY - _levelCamera.transform.position.y;

        // Easing is applied per frame and is not scaled by deltaTime. The fixed +0.5 in y moves
        // the resting point. The camera settles where 0.03 times (centre minus y) equals -0.5,
        // which is about 16.7 units above the frame centre.
        float cameraMoveMultiplier = .03f;
        float cameraCorrectionY = .5f;
        _levelCamera.transform.position = new Vector3(_levelCamera.transform.position.x + cameraMoveMultiplier * offsetX, _levelCamera.transform.position.y + cameraMoveMultiplier * offsetY + cameraCorrectionY, _levelCamera.transform.position.z);


        float zoomMultiplier = .03f;
        // The zoom settles where the size equals (span + 360) / 3. At that size zoomLevel = (span
        // + 360 - 3·size) / 2 becomes zero. A span of 540 settles at an orthographic size of 300.
        float maxOffset = 360 - _levelCamera.orthographicSize;
        float zoomPerceivedValue, zoomLevel;

        // Only the larger of the width and height spans is used, and the screen aspect ratio is
        // ignored.
        if (Mathf.Abs(minx - maxx) > Mathf.Abs(maxy - miny)) {
            zoomPerceivedValue = (Mathf.Abs(minx - maxx) + maxOffset) / 2;
        }
        else {
            zoomPerceivedValue = (Mathf.Abs(maxy - miny) + maxOffset) / 2;
        }

        zoomLevel = zoomPerceivedValue - _levelCamera.orthographicSize;//expands the frame
        _levelCamera.orthographicSize += zoomMultiplier * zoomLevel;//zooms
    }

    protected virtual void Update() {
        // HandleHits must run before the per-frame hit flags are cleared below, or subclasses
        // would never see a hit.
        HandleHits();

        _helmet1Hit = false;
        _helmet2Hit = false;
        _aiHelmetsHit.Clear();
        UpdateLevelCameraPositionAndZoom();
        HandleSuddenDeath();

        // Skipped while paused at timeScale 0. The background screen and mission timer then stand
        // still, but camera framing and HandleSuddenDeath still run.
        if (Time.timeScale != 0) {
            // Dividing by timeScale gives real elapsed time, so background-screen timing keeps
            // real speed in slow motion. For example, 0.004 at scale 0.25 becomes 0.016.
            UpdateBgScreen(Time.deltaTime / Time.timeScale);

            // Comparing floored seconds before and after the step gives one tick per whole second.
            // With an end time of 30, a timer going from 2.98 to 3.01 moves from 27 to 26 and
            // raises tick 26.
            int timeBefore = 0;
            if (_missionTimerEnabled) {
                timeBefore = (int)Mathf.Floor(_missionEndTime - _gameTimer);
            }


            _gameTimer += Time.deltaTime;
            if (_missionTimerEnabled) {
                int timeNow = (int)Mathf.Floor(_missionEndTime - _gameTimer);
                if (timeNow != timeBefore) {
                    MissionTimerTick(timeNow);

                    // At zero, playerToWinByTime picks the result. 1 wins the round for player 1,
                    // and 2 counts a lost round and scores player 2. Any other value ends nothing,
                    // and the ticks go on into negative numbers.
                    if (timeNow <= 0 && !roundOver) {
                        if (_roundSettings.playerToWinByTime == 1) {
                            IncreaseMissionEndCondition(Mission.EndConditionType.WinRounds, 1);
                            PlayerScored(1, 0, true);
                            EndRound(true);
                        }
                        else if (_roundSettings.playerToWinByTime == 2) {
                            IncreaseMissionEndCondition(Mission.EndConditionType.LoseRounds, 1);
                            PlayerScored(2, 0, true);
                            EndRound(true);
                        }
                    }
                }
            }


        }
    }

    /// <summary>
    /// Returns null in football modes, when sudden death is off or when the round is over.
    /// Otherwise it returns what the arena spawned this frame, so overrides can act on it.
    /// </summary>
    protected virtual List<SuddenDeathType> HandleSuddenDeath() {
        if (GameManager.Instance.matchSettings.gameMode == GameMode.Football) {
            return null;
        }
        if (GameManager.Instance.matchSettings.gameMode == GameMode.Multiplayer &&
            GameManager.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football) {
            return null;
        }

        List<SuddenDeathType> spawnedSuddenDeathTypes = null;

        if (_roundSettings != null && _roundSettings.suddenDeathEnabled) {
            // Sudden death is skipped only when the GameManager debug flag is set and the build is
            // a debug build.
            if (!_gman.suddenDeathDisabledInDebug || !Debug.isDebugBuild) {
                if (!roundOver) {
                    int secondsBefore = (int)Mathf.Floor(_suddenDeathTimer);

                    _suddenDeathTimer -= Time.deltaTime;

                    int secondsNow = (int)Mathf.Floor(_suddenDeathTimer);
                    if (secondsNow != secondsBefore && SuddenDeathTimerTick != null) {
                        SuddenDeathTimerTick(secondsNow);
                    }

                    // Called every frame with the time left. Arena decides from this value what to
                    // spawn.
                    spawnedSuddenDeathTypes = mapScript.TryActivateSuddenDeath(_suddenDeathTimer);
                }
            }
        }

        return spawnedSuddenDeathTypes;
    }

    /// <summary>
    /// Only players 1 and 2 set a flag. The effect is spawned for any player number, and AI helmets
    /// are also kept in the list.
    /// </summary>
    public virtual void HelmetHit(int player, bool ai, GameObject helmet) {
        Instantiate(helmetHitEffect, helmet.transform.position, Quaternion.identity);

        if (player == 1) {
            _helmet1Hit = true;
        } else if (player == 2) {
            _helmet2Hit = true;
        }

        if (ai) {
            _aiHelmetsHit.Add(helmet);
        }
    }

    /// <summary>
    /// Items are counted even when the round is not won by collecting. With itemsToCollect at 5,
    /// items 1 to 4 report progress (playerWon false) and the 5th ends the round as game over.
    /// </summary>
    public void ItemCollected(GameObject item) {
        _itemsCollected++;

        if (_roundSettings.winByCollectingItems && _roundSettings.itemsToCollect <= _itemsCollected) {
            IncreaseMissionEndCondition(Mission.EndConditionType.WinRounds, 1);
            PlayerScored(1, _itemsCollected, true);
            EndRound(true);
        } else if (_roundSettings.winByCollectingItems) {
            PlayerScored(1, _itemsCollected, false);
        }
    }

    public void PlayReplay() {
        AnalyticsController.Event("Replay Selected", new[] { "Game" });
        GameManager.Instance.EveryplayManager.PlayLastRecording();
    }

    /// <summary>
    /// Player 1's car only counts as played when a specific car was chosen, because 0 means random.
    /// The recording starts after unpausing, and only outside demo mode.
    /// </summary>
    public void StartGame() {
        Debug.Log("Game started");
        OnGameStateChanged(GameStateEvent.GameStarted);
        _gameStartTime = Time.time;

        if (_gman.matchSettings.p1Car != 0) {
            Statistics stat = _gman.PlayerData.statistics;
            if (stat != null) {
                stat.IncreasePlayTimesToCar(_gman.matchSettings.p1Car);
                _gman.SaveGame();
            }
        }
        Unpause();

        if (!_gman.matchSettings.demoMode) {
            GameManager.Instance.EveryplayManager.StartRecording();
        }
    }

    public void Pause() {
        _paused = true;
        // timeScale 0 stops the timer block in Update and physics steps. HandleSuddenDeath still
        // subtracts deltaTime, which is 0 then.
        Time.timeScale = 0;
        if (!_gman.matchSettings.demoMode) {
            GameManager.Instance.EveryplayManager.PauseRecording(true);
        }


        // Sound effects are only muted, and later unmuted, when the player has them turned on.
        if (PlayerPrefs.GetInt("SoundFXEnabled") == 1) {
            AudioManager.Instance.MuteFX();
        }
    }

    public void Unpause() {
        _paused = false;
        // Puts back slow motion or normal speed depending on the state before the pause, since
        // Pause set timeScale to 0.
        if (_slowMotionActive) {
            StartSlowMotion();
        } else {
            StopSlowMotion();
        }
        if (!_gman.matchSettings.demoMode) {
            GameManager.Instance.EveryplayManager.PauseRecording(false);
        }

        if (PlayerPrefs.GetInt("SoundFXEnabled") == 1) {
            AudioManager.Instance.UnMuteFX();
        }
    }

    /// <summary>
    /// EndRound calls this method by name through Invoke, so renaming it breaks the retry after a
    /// failed mission.
    /// </summary>
    public virtual void Retry() {
        if (_gman.matchSettings.p1Car != 0) {
            Statistics stat = _gman.PlayerData.statistics;
            if (stat != null) {
                stat.IncreasePlayTimesToCar(_gman.matchSettings.p1Car);
                _gman.SaveGame();
            }
        }

        // The old recording is stopped here. RestartRound starts a new one outside demo mode.
        GameManager.Instance.EveryplayManager.StopRecording();
        OnGameStateChanged(GameStateEvent.GameStarted);
        _gameStartTime = Time.time;
        RestartRound();
        if (_paused) {
            Unpause();
        }

        if (_gman.matchSettings.gameMode == GameMode.Football) {
            // Random.Range with ints leaves out the upper bound, so the helmets are 940 to 965.
            // They are set after RestartRound has already run.
            int randomHelmet1 = UnityEngine.Random.Range(940, 966);
            int randomHelmet2 = UnityEngine.Random.Range(940, 966);

            _gman.matchSettings.p1Helmet = randomHelmet1;
            _gman.matchSettings.p2Helmet = randomHelmet2;


            if (_gman.matchSettings.p2AIOn) {
                AnalyticsController.Event("Game Started", new[] { "Game", "Football" });
            }
            else {
                AnalyticsController.Event("Game Started", new[] { "Game", "Football 2P" });
            }
        }

        // Football scores are reset on every retry, in any game mode.
        _gman.footballScore1 = 0;
        _gman.footballScore2 = 0;
    }

    public virtual void Back() {
        GameManager.Instance.EveryplayManager.StopRecording();
        // timeScale and fixedDeltaTime are global in Unity and carry over to the next scene, so
        // they are reset before leaving.
        StopSlowMotion();
        SceneManager.LoadScene("Menu");
        GameManager.Instance.activeScene = Scenes.Menu;
    }

    public void OnClickWinPrizesSlider() {
        AnalyticsController.Event("Win Prizes Selected", new string[] { "Game" });

        //always go to the casino after the player clicks 'enter slot machine'
        GameManager g = GameManager.Instance;
        // Puts Main and then Casino in GameManager's menu order before the Menu scene loads.
        g.initialMenuOrder.Clear();
        g.initialMenuOrder.Add(Menus.Main);
        g.initialMenuOrder.Add(Menus.Casino);

        StopSlowMotion();
        SceneManager.LoadScene("Menu");
        GameManager.Instance.activeScene = Scenes.Menu;
    }

    /// <summary>
    /// The On* helpers raise their event only when a handler is attached.
    /// </summary>
    protected void OnPlayerScored(int player, int score, bool playerWon) {
        if (PlayerScored != null)
            PlayerScored(player, score, playerWon);
    }

    protected void OnGameStateChanged(GameStateEvent gameStateEvent) {
        if (GameStateChanged != null) {
            GameStateChanged(gameStateEvent);
        }
    }

    protected void OnCarAdded(CarBehavior car) {
        if (CarAdded != null) {
            CarAdded(car);
        }
    }

    protected void OnCarRemoved(CarBehavior car) {
        if (CarRemoved != null) {
            CarRemoved(car);
        }
    }

    protected void OnSuddenDeathTimerTick(int secondsLeft) {
        if (SuddenDeathTimerTick != null) {
            SuddenDeathTimerTick(secondsLeft);
        }
    }

    protected void OnMissionTimerTick(int secondsLeft) {
        if (MissionTimerTick != null) {
            MissionTimerTick(secondsLeft);
        }
    }

    /// <summary>
    /// Returns the id of the arena actually loaded, which differs from levelId when 0 asked for a
    /// random level.
    /// </summary>
    protected virtual int LoadLevel(int levelId) {
        Arena arena = GetLevelByID(levelId);
        string filename = "Level" + arena.id;

        //if the level can be mirrored, decide it at random
        if (arena.mirroringType != LevelMirroringType.Nonmirrorable) {
            // Mirrorable levels are mirrored half the time, non-mirrorable ones never.
            LevelMirrored = UnityEngine.Random.value < 0.5f; //note that custom mirroring is still decided randomly, since it is only used in arcade mode
        } else {
            LevelMirrored = false;
        }

        // Only Manual mirroring loads a separate mirrored prefab, and not in multiplayer. Other
        // mirrorable types load the normal prefab and only set the flag.
        if (arena.mirroringType == LevelMirroringType.Manual && LevelMirrored) {
            if (GameManager.Instance.matchSettings.gameMode != GameMode.Multiplayer) {
                var level = (GameObject)Instantiate(Resources.Load("Levels Mirrored/" + filename + "Mirrored"),
                    new Vector3(0, 0, 0), Quaternion.identity);

                mapScript = level.GetComponent<Arena>();
            }
            else {
                //in multiplayer the levels are never flipped manually
                var level = (GameObject)Instantiate(Resources.Load("Levels/" + filename),
                    new Vector3(0, 0, 0), Quaternion.identity);

                mapScript = level.GetComponent<Arena>();
            }
        } else {
            var level = (GameObject)Instantiate(Resources.Load("Levels/" + filename),
                new Vector3(0, 0, 0), Quaternion.identity);

            mapScript = level.GetComponent<Arena>();
        }

        // Null on levels without a ScoreCounter, which turns off camera framing. The old arena was
        // deactivated in CleanUpScene, so it cannot be found here.
        _scoreCounter = FindObjectOfType<ScoreCounter>();
        
        return arena.id;
    }

    protected Arena GetLevelByID(int levelId) {
        Arena arena = null;

        // 0 means a random level taken from GetAvailableLevels. levelId is then reused as the
        // index, so the log prints the index and not the id.
        if (levelId == 0) {
            var openLevelIds = GetAvailableLevels();
            levelId = UnityEngine.Random.Range(0, openLevelIds.Length); //this is now a random index
            arena = _gman.GetLevel(openLevelIds[levelId]);

            Debug.Log("Random level: " + levelId);
        } else {
            // Scans every level, and the last one with a matching id wins.
            for (int i = 0; i < StaticDataObjects.Levels.Length; i++) {
                if (StaticDataObjects.Levels[i].id == levelId)
                    arena = StaticDataObjects.Levels[i];
            }
        }

        // Tells GameManager which level is active before returning it.
        _gman.SetActiveLevel(arena.id);

        return arena;
    }

    protected virtual int[] GetAvailableLevels() {
        List<int> availableModeLevelIds = new List<int>();

        // In Koth mode, open levels not marked allowedInKothMode are left out. The order follows
        // openLevelIds.
        bool kothMode = GameManager.Instance.matchSettings.gameMode == GameMode.Koth;
        foreach (var id in _gman.PlayerData.openLevelIds) {
            if (kothMode && !GameManager.Instance.GetLevel(id).allowedInKothMode) {
                continue;
            }

            availableModeLevelIds.Add(id);

        }

        int[] openLevelArray = new int[availableModeLevelIds.Count];
        availableModeLevelIds.CopyTo(openLevelArray);

        return openLevelArray;
    }

    protected virtual ArenaBackground LoadLevelBackground(Arena arena) {
        GameObject arenaBg = null;
        // Themes not listed fall back to the default background.
        switch (arena.theme) {
            case LevelTheme.Default:
                arenaBg = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackground"), Vector3.zero, Quaternion.identity);
                break;
            case LevelTheme.Halloween:
                arenaBg = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackgroundHalloween"), Vector3.zero, Quaternion.identity);
                break;
            case LevelTheme.Winter:
                arenaBg = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackgroundWinter"), Vector3.zero, Quaternion.identity);
                break;
            case LevelTheme.Motordrome:
                arenaBg = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackgroundMotordrome"), Vector3.zero, Quaternion.identity);
                break;
            case LevelTheme.Dinosaurs:
                arenaBg = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackgroundDinosaurs"), Vector3.zero, Quaternion.identity);
                break;
            case LevelTheme.Football:
                arenaBg = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackgroundFootball"), Vector3.zero, Quaternion.identity);
                break;
            default:
                arenaBg = (GameObject)Instantiate(Resources.Load("Scene/ArenaBackground"), Vector3.zero, Quaternion.identity);
                break;
        }

        return arenaBg.GetComponent<ArenaBackground>();
    }

    /// <summary>
    /// Only Halloween creates a foreground. Other themes leave _arenaForeGroundObj as CleanUpScene
    /// left it.
    /// </summary>
    void LoadLevelForeground(Arena arena) {
        switch (arena.theme) {
            default:
                break;
            case LevelTheme.Halloween:
                _arenaForeGroundObj = (GameObject)Instantiate(Resources.Load("Scene/ArenaForegroundHalloween"), Vector3.zero, Quaternion.identity);
                break;
            case LevelTheme.Winter:
                break;
        }
    }

    protected virtual CarBehavior LoadCar(int carID, int helmetID, int player, bool ai, Vector3 spawnPosition) {
        // Overload for non-multiplayer cars, which passes a null Multiplayer.
        return LoadCar(carID, helmetID, player, ai, spawnPosition, null);
    }

    protected virtual CarBehavior LoadCar(int carID, int helmetID, int player, bool ai, Vector3 spawnPosition, Multiplayer multiplayer) {
        if (carID == 0) {
            // && binds tighter than ||, so a random car by difficulty is picked when player 2 is
            // AI or when in demo mode. Any other carID 0 picks from the player's open cars.
            if (player == 2 && _gman.matchSettings != null && _gman.matchSettings.p2AIOn ||
                _gman.matchSettings != null && _gman.matchSettings.demoMode) {
                carID = RandomCarIdByDifficulty();
            } else {
                //random from open car ids
                SerializableSet<int> openCarSet = GameManager.Instance.PlayerData.openCarIds;

                int[] openCarArray = new int[openCarSet.Count];
                openCarSet.CopyTo(openCarArray);
                carID = this.GetRandomCarFromPool(openCarArray);
            }
        }

        string carFileName = "Car" + carID;
        var car = (GameObject)Instantiate(Resources.Load("Cars/" + carFileName), spawnPosition, Quaternion.identity);
        CarBehavior carBehavior = car.GetComponent<CarBehavior>();

        // A helmetID of -1 becomes the car's default helmet, and any other value, 0 included, is
        // passed to InitCar unchanged.
        if (helmetID == 0) {
        } else if (helmetID == -1) {
            helmetID = carBehavior.defaultHelmet;
        }

        carBehavior.InitCar(player, helmetID, ai, multiplayer);

        // The car is listed and announced only after InitCar, so CarAdded handlers see a set-up
        // car.
        cars.Add(carBehavior);
        OnCarAdded(carBehavior);

        // GameManager tracks the active car only for players 1 and 2.
        if (player == 1) {
            _gman.SetActiveP1Car(carID);
        } else if (player == 2) {
            _gman.SetActiveP2Car(carID);
        }

        return carBehavior;
    }

    /// <summary>
    /// Picks again until the car is not unlocked by a daily challenge.
    /// </summary>
    protected int GetRandomCarFromPool(int[] pool) {
        var index = UnityEngine.Random.Range(0, pool.Length);
        var car = _gman.GetCar(pool[index]);
        
        while (car.unlockedBy == CarUnlockType.DailyChallenge) {
            index = UnityEngine.Random.Range(0, pool.Length);
            car = _gman.GetCar(pool[index]);
        }
        return car.id;
    }

    protected int RandomCarIdByDifficulty() {
        // This local list hides the cars field and holds every car that is not a daily challenge
        // car, sorted by size.
        var cars = new List<CarBehavior>();
        foreach (CarBehavior car in StaticDataObjects.Cars) {
            if (car.unlockedBy == CarUnlockType.DailyChallenge) {
                continue;
            }

            cars.Add(car);
        }

        cars.Sort((a, b) => a.size.CompareTo(b.size));

        //define a function that we'll use to compute the corresponding weights
        System.Func<int, float> weigh;

        // Demo mode always uses level 6. Levels 1 to 7 favour small cars more and more weakly, 8
        // is uniform, and 9 and 10 favour large ones. At level 1, sizes 1 and 3 weigh 8.33 and
        // 3.125, so the small car wins about 73%. At level 10, sizes 4 and 6 weigh 7 and 9.
        int referenceLevel = _gman.matchSettings.demoMode ? 6 : _currentGameDifficulty;

        switch (referenceLevel) {
            case 1:
                weigh = size => 10 / (size + 0.2f);
                break;
            case 2:
                weigh = size => 10 / (size + 0.4f);
                break;
            case 3:
                weigh = size => 10 / (size + 0.5f);
                break;
            case 4:
                weigh = size => 10 / (size + 1f);
                break;
            case 5:
                weigh = size => 10 / (size + 2f);
                break;
            case 6:
                weigh = size => 10 / (size + 3f);
                break;
            case 7:
                weigh = size => 10 / (size + 5f);
                break;
            case 8:
                weigh = size => 1;
                break;
            case 9:
                weigh = size => 6 + size;
                break;
            case 10:
                weigh = size => 3 + size;
                break;
            default:
                weigh = size => 10 / (size + 0.2f);
                break;
        }

        float totalWeight = 0;
        foreach (var car in cars) {
            totalWeight += weigh(car.size);
        }

        // A float Random.Range can return the maximum. Because the check is <=, a mark equal to
        // totalWeight still picks the last car.
        float mark = UnityEngine.Random.Range(0, totalWeight);
        
        // Walks the running total and returns the first car whose total reaches the mark.
        float limit = 0;
        foreach (var car in cars) {
            limit += weigh(car.size);

            if (mark <= limit) {
                return car.id;
            }
        }

        //This should never happen
        Debug.LogError("Error in choosing random car by game difficulty");

        return 0;
    }

    protected virtual void RemoveCar(GameObject car, float delay) {
        // The car leaves the list and CarRemoved fires at once, so the camera stops tracking it
        // while it fades. The object itself is destroyed 0.7 seconds later.
        CarBehavior carBehavior = car.GetComponent<CarBehavior>();
        carBehavior.FadeOut(0.4f, 0.3f);
        cars.Remove(carBehavior);
        OnCarRemoved(carBehavior);

        Destroy(car, 0.7f);
    }

    /// <summary>
    /// Player 1's helmet is followed if that car exists, and otherwise the whole scene is shown.
    /// </summary>
    protected void EndRound(bool gameOver) {
        roundOver = true;

        var playerToFollowByCamera = GetCarByTeam(1);
        if (playerToFollowByCamera != null) {
            _bgScreenScript.FollowTransform(playerToFollowByCamera.Helmet.transform);
        } else {
            _bgScreenScript.ViewWholeScene();
        }

        OnGameStateChanged(GameStateEvent.RoundEnded);
        StartSlowMotion();


        // A failed active mission always leads to Retry after the delay. If not, a game-over round
        // ends the game at once and any other round restarts after the delay.
        if (gameOver) {
            if (_gman.currentMission != null && _gman.currentMission.active && _gman.currentMission.Failed()) {
                Invoke("Retry", newRoundDelay * slowmotionSpeed);
            } else {
                EndGame();
            }
        } else {
            if (_gman.currentMission != null && _gman.currentMission.active && _gman.currentMission.Failed()) {
                Invoke("Retry", newRoundDelay * slowmotionSpeed);
            } else {
                Invoke("RestartRound", newRoundDelay * slowmotionSpeed);
            }
        }

        // Plays one of the three crowd cheers.
        AudioManager.Instance.PlayRandomFXOneShot(new[] { "crowd_cheer", "crowd_cheer2", "crowd_cheer3" });
    }

    /// <summary>
    /// Does nothing unless there is an active mission.
    /// </summary>
    protected void ResetMission() {
        if (_gman.currentMission == null || !_gman.currentMission.active)
            return;

        _gman.currentMission.Reset();
    }

    protected virtual void RestartRound() {
        Debug.Log("Restart Round");

        // The old level is cleared before anything new is made, so FindObjectOfType in LoadLevel
        // finds only the new arena.
        CleanUpScene();

        roundOver = false;
        // Makes UpdateBgScreen try playing the last recording once.
        _viewRecording = true;
        _gameTimer = 0;

        OnGameStateChanged(GameStateEvent.RoundStarted);

        StopSlowMotion();

        _currentGameDifficulty = _gman.PlayerData.gameDifficulty;

        if (!_gman.matchSettings.demoMode) {
            GameManager.Instance.EveryplayManager.StartRecording();
        }
        _roundSettings = _gman.GetCurrentRoundSettings();

        GameObject[] collectableObjects = null;
        //variables that will be involved in the conditions below
        if (_gman.currentMission != null && _gman.currentMission.active) {
            var mission = _gman.currentMission;
            var settings = _gman.matchSettings;

            settings.gameMode = mission.gameMode;

            //reset creates a koth match and leaves the other gamemodes unaffected
			if (mission.gameMode == GameMode.Koth) {
                mission.Reset();
            }

            _itemsCollected = 0;
            // Ordered pools for player 2 start again from the first entry each round.
            mission.p2PoolIndex = 0;
            //choose random, or set to 0 if pool empty
            int randomLevelPoolIndex = 0;
            if (mission.levelPool == null || mission.levelPool.Count == 0) {
                settings.level = 0;
            }
            else {
                randomLevelPoolIndex = UnityEngine.Random.Range(0, mission.levelPool.Count);
                settings.level = (int)mission.levelPool[randomLevelPoolIndex];
            }

            if (mission.carPoolP1 == null || mission.carPoolP1.Count == 0) {
                settings.p1Car = 0;
            }
            else {
                settings.p1Car = (int)mission.carPoolP1[UnityEngine.Random.Range(0, mission.carPoolP1.Count)];
            }

            if (mission.carPoolP2 == null || mission.carPoolP2.Count == 0) {
                settings.p2Car = 0;
            }
            //these special cases are handled in MissionBehavior
            else if (mission.summonP2CarsAndHelmetsInOrder && mission.carPoolP2 != null && mission.carPoolP2.Count > 0) {
                settings.p2Car = (int)mission.carPoolP2[mission.p2PoolIndex];
            }
            else {
                settings.p2Car = (int)mission.carPoolP2[UnityEngine.Random.Range(0, mission.carPoolP2.Count)];
            }

            if (mission.helmetPoolP1 != null && mission.helmetPoolP1.Count > 0) {
                settings.p1Helmet = (int)mission.helmetPoolP1[UnityEngine.Random.Range(0, mission.helmetPoolP1.Count)];
            }
            else {
                settings.p1Helmet = 0;
            }

            if (mission.helmetPoolP2 != null && mission.helmetPoolP2.Count > 0) {
                if (mission.summonP2CarsAndHelmetsInOrder) {
                    settings.p2Helmet = (int)mission.helmetPoolP2[mission.p2PoolIndex];
                }
                else {
                    settings.p2Helmet = (int)mission.helmetPoolP2[UnityEngine.Random.Range(0, mission.helmetPoolP2.Count)];
                }
            }
            else {
                settings.p2Helmet = 0;
            }

            _missionTimerEnabled = _roundSettings.winByTime;
            _missionEndTime = _roundSettings.winTime;
            if (_missionTimerEnabled) {
                if (MissionTimerTick != null) {
                    MissionTimerTick((int)_missionEndTime);
                }
            }

            if (mission.roundSettingsOverride != null) {
                if (mission.roundSettingsOverride.headLightsOn) {
                    Instantiate(Resources.Load("Effects/BeamOfLight"), Vector3.zero, Quaternion.identity);
                }
            }

            //should we load item layouts on the level?
            if (mission.collectableLayouts != null && mission.collectableLayouts.Length > 0) {
				
				//if there are more layouts available, select the fitting layout to current round index in the level pool
                int layoutIndex = Mathf.Min(randomLevelPoolIndex, mission.collectableLayouts.Length - 1);
                // Only the layout's child positions are used. Each child becomes one collectable,
                // and the layout object is then destroyed.
                GameObject layout = (GameObject)Instantiate(Resources.Load("SceneObjects/ObjectLayouts/" + mission.collectableLayouts[layoutIndex]), Vector3.zero, Quaternion.identity);
                Object collectableObject = Resources.Load("Level Items/" + mission.collectableObject);
                
                collectableObjects = new GameObject[layout.transform.childCount];
                int j = 0;
                foreach (Transform t in layout.transform) {
                    var go = (GameObject)Instantiate(collectableObject, t.position, Quaternion.identity);
                    collectableObjects[j] = go;
                    j++;

                }
                Destroy(layout); //Destroy Layout Itself

                if(mission.collectablesSpawnInOrder)
                    gameObject.AddComponent<CollectableHandler>().collectables = collectableObjects;
            }
        }

        //spawn the level and use it in the round

        //check for manual mirroring happens in loadlevel
        LoadLevel(_gman.matchSettings.level);

        _arenaBackgroundScript = LoadLevelBackground(mapScript);
        // The shared background screen moves to the place the new background asks for.
        _bgScreenObj.transform.position = _arenaBackgroundScript.GetScreenPosition();

        LoadLevelForeground(mapScript);

        AudioManager.Instance.SetEffectFloat("ambientVol", 0);

        // Sudden death time is taken in this order of priority: debug override, round override,
        // arena override, then the GameManager default.
        if (_gman.overrideSuddenDeathTimeInDebug && Debug.isDebugBuild) {
            _suddenDeathTimer = _gman.suddenDeathTime;
        } else if (_roundSettings.overrideSuddenDeathTime) {
            _suddenDeathTimer = _roundSettings.suddenDeathTime;
        } else if (mapScript.overrideSuddenDeathTime) {
            _suddenDeathTimer = mapScript.suddenDeathTime;
        } else {
            _suddenDeathTimer = _gman.suddenDeathTime;
        }

        if (SuddenDeathTimerTick != null) {
            SuddenDeathTimerTick((int)_suddenDeathTimer);
        }


        if (collectableObjects != null) {
            // Collectables are parented to the arena so CleanUpScene removes them with it. In
            // mirrored levels their x is negated.
            foreach (var obj in collectableObjects) {
                if (obj == null)
                    continue;
                obj.transform.parent = mapScript.gameObject.transform;

                if (LevelMirrored) {
                    obj.transform.position = new Vector3(-obj.transform.position.x, obj.transform.position.y, obj.transform.position.z);
                }
            }
        }

        // CleanUpScene's Destroy only takes effect at the end of the frame. Detaching now keeps
        // the camera from being destroyed with an old arena it was attached to.
        _levelCamera.transform.parent = null;

        //if the level defines custom camera position it stays where it is in other scenarios it is positioned following the logics below
        if (mapScript.cameraPosition == LevelCameraPosition.Default) {
            _levelCamera.transform.position = new Vector3(0, _cameraHeight, -10);
        } else if (mapScript.cameraPosition == LevelCameraPosition.Motordrome) {
            _levelCamera.transform.position = new Vector3(0, -_cameraHeight * 0.33f, -10);
        }

        _levelCamera.transform.rotation = Quaternion.identity;

        //...using localPosition to make sure we don't have a zero displaced camera in case we attach it to a spinning object
        if (_roundSettings.anchorCameraToRotatingLevel) {
            Transform dromeContainer = null;
            foreach (Transform level_piece in mapScript.transform) {
                if (level_piece.name == "DromeParts") {
                    dromeContainer = level_piece;
                    break;
                }
            }

            _levelCamera.transform.parent = dromeContainer;
            _levelCamera.transform.localPosition = new Vector3(0, 0, -10);
        }
    }

    protected virtual void EndGame() {
        // Play time is the elapsed Time.time turned into hours. For example, 1800 seconds adds
        // 0.5.
        OnGameStateChanged(GameStateEvent.GameEnded);
        // Online matches never call StartGame and are not counted; Time.time stands still while paused.
        if (_gameStartTime >= 0 && !_gman.matchSettings.demoMode) {
            _gman.PlayerData.statistics.TotalPlayTimeHours += (Time.time - _gameStartTime) / 3600f;
        }
        // Hook for subclasses after play time has been added.
        UpdatePlayerStatistics();

        Debug.Log("Game ended!");
    }

    /// <summary>
    /// Removes the cars, the arena, the background and the foreground. The camera and the
    /// background screen stay. Destroy takes effect at the end of the frame, so the arena and the
    /// background are switched off first, out of reach of the next round's FindObjectOfType.
    /// </summary>
    void CleanUpScene() {
        CleanUpCars();
        if (mapScript != null) {
            mapScript.gameObject.SetActive(false);
            Destroy(mapScript.gameObject);
            mapScript = null;
        }
        if (_arenaBackgroundScript != null) {
            _arenaBackgroundScript.gameObject.SetActive(false);
            Destroy(_arenaBackgroundScript.gameObject);
            _arenaBackgroundScript = null;
        }
        if (_arenaForeGroundObj != null) {
            Destroy(_arenaForeGroundObj);
            _arenaForeGroundObj = null;
        }
    }

    protected virtual void CleanUpCars() {
        // Destroys every car and clears the list without raising CarRemoved.
        foreach (CarBehavior car in cars) {
            Destroy(car.gameObject);
        }

        cars.Clear();
    }

    /// <summary>
    /// Set on every RestartRound and used up on the next UpdateBgScreen.
    /// </summary>
    private bool _viewRecording = true;
    /// <summary>
    /// Real seconds left before the background screen moves to its next view.
    /// </summary>
    private float _timeUntilCameraTargetChange;
    /// <summary>
    /// Position in the view cycle. It is increased before the wrap, so the first change after 0
    /// goes to 1.
    /// </summary>
    private int _cameraTarget;
    private GameObject _cameraTarget1;
    private GameObject _cameraTarget2;

    private void UpdateBgScreen(float dt) {
        // When a recording can be shown, it plays and the current view is held for the length of
        // the recording.
        if (_viewRecording) {
            if (_bgScreenScript.CanShowRecording()) {
                _bgScreenScript.StartPlayback();

                _timeUntilCameraTargetChange = _bgScreenScript.GetRecordingDuration();
                Debug.Log("Playing recorded footage for " + _timeUntilCameraTargetChange + " Seconds");
            }

            _viewRecording = false;
        }


        if (cars.Count == 0) {
            return;
        }

        CarBehavior carInSky = null;
        Vector3 bestPlayerPos = Vector3.zero;

        // The highest helmet is chosen. Starting from zero means helmets at y 0 or below are never
        // picked.
        foreach (CarBehavior car in cars) {
            if (car.Helmet != null) {
                if (car.Helmet.position.y > bestPlayerPos.y) {
                    bestPlayerPos = car.Helmet.position;
                    carInSky = car;
                }
            }
        }

        // A helmet above half the level height is followed. The 1-second hold is renewed every
        // frame while it stays up there.
        if (bestPlayerPos.y > GlobalConstants.LevelHeightInPixels / 2) {
            //follow the player

            Debug.Log("Car outside of the screen. Giving focus.");
            _hasPriorityTarget = true;
            _timeUntilCameraTargetChange = 1;
            _bgScreenScript.FollowTransform(carInSky.Helmet.transform);
        }

        _timeUntilCameraTargetChange -= dt;


        if (_timeUntilCameraTargetChange <= 0) {
            // Views change every 3 real seconds.
            _timeUntilCameraTargetChange = 3;

            _cameraTarget++;
            // Football switches between the whole scene and the ball. Other modes go through the
            // whole scene, team 1's helmet and team 2's helmet.
            if (GameManager.Instance.matchSettings.gameMode == GameMode.Football) {
                if (_scoreCounter == null) {
                    _scoreCounter = FindObjectOfType<ScoreCounter>();
                }

                if (_cameraTarget > 1) {
                    _cameraTarget = 0;
                }

                if (_cameraTarget == 0) {
                    _bgScreenScript.ViewWholeScene();
                } else if (_cameraTarget == 1) {
                    if (_scoreCounter != null) {
                        GameObject ball = _scoreCounter.ball;
                        if (ball != null) {
                            _bgScreenScript.FollowTransform(ball.transform);
                        }
                    }
                }
            } else {
                if (_cameraTarget > 2) {
                    _cameraTarget = 0;
                }



                if (_cameraTarget == 0) {
                    _bgScreenScript.ViewWholeScene();
                } else if (_cameraTarget == 1) {
                    CarBehavior car1 = GetCarByTeam(1);
                    if (car1 != null) {
                        _bgScreenScript.FollowTransform(car1.Helmet.transform);
                    }
                } else if (_cameraTarget == 2) {
                    CarBehavior car2 = GetCarByTeam(2);
                    if (car2 != null) {
                        _bgScreenScript.FollowTransform(car2.Helmet.transform);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first car whose player matches, or null if there is none.
    /// </summary>
    private CarBehavior GetCarByTeam(int team) {
        foreach (CarBehavior car in cars) {
            if (car.GetPlayer() == team) {
                return car;
            }
        }

        return null;
    }

    private bool _hasPriorityTarget;

    private void StartSlowMotion() {
        _slowMotionActive = true;
        Time.timeScale = slowmotionSpeed;
        // Dividing by 1/speed is the same as multiplying by speed, so the number of physics steps
        // per real second stays the same. With a base of 0.02 and a speed of 0.25 the step is
        // 0.005 scaled seconds, which is still 0.02 real seconds.
        Time.fixedDeltaTime = GlobalConstants.FixedDeltaTime / (1 / slowmotionSpeed);
    }

    private void StopSlowMotion() {
        _slowMotionActive = false;
        Time.timeScale = 1;
        // Restores the step from GlobalConstants, not from _originalFixedDeltaTime.
        Time.fixedDeltaTime = GlobalConstants.FixedDeltaTime;
    }

    /// <summary>
    /// Hook called at the start of Update, while this frame's hit flags are still set.
    /// </summary>
    protected virtual void HandleHits() {

    }

    protected virtual void UpdatePlayerStatistics() { }

    /// <summary>
    /// Only affects the daily sports challenge, and only while the player is not waiting for a new
    /// level. The current mission is left unchanged.
    /// </summary>
    public void IncreaseMissionEndCondition(Mission.EndConditionType type, int amount) {
        GameManager g = GameManager.Instance;
        if (g.PlayerData.dailySportsChallenge != null && !g.PlayerData.waitingForNewLevel) {
            g.PlayerData.dailySportsChallenge.IncreaseConditionTypeBy(type, amount);
        }
    }

    //for setting a variable to a specific value
    public void SetMissionEndConditionUpTo(Mission.EndConditionType type, int amount) {
        // Applies to the active mission and to the current daily challenge, each on its own check.
        GameManager g = GameManager.Instance;
        if (g.currentMission != null && g.currentMission.active) {
            g.currentMission.SetConditionTypeUpTo(type, amount);
        }

        if (g.CurrentDailyChallenge != null) {
            g.CurrentDailyChallenge.SetConditionTypeUpTo(type, amount);
        }
    }

}
