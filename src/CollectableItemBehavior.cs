/*
 * Bobs a pickup up and down. On the first trigger contact from player 1's car while the round is
 * still running, it plays a sound and an effect, credits the current mission, informs the scene
 * and the optional handler, then destroys itself. A BaseScene must exist in the scene.
 */
using UnityEngine;

public class CollectableItemBehavior : MonoBehaviour {
    public float amplitude = 4f;
    public float frequency = 0.25f;
    public string audioEffectName = "win1";
    public bool randomStartPosition;

    public ParticleSystem particleEffect;

    private float _startHeight;
    private float _timer;

    private bool _collected;

    public CollectableHandler handler;

    void Start()
    {
        _startHeight = transform.position.y;
        _timer = 0f;

        if (randomStartPosition)
        {
            // Starts the bob at a random phase anywhere in one full cycle, which lasts 2/frequency
            // seconds: 0 to 8 s with the default 0.25.
            _timer = Random.Range(0f, 2f) * (1f/frequency);
        }
    }

    void Update () {
        _timer += Time.deltaTime;

        // y swings by ±amplitude around the height captured in Start; x and z are kept.
        transform.position = new Vector3(transform.position.x, _startHeight + Mathf.Sin(_timer * Mathf.PI * frequency) * amplitude, transform.position.z);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Guards against a second count when several colliders enter before Destroy takes effect
        // at the end of the frame.
        if (_collected) return;

        BaseScene scene = FindObjectOfType<BaseScene>();
        if (scene.roundOver)
        {
            return;
        }

        if (other.transform.parent != null)
        {
            var car = other.transform.parent.GetComponent<CarBehavior>();
            if (car != null && car.GetPlayer() == 1)
            {
                _collected = true;

                SingletonBase<AudioManager>.Instance.FXPlayOneShot(audioEffectName, false);

                if (particleEffect != null)
                {
                    Instantiate(particleEffect, transform.position, Quaternion.identity);
                }

                if (SingletonBase<GameManager>.Instance.currentMission != null)
                {
                    SingletonBase<GameManager>.Instance.currentMission.IncreaseConditionTypeBy(Serializer.Mission.EndConditionType.CollectItems, 1);
                }

                scene.ItemCollected(gameObject);

                if (handler != null)
                {
                    handler.ObjectCollected();
                }

                Destroy(this.gameObject);
            }
        }
    }
}
