/*
 * Scene singleton set in Awake; Vibrate takes a duration, but its body is empty, so it does
 * nothing.
 */
using DG.Tweening;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void Vibrate(float duretion = 0.09f)
    {
    }
}
