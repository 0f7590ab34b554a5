/*
 * Places drone menu items into the slots of screen layouts. Start turns each layout object's
 * children into a DroneLayout holding slot positions and an empty item array, selects layout 0,
 * and in football mode brings in the tutorial drone. Drones are created from prefabs the first
 * time their type is requested, then parented here and linked back to this handler. Entering puts
 * a drone off screen in its hide direction and tells it to move to its slot, while hiding clears
 * the slot and sends the drone away.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DroneMenuHandler : MonoBehaviour
{
    /// <summary>
    /// Values index _drones, which is sized from the number of names, so None also gets an array
    /// slot but has no prefab.
    /// </summary>
    public enum DroneType
    {
        Replay,
        Casino,
        Tutorial,
        IAP,
        RewardNormal,
        RewardBig,
        SpecialOffer,
        None
    }

    public GameObject[] layouts;

    public GameObject prefabReplayDrone;
    public GameObject prefabCasinoDrone;
    public GameObject prefabTutorialDrone;
    public GameObject prefabIAPDrone;
    public GameObject prefabRewardNormalDrone;
    public GameObject prefabRewardBigDrone;
	public GameObject prefabSpecialOfferDrone;

    private GameObject[] _drones;

    /// <summary>
    /// How far off screen a drone starts: 400 horizontally or 300 vertically.
    /// </summary>
    private Vector2 _windowSize = new Vector2(400, 300);

    private List<DroneLayout> _layouts = new List<DroneLayout>();

    public float MoveSpeedMultiplier
    {
        get;
        set;
    }

    public bool DynamicLayout
    {
        get;
        set;
    }

    public DroneLayout Layout
    {
        get;
        set;
    }

    // Use this for initialization
    void Start()
    {
        MoveSpeedMultiplier = 3f;

        DynamicLayout = false;

		_drones = new GameObject[Enum.GetNames (typeof(DroneMenuHandler.DroneType)).Length];

        foreach (GameObject g in layouts)
        {
            DroneLayout dl = new DroneLayout();

            // positionAmount equals the child count, and every item slot starts null.
            dl.positionAmount = g.transform.childCount;
            dl.positions = new Vector2[g.transform.childCount];
            dl.items = new DroneMenuItem[g.transform.childCount];

            int pc = 0;
            foreach (Transform t in g.transform)
            {
                // Slot positions are the children's world positions captured at Start; later moves
                // of the layout objects are not picked up.
                dl.positions[pc++] = t.GetComponent<RectTransform>().position; 
            }
			_layouts.Add(dl);
        }

        // Layout must be set before any EnterMenuItem, because entering writes into Layout.items.
        SetLayoutIndex(0);

        // The tutorial drone offers a cow ball for a football match while its tutorial shows.
        if (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Football)
        {
            EnterMenuItem(DroneType.Tutorial, 0);
        }
    }

    public GameObject GetDroneObject(DroneType type)
    {
        // Each drone is created on its first request and reused afterwards.
        if (_drones[(int)type] == null)
        {
            _drones[(int)type] = InstantiateDrone(type);
        }
        
        if(type == DroneType.RewardNormal || type == DroneType.RewardBig)
        {
            // Reward drones refresh their coin texts on every request, even when reused.
            _drones[(int)type].GetComponent<DroneReward>().UpdateCoinTexts();
        }

        return _drones[(int)type];
    }

    public void SetLayoutIndex(int index)
    {
        Layout = _layouts[index];
    }

    private GameObject InstantiateDrone(DroneType type)
    {
        GameObject drone = null;

        switch (type)
        {
            case DroneType.Replay:
                drone = Instantiate(prefabReplayDrone);
                break;
            case DroneType.Casino:
                drone = Instantiate(prefabCasinoDrone);
                break;
            case DroneType.Tutorial:
                drone = Instantiate(prefabTutorialDrone);
                break;
            case DroneType.IAP:
                drone = Instantiate(prefabIAPDrone);
                break;
            case DroneType.RewardNormal:
                drone = Instantiate(prefabRewardNormalDrone);
                break;
            case DroneType.RewardBig:
                drone = Instantiate(prefabRewardBigDrone);
                break;
            case DroneType.SpecialOffer:
                drone = Instantiate(prefabSpecialOfferDrone);
                break;
            // DroneType.None falls through here, so no drone is created and null is returned.
            default:
                break;
        }

        if(drone == null)
        {
            return null;
        }

        // Parenting under the handler and calling SetHandler lets the item call back into this
        // handler.
        drone.transform.parent = transform;
        drone.GetComponent<DroneMenuItem>().SetHandler(this);
        
        return drone;
    }

    public void EnterMenuItem(DroneType item, int position)
    {
        GameObject drone = GetDroneObject(item);

        // A type with no drone gives null here.
        DroneMenuItem dmi = drone != null ? drone.GetComponent<DroneMenuItem>() : null;

        EnterMenuItem(dmi, position);
    }

    public void EnterMenuItem(DroneMenuItem item, int position)
    {
        // Starts at slot position plus offset, so a drone hiding Up at slot (100, 50) starts at
        // (100, 350) and then moves down into place.
        item.gameObject.transform.position = PositionVector(position) + OffsetVector(item);

        // Entering a slot that already holds another drone replaces the reference without hiding
        // the old drone.
        Layout.items[position] = item;

        item.MoveToPosition(position);
    }

    public Vector2 OffsetVector(DroneMenuItem item)
    {
        if (item.hideDirection == DroneMenuItem.Direction.Up)
        {
            return new Vector2(0, _windowSize.y);
        }
        else if (item.hideDirection == DroneMenuItem.Direction.Down)
        {
            return new Vector2(0, -_windowSize.y);
        }
        else if (item.hideDirection == DroneMenuItem.Direction.Left)
        {
            return new Vector2(-_windowSize.x, 0);
        }
        else if (item.hideDirection == DroneMenuItem.Direction.Right)
        {
            return new Vector2(_windowSize.x, 0);
        }


        return Vector2.zero;
    }

    public void HideMenuItem(DroneMenuItem item)
    {
        // Clears every slot holding this item, so an item entered twice is fully removed.
        for (int i = 0; i < Layout.items.Length; i++)
        {
            if (Layout.items[i] == item)
            {
                Layout.items[i] = null;
            }
        }

        item.MoveToHide();
    }

    public void HideMenuItem(int position)
    {

    }

    public void HideAllMenuItems()
    {
        for (int i = 0; i < Layout.items.Length; i++)
        {
            // Empty slots are skipped.
            if (Layout.items[i] == null)
                continue;

            HideMenuItem(Layout.items[i]);
        }
    }

    public Vector2 PositionVector(int position)
    {
        return Layout.positions[position];
    }
}

/// <summary>
/// positions and items share indexes, and positionAmount is their length.
/// </summary>
public class DroneLayout
{
    public int positionAmount;
    public Vector2[] positions;
    public DroneMenuItem[] items;
}
