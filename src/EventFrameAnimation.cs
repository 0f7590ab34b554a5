using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Plays a one-shot run of sprite frames each time an event fires. TurretShoot subscribes to
/// TurretBehaviour.OnTurretShoot on this object. Start may first swap every frame for the sprite
/// whose name has blue replaced by red, looked up through AssetManager.
/// </summary>
public class EventFrameAnimation : MonoBehaviour
{
    public Sprite[] animationFrames;
    public float timeBetweenFrames;
    private int _nextFrame;
    public SpriteRenderer _spriteRenderer;
    private IEnumerator _animationSequence;

    [SerializeField]
    private AnimationEventType animationEvent;

    private enum AnimationEventType
    {
        TurretShoot
    }

    private void Start()
    {
        Vector3 scale = this.transform.localScale;
        // Red frames are used in two cases. One is a negative x scale when not a network client,
        // or when also the server. The other is a non-negative x scale on a client that is not the
        // server.
        if (scale.x < 0)
        {
            if (!NetworkClient.active || NetworkServer.active)
            {
                ChangeToRedFrames();
            }
        }
        else
        {
            if (NetworkClient.active && !NetworkServer.active)
            {
                ChangeToRedFrames();
            }
        }
        switch (animationEvent)
        {
            case AnimationEventType.TurretShoot:
                gameObject.GetComponent<TurretBehaviour>().OnTurretShoot += OnAnimationEvent;
                break;
        }
    }

    private void ChangeToRedFrames()
    {
        Sprite[] newSprites = new Sprite[animationFrames.Length];
        for (int i = 0; i < animationFrames.Length; i++)
        {
            string newSpriteName = animationFrames[i].name;
            // Replace changes every occurrence of blue. A name without blue is looked up
            // unchanged.
            newSpriteName = newSpriteName.Replace("blue", "red");
            newSprites[i] = AssetManager.Instance.GetSprite(newSpriteName);

        }
        animationFrames = newSprites;

    }
    public void OnAnimationEvent()
    {
        // StopCoroutine needs the same IEnumerator instance that was started, which is why it is
        // kept in a field. Both branches then start a fresh run, so a new event restarts the
        // animation at frame 0.
        if (_animationSequence != null)
        {
            StopCoroutine(_animationSequence);

            _animationSequence = AnimationSequence();
            StartCoroutine(_animationSequence);
        }
        else
        {
            _animationSequence = AnimationSequence();
            StartCoroutine(_animationSequence);
            
        }
    }

    private IEnumerator AnimationSequence()
    {
        for (int i = 0; i < animationFrames.Length; i++)
        {
            _spriteRenderer.sprite = animationFrames[i];
            // After the last wait the final frame stays shown; the renderer is not reset.
            yield return new WaitForSeconds(timeBetweenFrames);
        }
        yield return null;
    }
}
