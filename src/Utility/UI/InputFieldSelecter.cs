/*
 * Switches a text field between focused and idle: ActivateInput hides the membrane object and
 * focuses the field, and DeactivateInput shows the membrane again and removes focus.
 */
using TMPro;
using UnityEngine;
using Utility.UI;

namespace Utility.UI
{
    public class InputFieldSelecter : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _input;
        [SerializeField] private GameObject _membrane;

        private void Update()
        {
        }

        public void ActivateInput()
        {
            _membrane.SetActive(false);
            _input.ActivateInputField();
        }

        public void DeactivateInput()
        {
            _membrane.SetActive(true);
            _input.DeactivateInputField();
        }
    }
}
