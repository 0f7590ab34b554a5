/*
 * Sudden-death hazard that lowers a single spikes object from just above the screen to the bottom
 * and raises it again, run as a small state machine in FixedUpdate. Awake builds the spikes
 * hidden, 50 units above the top-middle of the main camera's view. Invoke shows them and starts
 * the descent, or holds them if they are already down. Retract sends them up slowly or fast, and
 * they hide once they are back on top. Stop freezes them wherever they are; Reset snaps them to
 * the top and hides them. While the spikes are in play, GetFreeSpawnPositions drops spawn points
 * that have something nearby.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuddenDeathSpikes : MonoBehaviour, ISuddenDeath
{
    private SuddenDeathState _state;

    private GameObject _spikes;
    private Transform _spikesTransform;
    
    private Vector3 _downStep;
    private Vector3 _upStep;
    private Vector3 _fastRetractStep;
    
    private Vector3 _highestPosition;
    private Vector3 _lowestPosition;

    /// <summary>
    /// Speeds in world units per second; the step vectors in Awake are scaled by fixedDeltaTime.
    /// </summary>
    private float _descentSpeed = -10f;
    /// <summary>
    /// Five times slower than the descent: with a travel distance D, going down takes D/10 s and a
    /// slow retract D/2 s.
    /// </summary>
    private float _ascentSpeed = 2f;
    private float _fastRetractSpeed = 25f;

    void Awake() {
        _downStep = new Vector3(0, _descentSpeed, 0);
        _upStep = new Vector3(0, _ascentSpeed, 0);
        _fastRetractStep = new Vector3(0, _fastRetractSpeed, 0); 

        _state = SuddenDeathState.Inactive;
        Vector3 topMiddlePosition = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1f, Camera.main.nearClipPlane));
        // Spikes park 50 units above the visible top so they start fully out of view.
        _highestPosition = topMiddlePosition + new Vector3(0, 50, 0);

        Vector3 bottomMiddlePosition = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0f, Camera.main.nearClipPlane));
        _lowestPosition = bottomMiddlePosition;


        _spikes = (GameObject) Instantiate(Resources.Load("Sudden Death Prefabs/Spikes"), _highestPosition, Quaternion.identity);
        _spikes.transform.parent = gameObject.transform;
        _spikesTransform = _spikes.transform;

        _spikes.SetActive(false);
    }

    void FixedUpdate() {
        switch (_state) {
            case SuddenDeathState.Inactive:
                break;

            case SuddenDeathState.Descending:
                _spikesTransform.position += _downStep * Time.fixedDeltaTime;

                // Clamping to the bottom stops an overshoot from the last step.
                if (_spikesTransform.position.y <= _lowestPosition.y) {
                    _spikesTransform.position = _lowestPosition;
                    _state = SuddenDeathState.Stationary;
                }
                break;

            case SuddenDeathState.Ascending:
                _spikesTransform.position += _upStep * Time.fixedDeltaTime;

                // On reaching the top the spikes are hidden and the state returns to Inactive, so
                // a later Invoke starts a fresh descent.
                if (_spikesTransform.position.y >= _highestPosition.y) {
                    _spikesTransform.position = _highestPosition;
                    _state = SuddenDeathState.Inactive;
                    _spikes.SetActive(false);
                }
                break;

            case SuddenDeathState.FastRetracting:
                // A fast retract at 25 units/s takes D/25 s, versus D/2 s for the slow ascent.
                _spikesTransform.position += _fastRetractStep * Time.fixedDeltaTime;

                if (_spikesTransform.position.y >= _highestPosition.y) {
                    _spikesTransform.position = _highestPosition;
                    _state = SuddenDeathState.Inactive;
                    _spikes.SetActive(false);
                }
                break;

            case SuddenDeathState.Stationary:
                // Stationary waits for Retract, Reset or Invoke; nothing moves here.
                break;
        }
    }

    public void Retract(bool fastRetract) {
        // Ignored when Inactive, so retracting hidden spikes does not make them move.
        if (_state != SuddenDeathState.Inactive) {
            if (fastRetract) {
                _state = SuddenDeathState.FastRetracting;
            } else {
                _state = SuddenDeathState.Ascending;
            }
        }
    }

    public void Invoke() {
        // Exact vector equality, so only spikes clamped exactly at the bottom count as down.
        // Invoked while ascending or fast retracting, they turn around and descend again.
        if (_spikesTransform.position.Equals(_lowestPosition)) {
            _state = SuddenDeathState.Stationary;
        } else if (_spikesTransform.position.y > _lowestPosition.y) {
            _state = SuddenDeathState.Descending;
        }

        _spikes.SetActive(true);
    }

    public void Stop() {
        // Freezes the spikes at their current height without hiding them. From Inactive this
        // leaves them hidden, but a later Invoke still sends them down.
        _state = SuddenDeathState.Stationary;
    }

    public void Reset() {
        _spikesTransform.position = _highestPosition;
        _state = SuddenDeathState.Inactive;
        _spikes.SetActive(false);
    }

    public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions) {
        List<Vector3> freePositions = new List<Vector3>();

        // Layer mask value 256, which selects the single layer with bit 8 set.
        int allSpawnsMask = 256;
        foreach (Vector3 position in positions) {
            // A position counts as free only when no collider on that layer lies within 50 units
            // of it.
            int detected = Physics2D.OverlapCircleAll(position, 50f, allSpawnsMask).Length;

            if (detected == 0) {
                freePositions.Add(position);
            }
        }

        // Can be empty when every candidate position is blocked.
        return freePositions;
    }

    public Utils.SuddenDeathType GetSuddenDeathType() {
        return Utils.SuddenDeathType.Spikes;
    }
}
