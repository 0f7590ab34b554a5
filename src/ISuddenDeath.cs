using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sudden death hazard of a level, driven by its Arena: Invoke starts it, Retract takes it back
/// (fast or slowly), Stop freezes it where it is and Reset puts it back at its start at once.
/// </summary>
public interface ISuddenDeath
{
    void Invoke();
    void Retract(bool fast);
    void Stop();
    void Reset();

    /// <summary>
    /// Returns the given spawn positions that this hazard leaves free.
    /// </summary>
    List<Vector3> GetFreeSpawnPositions(List<Vector3> positions);

    Utils.SuddenDeathType GetSuddenDeathType();
}
