/*
 * Drives a computer-controlled car in a football match, returning steering from GetControl and a
 * one-shot jump from GetJump. Each call picks a target. It is the main ball when the head is more
 * than 30 units to its right; otherwise the first sudden-death ball to its left, else the ball or
 * the red goal centre. Steering and tilt recovery follow AIController, but every 80 calls a
 * movement check runs: too little head movement flips the output sign for the next window, after
 * which the car jumps and resumes. The ScoreCounter found at construction supplies ball and goal
 * positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIFootballController : ICarController
{
    private float onAirStabilizeAngle = 20.0f;
    private float levelAngle = 2.0f;
    /// <summary>
    /// Wider than AIController's 40, so recovery starts only past ±90 degrees.
    /// </summary>
    private float flippingAngle = 80.0f;
    private float opponentCloseDistanceSq = 60.0f * 60.0f;
    private float flippingTolerance = 10.0f;
    private float takeDownTime = 0.5f;
    
    private GameObject myGameObject;
    private Rigidbody2D myHead;
    private CarBehavior myCarBehaviour;
    private Rigidbody2D myBody;
    /// <summary>
    /// Found once in the constructor; GetControl reads its ball and redGoal on every call, so one
    /// must exist in the scene before construction.
    /// </summary>
    private ScoreCounter scoreCounter;



    private List<CarBehavior> opponentCarBehaviours;
    private string levelType = String.Empty;
    private float startMovingDelay;
    private float _nearOpponentTime = 0;
    private float _chargeTime = 0;

    private float takeDownDirection = 0.0f;
    private float takeDownTimer = 0.0f;

    private int controlFrame = 0;
    private int framesPerControl = 2;

    /// <summary>
    /// Counter that cycles from 0 to 39, one step per call; PwmControl uses it to pulse full
    /// throttle on a fraction of calls.
    /// </summary>
    private int pwmPosition = 0;
    private int pwmOneFrames = 1;
    private int pwmWidth = 40;

    /// <summary>
    /// Head position at the previous call. Every return path updates it, so delta sums per-call
    /// movement; Vector2.zero doubles as "not yet set".
    /// </summary>
    Vector2 lastPosition = Vector2.zero;
    Vector2 delta = Vector2.zero;

    /// <summary>
    /// Calls left in the current 80-call movement window.
    /// </summary>
    int samples = 80;
    /// <summary>
    /// Set by the stuck check and by the jump-reach tests; GetJump returns 1 once and clears it.
    /// </summary>
    bool jump = false;
    /// <summary>
    /// While true, every steering output has its sign flipped.
    /// </summary>
    bool invertMovementDirection = false;
    public AIFootballController(GameObject owner, List<CarBehavior> cars, String levelType)
    {
        this.myGameObject = owner;
        this.myCarBehaviour = owner.GetComponent<CarBehavior>();
        this.myHead = myCarBehaviour.Helmet;
        this.myBody = myCarBehaviour.Body;
        this.levelType = levelType;
        this.opponentCarBehaviours = new List<CarBehavior>(1);
        for (int i = 0; i < cars.Count; i++)
            this.CarAdded(cars[i]);
        BaseScene.CarAdded += CarAdded;
        BaseScene.CarRemoved += CarRemoved;
        scoreCounter = GameObject.FindObjectOfType<ScoreCounter>();
    }

    public float GetJump(GameUI ui)
    {
        // One-shot: a single request yields exactly one 1.0 return.
        if (jump)
        {
            jump = false;
            return 1.0f;
        }

        return 0.0f;
    }

    public float GetControl()
    {
        samples--;
        if (samples <= 0)
        {
            // Stuck check. Example: if the head moved 6 units in total over 80 calls, 6 < 10, so
            // the next window runs inverted. At the end of that inverted window the car jumps and
            // inversion ends, however far it moved; delta restarts each window.
            if (delta.magnitude < 10 && !invertMovementDirection)
            {
                invertMovementDirection = true;
            }else
            {
                if(invertMovementDirection)
                {
                    jump = true;
                }
                invertMovementDirection = false;
            }
            samples = 80;
            delta = Vector2.zero;
        }

        Vector3 myPosition = this.myHead.position;

        Vector3 pos = Vector3.zero;
        float dist = float.MaxValue;
        CarBehavior carBehaviour = null;
        // This also triggers when the head is exactly at the origin; that call then adds zero
        // movement.
        if (lastPosition == Vector2.zero)
        {
            lastPosition = myPosition;
        }


        Vector2 dif = myPosition;
        dif = lastPosition - dif;
        // Absolute per-axis movement, so back-and-forth jitter adds to delta instead of cancelling
        // out.
        dif.x = Mathf.Abs(dif.x);
        dif.y = Mathf.Abs(dif.y);
        delta += dif;

        pwmPosition++;
        // Wraps to 0 at 40, keeping pwmPosition in 0..39.
        if(pwmPosition >= pwmWidth)
        {
            pwmPosition = 0;
        }

        Vector3 ballPosition = scoreCounter.ball.transform.position;
        Vector3 redGoalCenter = scoreCounter.redGoal.transform.position;
        //if ball is on my side, go to the ball
            if (myPosition.x > ballPosition.x + 30)
        {
            pos = ballPosition;
        }
        else
        {

            bool ballToChase = false;
            // Takes the first non-null sudden-death ball in list order whose x is below the
            // head's, not the closest one.
            for(int i=0; scoreCounter.spawnedSuddenDeathBalls != null && i< scoreCounter.spawnedSuddenDeathBalls.Count; i++)
            {
                if(scoreCounter.spawnedSuddenDeathBalls[i] != null)
                {
                    if(myPosition.x > scoreCounter.spawnedSuddenDeathBalls[i].transform.position.x)
                    {
                        pos = scoreCounter.spawnedSuddenDeathBalls[i].transform.position;
                        ballToChase = true;
                        break;
                    }
                }
            }

            if (!ballToChase)
            {
                // With no such ball, chase the main ball when it is right of the red goal centre;
                // otherwise head for the goal itself.
                if (ballPosition.x > redGoalCenter.x)
                {
                    pos = ballPosition;
                }
                else
                {
                    pos = redGoalCenter;
                }
            }


        }

        // Take-down handling matches AIController, with both outputs flipped while inverted.
        if (takeDownTimer >= takeDownTime)
        {
            if (takeDownDirection >= 0)
            {
                if (myBody.rotation > -levelAngle)
                {
                    takeDownTimer = 0;
                }
                lastPosition = myPosition;
                if (invertMovementDirection)
                {
                    return 1.0f;
                }
                return -1.0f;
            }
            else
            {
                if (myBody.rotation < levelAngle)
                {
                    takeDownTimer = 0;
                }
                lastPosition = myPosition;
                if (invertMovementDirection)
                {
                    return -1.0f;
                }
                return 1.0f;
            }
        }
        else if (myPosition.x > pos.x
                 && myBody.rotation >= -this.flippingAngle
                 && myCarBehaviour.IsOnGround())
        {
            // Target more than 5 units below the head: return a pulsed value instead of full
            // throttle, or a steady -0.04 while inverted.
            if(myPosition.y >pos.y + 5)
            {
                lastPosition = myPosition;
                if (invertMovementDirection)
                {
                    return -0.04f;
                }
                return PwmControl(0.04f);
            }
            else if(myPosition.y + 40 < pos.y && myPosition.y + 90 > pos.y && Mathf.Abs(myPosition.x - pos.x) < 100 )
            {
                if (myBody.rotation > 0 || myBody.rotation < 180)
                {
                    // Target 40 to 90 units above and within 100 horizontally: request a jump,
                    // then fall through to the full output below.
                    jump = true;
                }
            }
            lastPosition = myPosition;
            if (invertMovementDirection)
            {
                return -1.0f;
            }
            return 1.0f;
        }
        else if (myPosition.x <= pos.x
                 && myBody.rotation <= this.flippingAngle
                 && myCarBehaviour.IsOnGround())
        {
            // Within 20 units horizontally and moving faster than 20 in x: request a jump, then
            // return the full output.
            if(Mathf.Abs(pos.x -myPosition.x) < 20)
            {
                if(Mathf.Abs(myBody.velocity.x) > 20)
                {
                    jump = true;
                }
            }
            lastPosition = myPosition;
            if (invertMovementDirection)
            {
                return 1.0f;
            }
            return -1.0f;

        }
        else
        {
            // Past ±90 degrees the take-down timer builds up as in AIController. Between ±80 and
            // ±90, or when airborne, nothing returns here and the call ends with the default full
            // output rather than 0.
            if (myBody.rotation >= this.flippingAngle + this.flippingTolerance)
            {
                takeDownTimer += Time.deltaTime;
                takeDownDirection = -1;
                lastPosition = myPosition;
                if (invertMovementDirection)
                {
                    return -1.0f;
                }
                return 1.0f;
            }
            else if (myBody.rotation < -this.flippingAngle - this.flippingTolerance)
            {
                takeDownTimer += Time.deltaTime;
                takeDownDirection = 1;
                lastPosition = myPosition;
                if (invertMovementDirection)
                {
                    return 1.0f;
                }
                return -1.0f;

            }
        }

        lastPosition = myPosition;
        if (invertMovementDirection)
        {
            return -1.0f;
        }
        return 1.0f;
    }

    /// <summary>
    /// Removes the static event handlers; without this call the controller stays subscribed.
    /// </summary>
    public void Destroy()
    {
        BaseScene.CarAdded -= CarAdded;
        BaseScene.CarRemoved -= CarRemoved;
    }

    void CarAdded(CarBehavior carScript)
    {
        if (carScript.gameObject == this.myGameObject)
            return;
        if (carScript.GetPlayer() != this.myCarBehaviour.GetPlayer())
            this.opponentCarBehaviours.Add(carScript);
    }

    void CarRemoved(CarBehavior carScript)
    {
        if (carScript == this.myGameObject)
            return;
        if (carScript.GetPlayer() != this.myCarBehaviour.GetPlayer())
            this.opponentCarBehaviours.Remove(carScript);
    }

    float PwmControl(float speed)
    {
        // Example: 40 * 0.04 = 1.6 floors to 1, so pwmPosition 0 and 1 return 1. That gives full
        // throttle on 2 of every 40 calls and 0 otherwise.
        int pwmRange = (int)Mathf.Floor(pwmWidth * speed );
        if(pwmPosition <= pwmRange)
        {
            return 1;
        }
        return 0.0f;
    }
}
