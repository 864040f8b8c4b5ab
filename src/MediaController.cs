/*
 * An empty component that declares no fields and no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Zenject;


public class MediaController : MonoBehaviour
{
}
