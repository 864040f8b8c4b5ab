/*
 * Sets every GameObject in the inspector-assigned array active, in array order, whenever
 * EnbleGameobjects is called.
 */
using UnityEngine;

public class Enabler : MonoBehaviour
{
    [SerializeField] private GameObject[] m_ObjectsToEnable;
    
    public void EnbleGameobjects()
    {
        for (int i = 0; i < m_ObjectsToEnable.Length; i++)
        {
            m_ObjectsToEnable[i].SetActive(true);
        }
    }
}
