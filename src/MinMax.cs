/*
 * Serializable float range with inclusive bounds: Include tests membership, Clamp limits a value
 * via Mathf.Clamp, and normalizedFull spans 0 to 1.
 */
using UnityEngine;
[System.Serializable]
public struct MinMax
{
    public static readonly MinMax normalizedFull = new MinMax(0f, 1f);

    public float min;
    public float max;

    public MinMax(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
    public bool Include(float value)
    {
        return value >= min && value <= max;
    }
    public float Clamp(float value)
    {
        return Mathf.Clamp(value, min, max);
    }
}
