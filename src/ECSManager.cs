/*
 * MonoBehaviour with an empty Awake, so it adds no behaviour.
 */
using DG.Tweening;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

public class ECSManager : MonoBehaviour
{
    private void Awake()
    {
    }
}
