/*
 * Builds the scene controller when the scene loads. It creates an empty GameObject named by
 * SCENE_MANAGER_NAME and adds one scene component chosen from the match game mode. It then copies
 * this component's inspector values for the hit effect, slow motion and round delay onto that
 * scene.
 */
using UnityEngine;

public class Loader : MonoBehaviour
{

    public ParticleSystem helmetHitEffect;
    public float slowmotionSpeed;
    public float newRoundDelay = 3.0f;
    public GameObject victoryStarPrefab;
    public static string SCENE_MANAGER_NAME = "SceneManager";
    void Awake() {
        
        var go = new GameObject();
        go.name = SCENE_MANAGER_NAME;
        // An active mission overrides the stored match game mode, so the mode read below follows
        // the mission.
        if (GameManager.Instance.currentMission != null  && GameManager.Instance.currentMission.active == true) {
            var mission = GameManager.Instance.currentMission;
            GameManager.MatchSettings ms = GameManager.Instance.matchSettings;
            if (mission != null) {
                ms.gameMode = mission.gameMode;
            }
        }
        Utils.GameMode gameMode = GameManager.Instance.matchSettings.gameMode;

        if (gameMode == Utils.GameMode.Classic) {
            go.AddComponent<ClassicScene>();
            Instantiate(victoryStarPrefab, Vector3.zero, Quaternion.identity);
        } else if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer) {
            // Multiplayer is split again by the multiplayer settings' mode, so networked football
            // gets its own scene type.
            if (GameManager.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football) {
                go.AddComponent<MultiplayerFootballScene>();
            } else {
                go.AddComponent<MultiplayerScene>();
            }
        } else if (gameMode == Utils.GameMode.Koth) {
            go.AddComponent<KothScene>();
        } else if (gameMode == Utils.GameMode.Football) {
            go.AddComponent<FootballScene>();
        } else {
            Debug.LogError("GameMode in main scene is not classic or koth or multiplayer");
        }

        // Every scene type added above is read back as BaseScene. This sets the copied values
        // during Awake, before the new component's Start runs.
        BaseScene script = go.GetComponent<BaseScene>();
        script.helmetHitEffect = helmetHitEffect;
        script.slowmotionSpeed = slowmotionSpeed;
        script.newRoundDelay = newRoundDelay;
    }
}
