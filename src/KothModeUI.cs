/*
 * Runs the single-player score HUD and the end-of-game panels. PlayerScored keeps _currentScore
 * for player 1 and shows it plainly, or as "collected/target" in item-collecting missions.
 * GameStarted loads the stored high score for the map, and RoundEnded and GameEnded compare the
 * two to choose the final label, the slider bars and whether to save a new high score. GameStarted
 * must come before the end events, otherwise the comparison runs against a high score of 0. Start
 * sets the localization and scene references that the GameStarted and end branches rely on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class KothModeUI : MonoBehaviour
{
    // public instance variables
    public GameObject sliderPanel;
    public GameObject levelName;
    public GameObject score;
    public GameObject highScore;
    public GameObject finalScore;
    public GameObject highScoreBase;

    /// <summary>
    /// Set in Start, so any handler that reads it must run after Start.
    /// </summary>
    private LocalizationManager lman;

    // instance variables
    private Text _levelNameLabel;
    private Text _scoreLabel;
    private Text _highScoreLabel;
    private Text _finalScoreLabel;
    
    private SliderPanel _sliderPanelScript;
    private BaseScene _sceneScript;

    /// <summary>
    /// Loaded at GameStarted and zero until then.
    /// </summary>
    private int _currentHighScore;
    /// <summary>
    /// The latest player-1 score, reset to zero at each round start.
    /// </summary>
    private int _currentScore;

    private GameManager _gman;

    // MonoBehavior's methods (incl. events)
	private void OnEnable () 
    {
        BaseScene.PlayerScored += PlayerScored;
        BaseScene.GameStateChanged += GameStateChanged;
    }

    private void OnDisable()
    {
        BaseScene.PlayerScored -= PlayerScored;
        BaseScene.GameStateChanged -= GameStateChanged;
    }

	private void Awake () 
    {
        _levelNameLabel = levelName.GetComponent<Text>();
        _scoreLabel = score.GetComponent<Text>();
        _highScoreLabel = highScore.GetComponent<Text>();
        _finalScoreLabel = finalScore.GetComponent<Text>();
        // Read in Awake: the first round starts before Start runs.
        _gman = SingletonBase<GameManager>.Instance;

        // The final-score label stays hidden until a round ends.
        finalScore.SetActive(false);
	}

    private void Start()
    {
        lman = SingletonBase<LocalizationManager>.Instance;

        _sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
        _sliderPanelScript = sliderPanel.GetComponent<SliderPanel>();

        // The level or mission name is shown only after the game ends.
        levelName.SetActive(false);

        // The mission and its round override are null-checked before winByCollectingItems is read.
        // Any missing piece means plain scoring with the high-score box. With itemsToCollect 3,
        // the label starts as "0/3".
        if (!(_gman.currentMission != null &&
              _gman.currentMission.roundSettingsOverride != null &&
              _gman.currentMission.roundSettingsOverride.winByCollectingItems))
        {
            _scoreLabel.text = "0";
            highScoreBase.SetActive(true);
        }
        else
        {
            highScoreBase.SetActive(false);
            _scoreLabel.text = "0/" + _gman.currentMission.roundSettingsOverride.itemsToCollect;
        }
    }

    private void GameStateChanged( GameStateEvent gameStateEvent )
    {
        switch (gameStateEvent)
        {
            case GameStateEvent.RoundStarted:
                // This case touches only fields set in Awake, so it works even before Start has
                // run.
                _currentScore = 0;
                score.SetActive(true);
                // A zero score in the scored format: "0/3" in an item-collecting mission.
                PlayerScored(1, 0, false);
                break;

            case GameStateEvent.RoundEnded:
                // Label priority is a completed active mission, then a new high score, then the
                // score itself, which gets a different color when it is 0.
                if (_gman.currentMission != null &&
                    _gman.currentMission.active &&
                    _gman.currentMission.completed)
                {
                    _finalScoreLabel.text = lman.GetString("mission_complete");
                    _finalScoreLabel.color = new Color32(0x43, 0xA7, 0xF8, 0xFF);
                }
                else if (!(_gman.currentMission != null &&
                           _gman.currentMission.active &&
                           _gman.currentMission.allowsHighScore == false) &&
                    _currentScore > _currentHighScore)
                {
                    // An active mission with allowsHighScore false never reaches this branch. With
                    // no mission or an inactive one, a score of 15 over a stored 12 does.
                    _finalScoreLabel.text = lman.GetString("new_high_score");
                    _finalScoreLabel.color = new Color32(0x43, 0xA7, 0xF8, 0xFF);
                }
                else if (_currentScore == 0)
                {
                    // A survival mission is a win-by-time override for player 1, and it reports
                    // seconds survived instead of the score.
                    bool rightSurvivalMission = _gman.currentMission != null
                              && _gman.currentMission.roundSettingsOverride != null
                              && _gman.currentMission.roundSettingsOverride.winByTime
                              && _gman.currentMission.roundSettingsOverride.playerToWinByTime == 1;

                    if(rightSurvivalMission == true)
                    {
                        _finalScoreLabel.text = lman.GetFormattedString("x_seconds_survived",
					                                                   _gman.secondsSurvided.ToString());
                    }
                    else
                    {
                        _finalScoreLabel.text = lman.GetString("your_score") + " " + _currentScore.ToString();
                    }
                    // Only the color differs from the non-zero branch below.
                    _finalScoreLabel.color = new Color32(0xFF, 0x2C, 0x33, 0xFF);

                }
                else
                {
                    bool rightSurvivalMission = _gman.currentMission != null
                              && _gman.currentMission.roundSettingsOverride != null
                              && _gman.currentMission.roundSettingsOverride.winByTime
                              && _gman.currentMission.roundSettingsOverride.playerToWinByTime == 1;

                    if(rightSurvivalMission == true)
                    {
                        _finalScoreLabel.text = lman.GetFormattedString("x_seconds_survived",
					                                                   _gman.secondsSurvided.ToString());
                    }
                    else
                    {
                        _finalScoreLabel.text = lman.GetString("your_score") + " " + _currentScore.ToString();
                    }
                    _finalScoreLabel.color = new Color32(0x43, 0xA7, 0xF8, 0xFF);
                }

                finalScore.SetActive(true);

                // The replay button calls the scene's PlayReplay.
                Slider.BtnDelegate methodCall = _sceneScript.PlayReplay;
                _sliderPanelScript.viewReplayBar.Init(string.Empty, lman.GetString("watch_replay"),
                                                      methodCall);

                // Missions will have the confirmation button right below the replay button
                if ((_gman.currentMission != null &&
                     _gman.currentMission.completed))
                {
                    _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.viewReplayBar,
                                    SliderPanel.Animations.slideInFromLeft, 0.5f,
                                    _sliderPanelScript.position0));
                }
                else
                {
                    _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.viewReplayBar,
                                    SliderPanel.Animations.slideInFromLeft, 0.5f,
                                    _sliderPanelScript.position1));
                }

                break;

            case GameStateEvent.GameStarted:
                levelName.SetActive(false);

                // Keyed by map id, the same id used for saving at GameEnded.
                _currentHighScore = _gman.GetKothHighScoreForLevel(_sceneScript.mapScript.id);
                _highScoreLabel.text = _currentHighScore.ToString();
                break;

            case GameStateEvent.GameEnded:
                // The running score is hidden while the end panels show.
                score.SetActive(false);

                if (_gman.currentMission != null &&
                    _gman.currentMission.active)
                {
                    // An active mission shows its own name key; otherwise the map's name key is
                    // shown.
                    _levelNameLabel.text = lman.GetString(_gman.currentMission.missionName);
                }
                else
                {
                    _levelNameLabel.text = lman.GetString(_sceneScript.mapScript.nameKey);    
                }

                levelName.SetActive(true);

                // The bar choice follows the same order as RoundEnded: a completed mission, then a
                // new high score, then the plain score or the seconds survived.
                if (_gman.currentMission != null &&
                    _gman.currentMission.completed)
                {
                    _sliderPanelScript.missionCompleteBar.Init(string.Empty, lman.GetString("choose_reward"), null);
                    _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.missionCompleteBar,
                                     SliderPanel.Animations.slideInFromRight, 0.7f,
                                     _sliderPanelScript.position4));
                }
                else if (!(_gman.currentMission != null &&
                           _gman.currentMission.active &&
                           _gman.currentMission.allowsHighScore == false) &&
                         _currentScore > _currentHighScore)
                {
                    // This class saves the high score only here, so a new best is stored when the
                    // game ends, not at a round end.
                    _gman.SetKothHighScoreForLevel(_sceneScript.mapScript.id, _currentScore);
                    // Uses the same key as the round-end label, with "\n" and " " passed as the
                    // occurrence to replace and its replacement.
                    _sliderPanelScript.scoreBar.Init(_currentScore.ToString(),
                                                     lman.GetStringAndReplaceOccurences("new_high_score", "\n", " "), null);

                    _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.scoreBar,
                                     SliderPanel.Animations.slideInFromLeft, 0.9f,
                                     _sliderPanelScript.position5));
                }
                else
                {
                    bool rightSurvivalMission = _gman.currentMission != null
                              && _gman.currentMission.roundSettingsOverride != null
                              && _gman.currentMission.roundSettingsOverride.winByTime
                              && _gman.currentMission.roundSettingsOverride.playerToWinByTime == 1;

                    if(rightSurvivalMission == true) 
                    {
                        // Survival missions pass seconds survived both as the bar's value and
                        // inside its label text.
                        _sliderPanelScript.scoreBar.Init(_gman.secondsSurvided.ToString(),
                                                         lman.GetFormattedString("x_seconds_survived", 
						                                                          _gman.secondsSurvided.ToString()), null);

                    }
                    else
                    {
                        _sliderPanelScript.scoreBar.Init(_currentScore.ToString(), lman.GetString("your_score"),
                                                         null);
                    }

                    _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.scoreBar,
                                     SliderPanel.Animations.slideInFromLeft, 0.9f,
                                     _sliderPanelScript.position5));
                }

                // This bar is shown when there is no mission or the mission is not completed.
                if (_gman.currentMission == null || !_gman.currentMission.completed)
                {
                    Slider.BtnDelegate watchAdMethodCall = () => { Debug.Log("WATCH AD!"); };
                    _sliderPanelScript.watchAdBar.Init(string.Empty, 
					                                    SingletonBase<LocalizationManager>.Instance.GetString("earn_coins"),
                                                       watchAdMethodCall);
                    _sliderPanelScript.RunSlideAction(new SliderPanel.SlideAction(_sliderPanelScript.watchAdBar, 
				                                                                   SliderPanel.Animations.slideInFromRight, 0.7f, 
				                                                                   _sliderPanelScript.position3));
                }

                //Analytics
                Dictionary<string, string> eventValue = new Dictionary<string, string>();
                // The score is sent under "value" on every game end, missions included.
                eventValue.Add("value", _currentScore.ToString());

                AnalyticsController.Event("Game", new string[] { "Completed", "1P Koth" }, eventValue);
                break;
        }
    }

    private void PlayerScored( int player, int score, bool playerWon )
    {
        // Scores for any other player number are ignored.
        if ( player == 1 )
        {
            if (!(_gman.currentMission != null &&
                  _gman.currentMission.roundSettingsOverride != null &&
                  _gman.currentMission.roundSettingsOverride.winByCollectingItems))
            {
                _currentScore = score;
                _scoreLabel.text = _currentScore.ToString();
            }
            else
            {
                _currentScore = score;
                // For example, score 2 with itemsToCollect 3 shows "2/3".
                _scoreLabel.text = _currentScore.ToString() + "/" + _gman.currentMission.roundSettingsOverride.itemsToCollect;
            }
        }
    }
}
