/*
 * Turns off input raycasting through InputManager for as long as this object is enabled.
 */
using UnityEngine;
using Utility.UI;

namespace Utility.UI
{
    public class InputDisabler : MonoBehaviour
    {
        private void OnEnable()
        {
            InputManager.Instance.DisableRaycast();
        }

        private void OnDisable()
        {
            InputManager.Instance.EnableRaycast();
        }
    }
}
