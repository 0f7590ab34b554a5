/*
 * Reads local input for player 1 or player 2 and gives it to the car as steering and jump values.
 * Steering comes from the player's virtual horizontal axis, and the shoulder buttons override it;
 * the result is negated before it is returned. Jump is the raw vertical virtual axis.
 */
using UnityEngine;
using Utils;

public class HumanController : ICarController
{
    private int player;

    protected GameManager _gman;


    public HumanController(int player)
    {
        this.player = player;
    }

    public float GetControl()
    {
        float input = 0;
        if (player == 1)
        {
            input = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis(GameUI.P1HorizontalVirtualAxisName);
            // A held button replaces the axis value; L1L2 wins if both are held. Holding L1L2P1
            // gives input -1, so the method returns 1.
            if (Input.GetButton("L1L2P1"))
            {
                input = -1;
            }
            else if (Input.GetButton("R1R2P1"))
            {
                input = 1;
            }
        }
        else if (player == 2)
        {
            input = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis(GameUI.P2HorizontalVirtualAxisName);
            if (Input.GetButton("L1L2P2"))
            {
                input = -1;
            }
            else if (Input.GetButton("R1R2P2"))
            {
                input = 1;
            }
        }
        // Negated, so a positive axis value becomes a negative control value.
        return -input;
    }

    public float GetJump(GameUI ui)
    {
        float input = 0;
        // Any player number other than 1 reads the P2 axis here, while GetControl returns 0 for
        // such numbers.
        if (player == 1)
            input = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis(GameUI.P1VerticalVirtualAxisName);
        else
            input = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis(GameUI.P2VerticalVirtualAxisName);

        return input;
    }

    public void Destroy()
    {

    }

}
