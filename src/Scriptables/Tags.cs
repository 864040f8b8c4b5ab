/*
 * Provides tag name strings from a ScriptableObject asset, reached through a static Instance
 * loaded from a fixed asset path. The asset is loaded before the splash screen and again on demand
 * whenever the reference is null. Values saved in the asset override the field defaults.
 */
using UnityEngine;


namespace Scriptables
{
    [CreateAssetMenu(fileName = "Tags", menuName = "ScriptableObjects/Tags")]
    public class Tags : AutoLoaded
    {
        private const string assetPath = "Assets/AppSettings/Tags.asset";


        //---------------------[[FILEDS]]---------------------
        #region [[FIELDS]]
        [SerializeField] private string _media = "Media";
        [SerializeField] private string _planet = "Planet";
        [SerializeField] private string _camera = "Camera";
        [SerializeField] private string _cameraTrigger = "CameraTrigger";
        
        private static Tags _instance;
        #endregion
        //---------------------[[PROPERTIES]]---------------------
        #region [[PROPERTIES]]
        public static Tags Instance
        {
            get
            {
                // Unity's overloaded null check is also true for a destroyed asset, so this
                // reloads it rather than returning a dead reference.
                if (_instance == null)
                    LoadAsset();
                return _instance;
            }
        }

        public string Media => _media;
        public string Planet => _planet;
        public string Camera => _camera;
        public string CameraTrigger => _cameraTrigger;
        #endregion


        //---------------------[[LOGIC METHODS]]---------------------
        #region [[LOGIC METHODS]]
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSplashScreen)]
        private static void LoadAsset() => _instance = LoadAsset<Tags>(assetPath);
        #endregion
    }
}
