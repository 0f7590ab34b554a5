/*
 * Steers a car from a networked Multiplayer object's input, negated like local input, and never
 * jumps.
 */
using UnityEngine;
using Utils;

public class MultiplayerController : ICarController
{
    private Multiplayer player;

    public MultiplayerController(Multiplayer player)
    {
        this.player = player;
    }

    public float GetControl()
    {
        return -player.input;
    } 

    public float GetJump(GameUI ui)
    {
        return 0;
    }

    public void Destroy()
    {

    }
}
