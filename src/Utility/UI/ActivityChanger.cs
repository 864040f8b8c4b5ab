/*
 * Gives UI elements a two-state look behind one abstract pair of calls. The color variant paints
 * each configured Graphic with its active or inactive color, and subclasses can add more changes
 * on top of the base calls.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Utility.UI
{
    public abstract class ActivityChanger : MonoBehaviour
    {
        public abstract void SetActive();
        public abstract void SetInactive();
    }


    public class ActivityChangerColorOriented : ActivityChanger
    {
        [SerializeField] protected ItemColorData[] _colorItems;

        public override void SetActive()
        {
            foreach (var item in _colorItems)
            {
                item.graphic.color = item.colorActive;
            }
        }

        public override void SetInactive()
        {
            foreach (var item in _colorItems)
            {
                item.graphic.color = item.colorInactive;
            }
        }

        /// <summary>
        /// Serializable so that each graphic and its two colors can be set per entry in the
        /// inspector.
        /// </summary>
        [System.Serializable]
        public class ItemColorData
        {
            public Graphic graphic;
            public Color colorActive;
            public Color colorInactive;
        }
    }
}
