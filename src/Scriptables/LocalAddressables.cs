/*
 * Singleton asset holding Addressables prefab references for the post, profile and feed screens.
 * It is loaded from a fixed path before the first scene and reloaded lazily by Instance. The class
 * only stores and returns the references and loads none of the prefabs.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Scriptables
{
    [CreateAssetMenu(fileName = "LocalAddressables", menuName = "ScriptableObjects/LocalAddressables")]
    public class LocalAddressables : AutoLoaded
    {
        #region Post
        [Header("Post")]
        [SerializeField] private AssetReferenceGameObject _advertisementMaker;
        /// <summary>
        /// The misspelled serialized names must stay as they are: renaming a serialized field drops
        /// the value already stored in the asset.
        /// </summary>
        [SerializeField] private AssetReferenceGameObject _advertisementUpoadingSuccessView;
        [SerializeField] private AssetReferenceGameObject _advertisementUpoadingSuccessButterfly;
        #endregion

        #region Profile
        [Header("My Profile")]
        [SerializeField] private AssetReferenceGameObject _myProfile;
        [SerializeField] private AssetReferenceGameObject _otherProfile;
        [SerializeField] private AssetReferenceGameObject _authenticator;
        #endregion

        #region Feed
        [Header("Feed")]
        [SerializeField] private AssetReferenceGameObject _adsFeedViewer;
        #endregion

        private const string assetPath = "Assets/AppSettings/LocalAddressables.asset";
        private static LocalAddressables _instance;

        #region Properties

        #region Post
        public AssetReferenceGameObject AdvertisementMaker => _advertisementMaker;
        /// <summary>
        /// The public name is spelled correctly, while the field keeps the spelling under which the
        /// inspector value is stored.
        /// </summary>
        public AssetReferenceGameObject AdvertisementUploadingSuccessView => _advertisementUpoadingSuccessView;
        /// <summary>
        /// This property keeps the field's spelling, so callers must use this exact name.
        /// </summary>
        public AssetReferenceGameObject AdvertisementUpoadingSuccessButterfly => _advertisementUpoadingSuccessButterfly;
        #endregion

        #region Profile
        public AssetReferenceGameObject MyProfile => _myProfile;
        public AssetReferenceGameObject OtherProfile => _otherProfile;
        public AssetReferenceGameObject Authenticator => _authenticator;
        #endregion

        #region Feed
        public AssetReferenceGameObject AdsFeedViewer => _adsFeedViewer;
        #endregion

        public static LocalAddressables Instance
        {
            get
            {
                // Reloads when the startup load failed or the asset was destroyed; a second
                // failure returns null again.
                if (_instance == null)
                {
                    LoadAsset();
                }

                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Runs before the first scene loads, so scene objects find Instance filled if the load
        /// succeeded.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void LoadAsset()
        {
            _instance = LoadAsset<LocalAddressables>(assetPath);
        }
    }
}
