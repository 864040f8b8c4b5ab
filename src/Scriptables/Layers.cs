/*
 * Singleton settings asset that exposes a world-media layer name and two integer dividers. It is
 * loaded from a fixed Addressables path before the first scene loads.
 */
using UnityEngine;

namespace Scriptables
{
    [CreateAssetMenu(fileName = "Layers", menuName = "ScriptableObjects/Layers")]
    public class Layers : AutoLoaded
    {
        [SerializeField] private string _worldMedia = "WorldMedia";

        [SerializeField] private int _pivotableLayerDivider = 2;
        [SerializeField] private int _movableLayerDivider = 3;

        private const string assetPath = "Assets/AppSettings/Layers.asset";
        private static Layers _instance;

        public string WorldMedia => _worldMedia;

        public int PivotableLayerDivider => _pivotableLayerDivider;
        public int MovableLayerDivider => _movableLayerDivider;

        public static Layers Instance
        {
            get
            {
                // Unity's null check is also true for a destroyed asset, so a failed or lost
                // startup load is retried here; Instance stays null if this load fails too.
                if (_instance == null)
                {
                    LoadAsset();
                }

                return _instance;
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void LoadAsset()
        {
            _instance = LoadAsset<Layers>(assetPath);
        }
    }
}
