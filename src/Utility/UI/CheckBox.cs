/*
 * A toggle that shows or hides its check image. A click flips the value and raises OnChecked,
 * while ForceSetValue changes the value and the image without raising it. When _uncheckOnDisable
 * is set, disabling resets the value to false without raising the event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utility.UI
{
    public class CheckBox : MonoBehaviour
    {
        [SerializeField] protected Image _check;
        [SerializeField] protected bool _value;
        [SerializeField] private bool _uncheckOnDisable = true;

        public event System.Action<bool> OnChecked;

        public bool IsChecked{ get => _value;}
        

        private void OnDisable()
        {
            if(_uncheckOnDisable)
            ForceSetValue(false);
        }

        public virtual void OnClicked()
        {
            _value = !_value;
            _check.gameObject.SetActive(_value);
            OnChecked?.Invoke(_value);
        }

        public void ForceSetValue(bool value)
        {
            _value = value;
            _check.gameObject.SetActive(_value);
        }
    }
}
