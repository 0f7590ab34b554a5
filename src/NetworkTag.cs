using UnityEngine;

/// <summary>
/// Marks a level part that is networked in online matches. Its tag names the part's asset id, under
/// which the client spawns its own copy (see Multiplayer).
/// </summary>
public class NetworkTag : MonoBehaviour
{
    public enum eTag
    {
        GirderTinyFront,
        GirderSmallFront,
        GirderSmallFrontHinged,
        GirderMediumFront,
        Windmill,
        CowLeg,
        CowHead,
        CowBody,
        CowLeg2,
        CowHead2,
        CowBody2,
        IcebergSmallSnow,
        IcebergBigSnow,
        IcebergRampRight,
        IcebergRampLeft,
        IceRaftRegular,
        GraveStoneSkull,
        GraveStoneTall,
        GraveStoneStoneCross,
        GraveStoneHeavyCross,
        SaucerWindow,
        Coconut,
        DinosaurEgg,
        Football
    }

    public eTag networkTag;

    public string Tag
    {
        get { return networkTag.ToString(); }
    }
}
