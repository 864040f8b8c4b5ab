/*
 * Mirrors this object's enabled state into RuntimeData.GameMode; listeners are invoked before the
 * flag changes, so they still read the old value.
 */
using System;
using UnityEngine;

public class GameModeActivityChecker : MonoBehaviour
{
    public static event Action<bool> OnGameModeActivated;
    private void OnEnable()
    {
        OnGameModeActivated?.Invoke(true);
        RuntimeData.GameMode = true;
    }
    private void OnDisable()
    {
        OnGameModeActivated?.Invoke(false);
        RuntimeData.GameMode = false;
    }
}
