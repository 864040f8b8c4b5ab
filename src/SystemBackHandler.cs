using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class SystemBackHandler : MonoBehaviour
{
    
    [SerializeField] private GameObject[] m_ObjectsToEnable;
    [SerializeField] private GameObject[] m_ObjectsToDisable;
    [SerializeField] private UnityEvent onSystemBackPressed;
    
    
    
    private void Update()
    {
        // Android maps the system back button to the escape key. Keyboard.current is null when no
        // keyboard device exists, and then there is no back key to read.
        if (Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame)
        {
            // Objects are disabled before others are enabled, and the event runs last, so an
            // object listed in both arrays ends up enabled.
            foreach (var gObj in m_ObjectsToDisable)
            {
                gObj.SetActive(false);
            }
            foreach (var gObj in m_ObjectsToEnable)
            {
                gObj.SetActive(true);
            }
            
            onSystemBackPressed?.Invoke();
        }
    }
}
