/*
 * Plays a car's jump effects: an Animator "Jump" trigger plus a particle stream that is switched
 * on for a set time. The stream can be coloured red or blue. OnJump moves this object to the
 * particle emitter's pose, then shifts and flips it. Start must run first so that body is cached.
 */
using UnityEngine;
using System.Collections;
using Utils;

public class JumpController : MonoBehaviour
{
    public GameObject _particleSystem;
    public Color redColor;
    public Color blueColor;
    private GameObject body;

    private void Start()
    {
        if (body == null)
        {
            // body is the particle object's parent. OnJump does nothing until it is set, and this
            // line needs _particleSystem to be assigned.
            body = _particleSystem.transform.parent.gameObject;
        }
    }

    public void ShowJumpAnimation()
    {        
        GetComponent<Animator>().SetTrigger("Jump");
        StartCoroutine(ParticleEffect(1.5f));
    }

    IEnumerator ParticleEffect(float time)
    {       
        float timer = time;

        if (_particleSystem != null)
        {
            _particleSystem.SetActive(true);
        }
        // Waits in 0.2 s steps until the timer drops to zero or below. For 1.5 s that is 8 waits,
        // about 1.6 s in total.
        while (timer > 0)
        {
            timer -= 0.2f;
            yield return new WaitForSeconds(0.2f);
        }
        if (_particleSystem != null)
        {
            _particleSystem.SetActive(false);
        }
    }

    public void OnJump()
    {
        if (body != null)
        {
            this.transform.rotation = this._particleSystem.transform.rotation;
            this.transform.position = this._particleSystem.transform.position;
            // Moves 3 units opposite the emitter's up direction, then turns 180° so the object
            // faces the other way.
            this.transform.position += this.transform.up * -3;
            transform.Rotate(0, 0, 180);
        }
    }

    public void SetRedStream(bool isRed)
    {
        if (isRed)
        {
            // Only the start colour changes, so particles already emitted keep their colour.
            _particleSystem.GetComponent<ParticleSystem>().startColor = this.redColor;
        }
        else
        {
            _particleSystem.GetComponent<ParticleSystem>().startColor = this.blueColor;
        }
    }
}
