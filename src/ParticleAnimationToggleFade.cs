using UnityEngine;

/// <summary>
/// Switches the particle start alpha between minAlpha and maxAlpha from the car's input. Input
/// beyond a 0.1 dead zone gives maxAlpha. With toggleOnlyForward, only the forward direction
/// counts: negative input for player 1, positive otherwise. _alpha records the last value applied,
/// so startColor is written only when it changes.
/// </summary>
public class ParticleAnimationToggleFade : MonoBehaviour
{
    public bool toggleOnlyForward;

    private ParticleSystem _particleSystem;
    private float _alpha;

    private CarBehavior _car;

    [Range(0f, 1f)]
    public float minAlpha = 0.2f;

    [Range(0f, 1f)]
    public float maxAlpha = 1f;

    private void Start()
    {
        _car = GetComponentInParent<CarBehavior>();
        _particleSystem = GetComponent<ParticleSystem>();
        // _alpha is still 0 here. While idle, _alpha > minAlpha is false, so nothing is rewritten.
        // The first push past the dead zone is seen as a change to maxAlpha.
        _particleSystem.startColor = new Color(1f, 1f, 1f, minAlpha);
    }
    
    private void Update()
    {
        var input = _car.Input;

        if (toggleOnlyForward)
        {
            if (_car.GetPlayer() == 1) //player 1 looks to left here!
            {
                // For player 1 forward is negative input: -0.5 shows maxAlpha, and +0.5 or 0 shows
                // minAlpha.
                if (input < -0.1)
                {
                    if (_alpha < maxAlpha)
                    {
                        _alpha = maxAlpha;
                        _particleSystem.startColor = new Color(1f, 1f, 1f, _alpha);
                    }
                }
                else
                {
                    if (_alpha > minAlpha)
                    {
                        _alpha = minAlpha;
                        _particleSystem.startColor = new Color(1f, 1f, 1f, _alpha);
                    } 
                }
            }
            else
            {
                // For any other player forward is positive input past 0.1.
                if (input > 0.1)
                {
                    if (_alpha < maxAlpha)
                    {
                        _alpha = maxAlpha;
                        _particleSystem.startColor = new Color(1f, 1f, 1f, _alpha);
                    }
                }
                else
                {
                    if (_alpha > minAlpha)
                    {
                        _alpha = minAlpha;
                        _particleSystem.startColor = new Color(1f, 1f, 1f, _alpha);
                    }
                }
            }
         
        }
        else
        {
            // Without toggleOnlyForward, input in either direction past the dead zone counts: both
            // -0.5 and 0.5 give maxAlpha.
            if (input < -0.1 || input > 0.1)
            {
                if (_alpha < maxAlpha)
                {
                    _alpha = maxAlpha;
                    _particleSystem.startColor = new Color(1f, 1f, 1f, _alpha);
                }
            }
            else
            {
                if (_alpha > minAlpha)
                {
                    _alpha = minAlpha;
                    _particleSystem.startColor = new Color(1f, 1f, 1f, _alpha);
                }
            }
        }
    }
}
