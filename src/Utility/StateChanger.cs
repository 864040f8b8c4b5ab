/*
 * Switches a group of objects in one call: every object in the disable list is turned off, then
 * every object in the enable list is turned on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utility
{

    public class StateChanger : MonoBehaviour
    {
        [SerializeField] private List<GameObject> _objectsToEnable;
        [SerializeField] private List<GameObject> _objectsToDisable;

        public void ChangeState()
        {
            // Disabling runs first, so an object that appears in both lists ends up active.
            foreach (var item in _objectsToDisable)
            {
                item.SetActive(false);
            }
            foreach (var item in _objectsToEnable)
            {
                item.SetActive(true);
            }
        }
    }
}
