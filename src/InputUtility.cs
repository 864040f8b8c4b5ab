/*
 * Reports whether any UI raycaster of the current EventSystem hits something at a screen point,
 * reusing one static result list that each call clears first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public static class InputUtility
{
    private static readonly List<RaycastResult> _raysastResults = new List<RaycastResult>();
    
    public static bool IsGUIOverScreenPoint(Vector2 pos)
    {
        PointerEventData pointEventData = new(EventSystem.current)
        {
            position = pos
        };

        _raysastResults.Clear();

        EventSystem.current.RaycastAll(pointEventData, _raysastResults);


        return _raysastResults.Count > 0;
    }
    
}
