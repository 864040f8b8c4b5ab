/*
 * Holds the menu and authentication canvases and runs the authentication-view request. The menu is
 * hidden and a loader is shown while an injected spawner builds the view under the authentication
 * canvas.
 */
using UnityEngine;
using Zenject;
namespace UI
{
    public class UIManager : MonoBehaviour
    {
        [SerializeField] private Canvas _cameraSpaceCanvas;
        [SerializeField] private Canvas _autheCanvas;

        [SerializeField] private MenuManager _menuManager;

        [Inject] private AssetsSpawner _assetsSpawner;

        public static UIManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void ShowMenuItems()
        {
            _menuManager.gameObject.SetActive(true);
        }

        public void Authentificate()
        {
            // The loader is shown before the request starts, and each callback hides it.
            PopUpManager.Instance.ShowLoading();
            _menuManager.gameObject.SetActive(false);
            _assetsSpawner.GetAuthenticationView(_autheCanvas.transform,
                view =>
                {
                    // On success only the loader is hidden. The menu stays off while the
                    // authentication view is in use.
                    PopUpManager.Instance.HideLoading();
                },
                (message, error) =>
                {
                    // A failed fetch shows its error: Try again fetches the view again, Cancel
                    // brings the menu back.
                    PopUpManager.Instance.HideLoading();
                    // The format string receives the callback's message and error as arguments 0
                    // and 1.
                    PopUpManager.Instance.ShowErrorPopUp(
                        string.Format(Scriptables.Messages.Instance.AssetUploadingErrorMessage, message, error),
                        Authentificate, ShowMenuItems);
                });
        }
    }
}
