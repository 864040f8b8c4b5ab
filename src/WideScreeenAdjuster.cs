/*
 * In Awake, if this rect is wider than half its height, centres its anchors and narrows it to 0.5
 * × height, truncated to an int, keeping the height.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class WideScreeenAdjuster : MonoBehaviour
{
    void Awake()
    {
        var tf = this.transform as RectTransform;

        var maxRate = 0.5f;
        // For example, 1080×1920 gives a ratio of 0.5625, which exceeds 0.5, so the width becomes
        // 960.
        if(maxRate < tf.rect.size.x / tf.rect.size.y)
        {
            var width = (int)(maxRate * tf.rect.size.y);
            var newSize = new Vector2(width, tf.rect.size.y);
            Debug.Log(newSize);
            // With both anchors centred, sizeDelta is the rect's absolute size.
            tf.anchorMin = tf.anchorMax = new Vector2(0.5f, 0.5f);
            tf.sizeDelta = newSize;
        }
    }
}
