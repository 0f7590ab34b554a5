/*
 * Raises and lowers a body of liquid as a sudden-death hazard. Awake reads the liquid type and
 * height limits from the scene's Arena, loads the matching sprites and spawns the liquid prefab as
 * a child at its lowest position. Invoke, Retract, Stop and Reset only change the state or
 * position; FixedUpdate then moves the liquid each physics step until it reaches a limit. While
 * enabled, a coroutine cycles the surface sprites through three frames, except for lava.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class SuddenDeathWater : MonoBehaviour, ISuddenDeath
{
    public enum WaterType
    {
        Water = 0,
        Acid = 1,
        PumpkinJuice = 2,
        Lava = 3
    }

    public WaterType waterType;

    public bool isStatic;

    /// <summary>
    /// Current movement phase; set by the public commands and by FixedUpdate when a limit is
    /// reached.
    /// </summary>
    protected SuddenDeathState state;

    protected Transform _water;
    protected Transform _waterBack1;
    protected SpriteRenderer _waterFrontLeftRenderer;
    protected SpriteRenderer _waterFrontRightRenderer;
    protected SpriteRenderer _waterBackLeftRenderer;
    protected SpriteRenderer _waterBackRightRenderer;

    /// <summary>
    /// Next surface frame to show, 1 to 3; kept across disable so the animation resumes where it
    /// stopped.
    /// </summary>
    protected int _currentFrame = 1;

    protected Sprite _frontBottomSprite;

    protected Sprite _frontSprite1;
    protected Sprite _frontSprite2;
    protected Sprite _frontSprite3;

    protected Sprite _backSprite1;
    protected Sprite _backSprite2;
    protected Sprite _backSprite3;

    /// <summary>
    /// Speeds are in units per second; FixedUpdate scales the matching step by Time.fixedDeltaTime.
    /// </summary>
    protected float _descentSpeed = -2f;
    protected float _ascentSpeed = 7f;
    private float _fastRetractSpeed = -25f;

    private Vector3 _fastRetractStep;
    protected Vector3 _downStep;
    protected Vector3 _upStep;

    protected Vector3 _highestPosition;
    protected Vector3 _lowestPosition;

    protected virtual void Awake()
    {
        string spriteType = "water";

        Arena arena = FindObjectOfType<Arena>();
        // The arena's setting replaces whatever value this component had in the editor.
        waterType = arena.suddenDeathWaterType;

        switch (waterType)
        {
            case WaterType.Water:
                spriteType = "water";
                break;
            case WaterType.Acid:
                spriteType = "acid";
                break;
            case WaterType.PumpkinJuice:
                spriteType = "pumpkinjuice";
                break;
            case WaterType.Lava:
                spriteType = "lava";
                break;
        }

        // Lava loads no sprites here, and SwitchFrames leaves it untouched.
        if (waterType != WaterType.Lava)
        {
            _frontBottomSprite = SingletonBase<AssetManager>.Instance.GetSprite(spriteType + "_front_bottom");
            _frontSprite1 = SingletonBase<AssetManager>.Instance.GetSprite(spriteType + "1_front_top");
            _frontSprite2 = SingletonBase<AssetManager>.Instance.GetSprite(spriteType + "2_front_top");
            _frontSprite3 = SingletonBase<AssetManager>.Instance.GetSprite(spriteType + "3_front_top");

            _backSprite2 = SingletonBase<AssetManager>.Instance.GetSprite(spriteType + "_back2");
            _backSprite1 = SingletonBase<AssetManager>.Instance.GetSprite(spriteType + "_back1");
            _backSprite3 = SingletonBase<AssetManager>.Instance.GetSprite(spriteType + "_back3");
        }

        _downStep = new Vector3(0, _descentSpeed, 0);
        _upStep = new Vector3(0, _ascentSpeed, 0);
        _fastRetractStep = new Vector3(0, _fastRetractSpeed, 0);

        state = SuddenDeathState.Inactive;

        float bottomHeight;

        if (waterType == WaterType.Lava)
        {
            bottomHeight = -80;
        }
        else
        {
            // bottomHeight feeds the position formulas below; for non-lava it is the bottom
            // sprite's height, so that sprite must have loaded.
            bottomHeight = _frontBottomSprite.bounds.size.y;
        }

        // Heights are measured up from the level's bottom edge: with a level height of 720, a
        // 64-unit bottom sprite and maxWaterHeight 200, the highest y is -360 - 32 + 200 = -192;
        // lava's -80 adds 40 instead.
        _highestPosition = new Vector3(0, -GlobalConstants.LevelHeightInPixels / 2 - (bottomHeight / 2) + arena.maxWaterHeight, 0);
        _lowestPosition = new Vector3(0, -GlobalConstants.LevelHeightInPixels / 2 - (bottomHeight / 2) + arena.minWaterHeight, 0);

        if (waterType == WaterType.Lava)
        {
            // The liquid starts at its lowest position, matching the Inactive state set above.
            GameObject water = (GameObject)Instantiate(Resources.Load("Sudden Death Prefabs/Lava"), _lowestPosition, Quaternion.identity);
            _water = water.transform;
            _water.transform.parent = gameObject.transform;
        }
        else
        {
            GameObject water = (GameObject)Instantiate(Resources.Load("Sudden Death Prefabs/Water"), _lowestPosition, Quaternion.identity);
            _water = water.transform;
            _water.transform.parent = gameObject.transform;

            // These four renderers are what SwitchFrames animates; only the non-lava prefab is
            // searched for them.
            _waterFrontLeftRenderer = _water.FindChild("frontLeft").gameObject.GetComponent<SpriteRenderer>();
            _waterBackLeftRenderer = _water.FindChild("backLeft").gameObject.GetComponent<SpriteRenderer>();
            _waterFrontRightRenderer = _water.FindChild("frontRight").gameObject.GetComponent<SpriteRenderer>();
            _waterBackRightRenderer = _water.FindChild("backRight").gameObject.GetComponent<SpriteRenderer>();

            SpriteRenderer frontBottom = _water.FindChild("frontBottom").gameObject.GetComponent<SpriteRenderer>();

            frontBottom.sprite = _frontBottomSprite;
        }
    }

    protected virtual void OnEnable()
    {
        // Started by name so OnDisable can stop it by the same name; a coroutine started from an
        // IEnumerator cannot be stopped by its name.
        StartCoroutine("SwitchFrames");
    }

    protected virtual void OnDisable()
    {
        StopCoroutine("SwitchFrames");
    }

    protected virtual void FixedUpdate()
    {
        // A static instance never moves, whatever state the commands set.
        if (!isStatic)
        {
            switch (state)
            {
                case SuddenDeathState.Inactive:
                    break;
                case SuddenDeathState.Descending:
                    _water.position += _downStep * Time.fixedDeltaTime;
                    // Both downward states snap to the lowest point and end Inactive, the one
                    // state in which Retract does nothing.
                    if (_water.position.y <= _lowestPosition.y)
                    {
                        _water.position = _lowestPosition;
                        state = SuddenDeathState.Inactive;
                    }
                    break;
                case SuddenDeathState.Ascending:
                    _water.position += _upStep * Time.fixedDeltaTime;
                    // Snapping to exactly _highestPosition lets Invoke's exact equality test
                    // recognise the top later; the liquid then holds in Stationary.
                    if (_water.position.y >= _highestPosition.y)
                    {
                        _water.position = _highestPosition;
                        state = SuddenDeathState.Stationary;
                    }
                    break;
                case SuddenDeathState.FastRetracting:
                    _water.position += _fastRetractStep * Time.fixedDeltaTime;
                    if (_water.position.y <= _lowestPosition.y)
                    {
                        _water.position = _lowestPosition;
                        state = SuddenDeathState.Inactive;
                    }
                    break;
                case SuddenDeathState.Stationary:
                    break;
            }
        }
    }

	private IEnumerator SwitchFrames() {
        // Do not update Lava
        if (waterType == WaterType.Lava) yield break;

        // Loops until stopped; each pass shows one frame on all four renderers, advances 1, 2, 3
        // and wraps back to 1, then waits 0.13 seconds.
        while(true) {
			switch (_currentFrame) {
                case 1:
                    _waterFrontLeftRenderer.sprite = _frontSprite1;
                    _waterBackLeftRenderer.sprite = _backSprite1;
                    _waterFrontRightRenderer.sprite = _frontSprite1;
                    _waterBackRightRenderer.sprite = _backSprite1;
                    break;
                case 2:
                    _waterFrontLeftRenderer.sprite = _frontSprite2;
                    _waterBackLeftRenderer.sprite = _backSprite2;
                    _waterFrontRightRenderer.sprite = _frontSprite2;
                    _waterBackRightRenderer.sprite = _backSprite2;
                    break;
                case 3:
                    _waterFrontLeftRenderer.sprite = _frontSprite3;
                    _waterBackLeftRenderer.sprite = _backSprite3;
                    _waterFrontRightRenderer.sprite = _frontSprite3;
                    _waterBackRightRenderer.sprite = _backSprite3;
                    break;
            }

            _currentFrame++;

            if (_currentFrame > 3) {
                _currentFrame = 1;
            }

            yield return new WaitForSeconds(0.13f);
        }
    }

    public void Retract(bool fastRetract)
    {
        Debug.Log("Water Retract");
        // Retracting while Inactive is ignored, so a call while the liquid rests at the bottom
        // does not start it moving.
        if (state != SuddenDeathState.Inactive)
        {
            if (fastRetract)
            {
                state = SuddenDeathState.FastRetracting;
            }
            else
            {
                state = SuddenDeathState.Descending;
            }
        }
    }

    public void Invoke()
    {
        Debug.Log("Water Invoke");
        // Exactly at the top it just holds; below the top it rises; above the top the state is
        // left unchanged.
        if (_water.position.Equals(_highestPosition))
        {
            state = SuddenDeathState.Stationary;
        }
        else if (_water.position.y < _highestPosition.y)
        {
            state = SuddenDeathState.Ascending;
        }
    }

    public void Stop()
    {
        // Freezes the liquid wherever it is until the next Invoke or Retract.
        state = SuddenDeathState.Stationary;
    }

    public void Reset()
    {
        // Jumps straight to the bottom without animating, unlike Retract.
        _water.position = _lowestPosition;
        state = SuddenDeathState.Inactive;
    }

    public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions)
    {
        List<Vector3> freePositions = new List<Vector3>();

        // Only colliders on layer 4 count as blocking.
        int layerMask = 1 << 4;

        foreach (Vector3 position in positions)
        {
            // A radius of 0 tests just the point itself; positions with no layer-4 collider there
            // are returned in their original order, and an empty input gives an empty list.
            Collider2D[] colliders = Physics2D.OverlapCircleAll(position, 0, layerMask);

            if (colliders.Length == 0)
            {
                freePositions.Add(position);
            }
        }

        return freePositions;
    }

    public SuddenDeathType GetSuddenDeathType()
    {
        if (isStatic)
        {
            return SuddenDeathType.StaticWater;
        }

        return SuddenDeathType.Water;
    }
}
