/*
 * Declares an empty MonoBehaviour component with no fields or behavior.
 */
using Data;
using UnityEngine;

namespace UI
{
    public class AlbomImageSeter : MonoBehaviour
    {
    }
}
