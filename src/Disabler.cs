/*
 * Sets every GameObject in the inspector-assigned array inactive, in array order, whenever
 * DisableGameobjects is called.
 */
using UnityEngine;

public class Disabler : MonoBehaviour
{
    [SerializeField] private GameObject[] m_ObjectsToDisable;
    
    public void DisableGameobjects()
    {
        for (int i = 0; i < m_ObjectsToDisable.Length; i++)
        {
            m_ObjectsToDisable[i].SetActive(false);
        }
    }
}
