using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The football part of an arena: the ball, the two goals, the ball launcher and the scoreboard.
/// The goals are trigger children of this object, whose Rigidbody2D passes their trigger messages
/// here. It reports goals to the FootballScene and feeds the balls to the launcher. The blue goal
/// is player 1's (left), the red goal player 2's (right).
/// </summary>
public class ScoreCounter : MonoBehaviour {
    /// <summary>
    /// The match ball of the arena in play, for the turrets that aim at it.
    /// </summary>
    public static GameObject currentBall;

    public GameObject ball;
    public GameObject blueGoal;
    public GameObject redGoal;
    public GameObject ballLauncher;

    public TextMesh blueScoreText;
    public TextMesh redScoreText;

    public float goalExplosionForce = 30000f;
    /// <summary>
    /// Balls the launcher fires besides the match ball once both sides are one goal from winning.
    /// </summary>
    public int suddenDeathBallCount = 2;
    public float suddenDeathDelay = 4f;

    /// <summary>
    /// A ball that scored is destroyed, so the list may hold dead entries.
    /// </summary>
    [HideInInspector]
    public List<GameObject> spawnedSuddenDeathBalls = new List<GameObject>();

    /// <summary>
    /// The last ball that went into a goal.
    /// </summary>
    public GameObject ScoredBall { get; private set; }

    private FootballScene _scene;
    private BallLauncher _launcher;
    private List<GameObject> _ballsInGoal = new List<GameObject>();
    private bool _suddenDeathStarted;

    void Awake() {
        _launcher = ballLauncher.GetComponent<BallLauncher>();
        currentBall = ball;
    }

    void Start() {
        _scene = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<FootballScene>();

        blueScoreText.text = GameManager.Instance.footballScore1.ToString();
        redScoreText.text = GameManager.Instance.footballScore2.ToString();

        // An online client drops its own copy of the ball; it gets the host's.
        if (ball != null) {
            _launcher.AddToLaunchQueue(ball);
        }
    }

    void OnDestroy() {
        if (currentBall == ball) {
            currentBall = null;
        }
    }

    /// <summary>
    /// A ball entering a goal scores for the other side. Online, only the host decides goals.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other) {
        if (_scene == null || _scene.roundOver) {
            return;
        }
        if (NetworkClient.active && !NetworkServer.active) {
            return;
        }

        GameObject enteringBall = other.gameObject;
        if (enteringBall != ball && !spawnedSuddenDeathBalls.Contains(enteringBall)) {
            return;
        }
        if (_ballsInGoal.Contains(enteringBall)) {
            return;
        }

        _ballsInGoal.Add(enteringBall);
        ScoredBall = enteringBall;

        // The goal's trigger does not say which goal it is, so the nearer goal counts.
        float toBlueGoal = Mathf.Abs(enteringBall.transform.position.x - blueGoal.transform.position.x);
        float toRedGoal = Mathf.Abs(enteringBall.transform.position.x - redGoal.transform.position.x);

        _scene.GoalScored(toBlueGoal < toRedGoal ? 2 : 1);
    }

    /// <summary>
    /// Shows the new score of the player who scored on the scoreboard.
    /// </summary>
    public void ScoreForPlayer(int player) {
        if (player == 1) {
            blueScoreText.text = GameManager.Instance.footballScore1.ToString();
        } else if (player == 2) {
            redScoreText.text = GameManager.Instance.footballScore2.ToString();
        }
    }

    /// <summary>
    /// Takes back a ball that has scored: the match ball goes back into the launcher, while the
    /// game lasts, and a sudden death ball is destroyed. When both sides are one goal from winning,
    /// the match ball comes back with the sudden death balls.
    /// </summary>
    public void ReturnBall(GameObject scoredBall) {
        _ballsInGoal.Remove(scoredBall);

        if (scoredBall != ball) {
            Destroy(scoredBall);
            return;
        }

        if (_scene.roundOver) {
            return;
        }

        _launcher.AddToLaunchQueue(ball);

        GameManager gman = GameManager.Instance;
        if (!_suddenDeathStarted && gman.footballScore1 == gman.matchLength - 1 && gman.footballScore2 == gman.matchLength - 1) {
            StartSuddenDeath();
        }
    }

    private void StartSuddenDeath() {
        _suddenDeathStarted = true;

        for (int i = 0; i < suddenDeathBallCount; i++) {
            GameObject extraBall = Instantiate(ball, ball.transform.position, Quaternion.identity);
            spawnedSuddenDeathBalls.Add(extraBall);
            _launcher.AddToLaunchQueue(extraBall);
        }

        _launcher.StartDelayedSuddenDeath(suddenDeathDelay);
    }

    /// <summary>
    /// When the game ends: empties the launcher and blows up the sudden death balls still in play,
    /// silently.
    /// </summary>
    public void ClearSuddenDeathBalls() {
        _launcher.ClearQueue();

        foreach (GameObject suddenDeathBall in spawnedSuddenDeathBalls) {
            if (suddenDeathBall != null) {
                suddenDeathBall.GetComponent<BallForceExplosion>().ForceExplode(goalExplosionForce);
                Destroy(suddenDeathBall);
            }
        }
    }
}
