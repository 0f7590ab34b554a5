/*
 * Steers a computer-driven car by returning -1, 0 or 1 from GetControl each time it is called. The
 * constructor fills the opponent list from the given cars and subscribes to BaseScene's add and
 * remove events, so the list stays current until Destroy unsubscribes. Each call finds the nearest
 * opponent by helmet distance. Branch order then decides the output: air stabilization, pushing on
 * a higher or larger opponent, a timed charge after long proximity, and recovery from heavy tilt
 * through a take-down timer kept between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIController : ICarController
{
    /// <summary>
    /// Angles here are compared with Rigidbody2D.rotation in degrees; 20 is the tilt beyond which
    /// an airborne car is steered back toward level.
    /// </summary>
    private float onAirStabilizeAngle = 20.0f;
    private float levelAngle = 2.0f;
    /// <summary>
    /// Tilt limit for grounded steering; with flippingTolerance 10, the recovery branch starts only
    /// past ±50 degrees.
    /// </summary>
    private float flippingAngle = 40.0f;
    /// <summary>
    /// Squared, like every distance in this class, so it compares directly with sqrMagnitude
    /// without a square root: 3600 means 60 units, and Circuit levels raise it to 150 units.
    /// </summary>
    private float opponentCloseDistanceSq = 60.0f * 60.0f;
    private float flippingTolerance = 10.0f;
    /// <summary>
    /// Seconds of accumulated heavy tilt before the take-down branch takes over.
    /// </summary>
    private float takeDownTime = 0.5f;

    private GameObject myGameObject;
    private Rigidbody2D myHead;
    private CarBehavior myCarBehaviour;
    private Rigidbody2D myBody;

    private List<CarBehavior> opponentCarBehaviours;
    private string levelType = String.Empty;
    private float startMovingDelay;
    /// <summary>
    /// Seconds spent within 40 units of the nearest opponent; at 5 it enables the charge branch,
    /// and _chargeTime resets both timers after 2 more seconds.
    /// </summary>
    private float _nearOpponentTime = 0;
    private float _chargeTime = 0;

    /// <summary>
    /// The recovery branch sets it to -1 after tilting past +50 and to 1 after tilting past -50;
    /// the take-down branch uses it to pick its output sign.
    /// </summary>
    private float takeDownDirection = 0.0f;
    /// <summary>
    /// Adds up across calls, not only consecutive ones, and is cleared only inside the take-down
    /// branch.
    /// </summary>
    private float takeDownTimer = 0.0f;

    private int framesPerControl = 2;
    private int controlFrame = 0;

    public AIController(GameObject owner, List<CarBehavior> cars, String levelType)
    {
        this.myGameObject = owner;
        this.myCarBehaviour = owner.GetComponent<CarBehavior>();
        this.myHead = myCarBehaviour.Helmet;
        this.myBody = myCarBehaviour.Body;
        this.levelType = levelType;
        this.opponentCarBehaviours = new List<CarBehavior>(1);
        for (int i = 0; i < cars.Count; i++)
            this.CarAdded(cars[i]);
        // These are static events, so they hold this instance and keep calling it until Destroy
        // removes the handlers.
        BaseScene.CarAdded += CarAdded;
        BaseScene.CarRemoved += CarRemoved;
    }

    public float GetJump(GameUI ui)
    {
        // This controller never requests a jump.
        return 0.0f;
    }

    public float GetControl()
    {
        Vector3 myPosition = this.myHead.position;

        Vector3 pos = Vector3.zero;
        // With no opponents, dist stays float.MaxValue, pos stays at the origin and carBehaviour
        // stays null; the airborne branch then steers relative to x = 0 and the grounded branch
        // returns 0.
        float dist = float.MaxValue;
        CarBehavior carBehaviour = null;
        for (int i = 0; i < this.opponentCarBehaviours.Count; i++)
        {
            Vector3 opponentPosition = this.opponentCarBehaviours[i].Helmet.position;
            float thisDist = (opponentPosition - myPosition).sqrMagnitude;
            if (thisDist < dist)
            {
                dist = thisDist;
                pos = opponentPosition;
                carBehaviour = this.opponentCarBehaviours[i];
            }
        }

        if (this.levelType.Equals("Circuit"))
        {
            // Written on every call, so once a Circuit level sets it, it stays at 150 units for
            // this instance.
            opponentCloseDistanceSq = 150 * 150;
        }

        // 40 units squared; this timer only counts up here, and only the charge branch resets it.
        if (dist < 40 * 40)
        {
            _nearOpponentTime += Time.deltaTime;
        }

        // A ratio of at least 1 is handled as airborne. Tilt outside ±20 degrees is corrected
        // first; otherwise the sign follows which side of the opponent the head is on. Example:
        // rotation 25 returns 1.
        if (myCarBehaviour.GroundAirRatio >= 1)
        {
            if (myBody.rotation < -this.onAirStabilizeAngle)
                return -1.0f;
            else if (myBody.rotation > this.onAirStabilizeAngle)
                return 1.0f;
            else if (myPosition.x > pos.x)
                return 1.0f;
            else if (myPosition.x <= pos.x)
                return -1.0f;
        }
        else
        {
            if (carBehaviour == null)
            {
                return 0.0f;
            }
            else if (dist < opponentCloseDistanceSq
                     && pos.y > myPosition.y + 10
                     && this.levelType.Equals("Tower") == false
                     && this.levelType.Equals("Outside") == false)
            {
                // Opponent within the close distance and more than 10 units higher, on a level
                // other than Tower or Outside: push toward it while grounded and not over-tilted.
                // If neither push applies, the call ends at the final return 0.
                if (myPosition.x > pos.x
                    && myBody.rotation <= this.flippingAngle
                    && myCarBehaviour.IsOnGround())
                    return -1.0f;
                else if (myPosition.x <= pos.x
                         && myBody.rotation >= -this.flippingAngle
                         && myCarBehaviour.IsOnGround())
                    return 1.0f;
            }
            else if (carBehaviour.size > myCarBehaviour.size
                     && myBody.rotation <= this.flippingAngle
                     && myCarBehaviour.IsOnGround()
                     && pos.y > myPosition.y
                     && dist < 100 * 100
                     && myPosition.x > pos.x
                     && this.levelType.Equals("Tower") == false
                     && this.levelType.Equals("Outside") == false)
            {
                // Reached when the nearest opponent is larger, higher, within 100 units and has a
                // smaller x; the mirrored case with a larger x returns 1 and has no level-type
                // check.
                return -1.0f;
            }
            else if (carBehaviour.size > myCarBehaviour.size
                     && myBody.rotation >= -this.flippingAngle
                     && myCarBehaviour.IsOnGround()
                     && pos.y > myPosition.y
                     && dist < 100 * 100
                     && myPosition.x < pos.x)
            {
                return 1.0f;
            }
            else
            {
                // After 5 seconds near an opponent, push as above. Calls that cannot push add to
                // _chargeTime, and 2 seconds of those reset both timers, ending the charge.
                if (_nearOpponentTime >= 5)
                {
                    if (myPosition.x > pos.x
                        && myBody.rotation <= this.flippingAngle
                        && myCarBehaviour.IsOnGround())
                        return -1.0f;
                    else if (myPosition.x <= pos.x
                             && myBody.rotation >= -this.flippingAngle
                             && myCarBehaviour.IsOnGround())
                        return 1.0f;

                    _chargeTime += Time.deltaTime;

                    if (_chargeTime >= 2)
                    {
                        _nearOpponentTime = 0;
                        _chargeTime = 0;
                    }
                }
                else
                {
                    // Take-down keeps returning the stored direction's sign. The timer resets on
                    // any call where rotation has not yet passed ±2 degrees that way, so the
                    // output holds only while the car stays past it. Example: direction 1 and
                    // rotation -10 return -1 and keep the timer.
                    if (takeDownTimer >= takeDownTime)
                    {
                        if (takeDownDirection >= 0)
                        {
                            if (myBody.rotation > -levelAngle)
                            {
                                takeDownTimer = 0;
                            }
                            return -1.0f;
                        }
                        else
                        {
                            if (myBody.rotation < levelAngle)
                            {
                                takeDownTimer = 0;
                            }
                            return 1.0f;
                        }
                    }
                    else if (myPosition.x > pos.x
                             && myBody.rotation >= -this.flippingAngle
                             && myCarBehaviour.IsOnGround())
                        return 1.0f;
                    else if (myPosition.x <= pos.x
                             && myBody.rotation <= this.flippingAngle
                             && myCarBehaviour.IsOnGround())
                        return -1.0f;
                    else
                    {
                        // The two grounded cases just above use the opposite sign from the push
                        // branches for the same side. Past ±50 degrees this adds frame time to the
                        // take-down timer. Example: rotation 55 is at least 50, so it returns 1
                        // and sets direction -1. Between ±40 and ±50 nothing returns here and the
                        // call ends with 0.
                        if (myBody.rotation >= this.flippingAngle + this.flippingTolerance)
                        {
                            takeDownTimer += Time.deltaTime;
                            takeDownDirection = -1;
                            return 1.0f;
                        }
                        else if (myBody.rotation < -this.flippingAngle - this.flippingTolerance)
                        {
                            takeDownTimer += Time.deltaTime;
                            takeDownDirection = 1;
                            return -1.0f;
                        }
                    }
                }
            }
        }

        return 0.0f;
    }

    /// <summary>
    /// Call this when the controller is discarded; otherwise the static handlers keep running
    /// against it.
    /// </summary>
    public void Destroy()
    {
        BaseScene.CarAdded -= CarAdded;
        BaseScene.CarRemoved -= CarRemoved;
    }

    void CarAdded(CarBehavior carScript)
    {
        // Skips the controller's own car; cars with the same GetPlayer value are not tracked
        // either.
        if (carScript.gameObject == this.myGameObject)
            return;
        if (carScript.GetPlayer() != this.myCarBehaviour.GetPlayer())
            this.opponentCarBehaviours.Add(carScript);
    }

    void CarRemoved(CarBehavior carScript)
    {
        if (carScript == this.myGameObject)
            return;
        // Only cars of other players were added, so only those are removed.
        if (carScript.GetPlayer() != this.myCarBehaviour.GetPlayer())
            this.opponentCarBehaviours.Remove(carScript);
    }
}
