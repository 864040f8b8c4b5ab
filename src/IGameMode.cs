/*
 * Static hub: Enter raises OnModeChanged with true, and Exit raises it with false.
 */
using System;

public static class IGameMode
{
    public static event Action<bool> OnModeChanged;

    public static void Enter()
    {
        OnModeChanged?.Invoke(true);
    }

    public static void Exit()
    {
        OnModeChanged?.Invoke(false);
    }
}
