/*
 * Singleton asset of tuning values: raycast length, a transformation distance, maximum texture
 * resolutions for uploads, render-texture sizes, album and media count, size and duration limits,
 * a minimum password length, a loading material and a guest time limit. The values come from the
 * inspector, with code defaults. Layers, Messages and LocalAddressables load at startup, but
 * LoadAsset here has no startup attribute, so the first read of Instance does the blocking load.
 */
using System;
using UnityEngine;

namespace Scriptables
{
    [CreateAssetMenu(fileName = "Settings", menuName = "ScriptableObjects/Settings")]
    public class Settings : AutoLoaded
    {
        #region Inspector fields

        /// <summary>
        /// Has no code default, so it stays 0 unless the asset sets it.
        /// </summary>
        [SerializeField] private float _raycastLenght;

        [SerializeField] private float _starToImageTransformationDistance = 30;

        [Header("Textures max resolutions for resizing after uploading")]
        [SerializeField] private int _advertisementTextureMaxResolution = 600;
        [SerializeField] private int _personalTextureMaxResolution = 600;
        [SerializeField] private int _profileMainTextureMaxResolution = 600;

        [Header("Render textures resolutions for dynamic creation")]
        [SerializeField] private int _renderTextureLow = 300;
        [SerializeField] private int _renderTextureMedium = 600;
        [SerializeField] private int _renderTextureHigh = 1000;

        [Header("Alboms and medias")]
        [SerializeField] private int _advertisementMediasMaxCount = 15;
        [SerializeField] private int _personalAlbomMediasMaxCount = 15;
        /// <summary>
        /// Personal album count limit, separate from the per-album media limit above it.
        /// </summary>
        [SerializeField] private int _personalAlbomsMaxCount = 5;

        [SerializeField] private int _advertisementMediaMaxSize = 100;
        [SerializeField] private int _personalMediaMaxSize = 100;
        [SerializeField] private int _profileMainMediaMaxSize = 100;

        [SerializeField] private int _profileMainMediaMaxDuration = 5;

        [Header("Authenticatio")]
        [SerializeField] private int _passwordMinLenght = 8;

        /// <summary>
        /// Has no default, so it is null unless it is assigned in the asset.
        /// </summary>
        [SerializeField] private Material _textureLoadingMaterial;
        /// <summary>
        /// Only the number is stored here; its unit is decided wherever the value is used.
        /// </summary>
        [SerializeField] private int _guestModeLimitTime = 30;

        #endregion Inspector fields

        private const string assetPath = "Assets/AppSettings/Settings.asset";
        private static Settings _instance;

        #region Public properties
        public float RaycastLenght => _raycastLenght;

        public float StarToImageTransformationDistance => _starToImageTransformationDistance;

        public int AdvertisementTextureMaxResolution => _advertisementTextureMaxResolution;
        public int PersonalTextureMaxResolution => _personalTextureMaxResolution;
        public int ProfileMainTextureMaxResolution => _profileMainTextureMaxResolution;

        public int RenderTextureLow => _renderTextureLow;
        public int RenderTextureMedium => _renderTextureMedium;
        public int RenderTextureHigh => _renderTextureHigh;


        public int AdvertisementMediasMaxCount => _advertisementMediasMaxCount;
        public int PersonalAlbomMediasMaxCount => _personalAlbomMediasMaxCount;
        public int PersonalAlbomsMaxCount => _personalAlbomsMaxCount;

        public int AdvertisementMediaMaxSize => _advertisementMediaMaxSize;
        public int PersonalMediaMaxSize => _personalMediaMaxSize;
        public int ProfileMainMediaMaxSize => _profileMainMediaMaxSize;

        public int ProfileMainMediaMaxDuration => _profileMainMediaMaxDuration;

        public int PasswordMinLenght => _passwordMinLenght;

        public Material TextureLoadingMaterial => _textureLoadingMaterial;
        public int GuestModeLimitTime => _guestModeLimitTime;
        #endregion Public properties

        #region Public methods
        /// <summary>
        /// Maps the enum to the matching inspector field: with the defaults, Low gives 300, Medium
        /// 600 and Heigh 1000. Any other value, such as an undefined cast integer, throws
        /// NotImplementedException.
        /// </summary>
        public int GetRenderTextureMaxResolution(RenderTextureResolution resolution)
        {
            return resolution switch
            {
                RenderTextureResolution.Low => RenderTextureLow,
                RenderTextureResolution.Medium => RenderTextureMedium,
                RenderTextureResolution.Heigh => RenderTextureHigh,
                _ => throw new NotImplementedException(),
            };
        }
        #endregion

        #region Instance editor properties
        public static Settings Instance
        {
            get
            {
                // The first read loads the asset. If the load fails, _instance stays null and each
                // later read retries the blocking load.
                if (_instance == null)
                {
                    LoadAsset();
                }

                return _instance;
            }
        }
        #endregion

        #region Instance editor methods

        /// <summary>
        /// Only Instance calls this, because no startup hook triggers it.
        /// </summary>
        private static void LoadAsset()
        {
            _instance = LoadAsset<Settings>(assetPath);
        }

        #endregion Instance editor methods
    }
}
