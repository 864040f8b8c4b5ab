/*
 * Deactivates every non-null object in a serialized list when the Button on the same GameObject is
 * clicked. The click listener is attached once, in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class DisablerButton : MonoBehaviour
    {
        [SerializeField] private List<GameObject> _objectsToDisable;

        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();

            button.onClick.AddListener(DisableObjects);
        }

        private void DisableObjects()
        {
            foreach (var objectToDisable in _objectsToDisable)
                if (objectToDisable != null)
                    objectToDisable.SetActive(false);
        }
}
}
