/*
 * Logs this RectTransform's sizeDelta each time the object is enabled.
 */
using UnityEngine;

namespace Utility.UI
{
    public class ScalerToMatchParent : MonoBehaviour
    {
        private void OnEnable()
        {
            Debug.Log((transform as RectTransform).sizeDelta);

        }
    }
}
