/*
 * Central entry point for modal UI feedback, reached through the static Instance assigned in
 * Awake. It keeps a count of callers that have blocked input through one shared disabler. It shows
 * and hides a loader together with one of two input blockers, and spawns disappearing messages
 * under its own transform. Each kind of prompt becomes a ShowWithOneButton or ShowWithTwoButton
 * call on PopUpController, with fixed button labels and red coloring for error and delete prompts.
 * Every prompt passes an empty title.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

namespace UI
{
    public class PopUpManager : MonoBehaviour
    {
        [SerializeField] GameObject _uiInputDisabler;
        [SerializeField] GameObject _inputDisablerTransparent;
        [SerializeField] GameObject _inputDisablerTranslucent;
        [SerializeField] GameObject _simpleLoader;

        [SerializeField] PopUpController _popUpController;
        [SerializeField] DisappearingPopUp _disappearingPopUpPrefab;

        public static PopUpManager Instance { get; private set; }
        /// <summary>
        /// Number of outstanding DisableUiInput calls. The shared disabler stays active while this
        /// count is above zero.
        /// </summary>
        int _uiInputDisableCount = 0;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Calls must be paired with EnableUiInput. Two disables need two enables before input
        /// returns.
        /// </summary>
        public void DisableUiInput()
        {
            _uiInputDisabler.SetActive(true);
            _uiInputDisableCount++;
        }

        public void EnableUiInput()
        {
            _uiInputDisableCount--;
            // The count is clamped at zero, so an extra EnableUiInput cannot push it negative.
            // Without the clamp, the next DisableUiInput would leave the count at zero while the
            // blocker stayed visible.
            if (_uiInputDisableCount < 0)
                _uiInputDisableCount = 0;

            if (_uiInputDisableCount == 0)
                _uiInputDisabler.SetActive(false);
        }

        public void ShowDisappearingPopUpPrefab(string message, Transform positionReferenceObject = null, float duration = 2f)
        {
            // The pop-up is created as a child of this manager, so it is drawn within the
            // manager's hierarchy. This overload positions it relative to a reference transform,
            // which may be null.
            var popUpGO = Instantiate(_disappearingPopUpPrefab.gameObject, transform);
            popUpGO.GetComponent<DisappearingPopUp>().Initialize(message, positionReferenceObject, duration);
        }

        public void ShowDisappearingPopUpPrefab(string message, Vector2 anchoredPosition, float duration = 2f)
        {
            // This overload places the pop-up at an explicit anchored position instead of a
            // reference transform.
            var popUpGO = Instantiate(_disappearingPopUpPrefab.gameObject, transform);
            popUpGO.GetComponent<DisappearingPopUp>().Initialize(message, anchoredPosition, duration);
        }

        /// <summary>
        /// The input disabler shown here is separate from the _uiInputDisableCount counter.
        /// HideLoading turns off both disabler kinds regardless of which one was shown.
        /// </summary>
        public void ShowLoading(Transform parent = null,
            LoadingType loadingType = LoadingType.Simple,
            InputDisablerType inputDisablerType = InputDisablerType.Transparent,
            Vector3? worldPos = null)
        {
            // Both lookups run before anything is changed. An unsupported enum value therefore
            // throws without leaving a half-shown loader or an active blocker.
            var loaderObj = GetLoaderObject(loadingType);
            var inputDisablerObj = GetInputDisablerObject(inputDisablerType);
            loaderObj.transform.SetParent(parent == null ? transform : parent);
            // Without a world position, the loader is centred on its new parent at local origin.
            // With one, it is placed at that world point.
            if (worldPos == null)
                loaderObj.transform.localPosition = Vector2.zero;
            else
                loaderObj.transform.position = worldPos.Value;

            loaderObj.SetActive(true);
            inputDisablerObj.SetActive(true);
        }

        public void HideLoading(LoadingType loadingType = LoadingType.Simple)
        {
            var loaderObj = GetLoaderObject(loadingType);
            _inputDisablerTransparent.SetActive(false);
            _inputDisablerTranslucent.SetActive(false);
            loaderObj.SetActive(false);
            // The loader is moved back under this manager so that a temporary parent passed to
            // ShowLoading does not keep it after hiding.
            loaderObj.transform.SetParent(transform);
        }

        public void ShowOneButtonPopUp(string message, string buttonName, UnityAction buttonAction)
        {
            _popUpController.ShowWithOneButton("", message, buttonAction, buttonName);
        }

        public void ShowCancelablePopUp(string message, string buttonName, UnityAction buttonAction, UnityAction cancelButtonAction = null)
        {
            _popUpController.ShowWithTwoButton("",
                message,
                buttonAction,
                cancelButtonAction,
                buttonName,
                "Cancel");
        }

        public void ShowWarningPopUp(string message)
        {
            _popUpController.ShowWithOneButton("",
                message,
                null,
                "Ok");
        }

        public void ShowErrorPopUp(string errorMessage, UnityAction tryAgainButtonAction, UnityAction cancelButtonAction = null)
        {
            _popUpController.ShowWithTwoButton("",
                errorMessage,
                tryAgainButtonAction,
                cancelButtonAction,
                "Try again",
                "Cancel",
                null,
                Color.red);
        }

        public void ShowRequestErrorPopUp(int statusCode, string errorMessage, UnityAction tryAgainButtonAction, UnityAction cancelButtonAction = null)
        {
            _popUpController.ShowWithTwoButton("",
                string.Format("Error {0}:\n{1}", statusCode, errorMessage),
                tryAgainButtonAction,
                cancelButtonAction,
                "Try again",
                "Cancel",
                null,
                Color.red);
        }

        public void ShowChangesSavingWarningPopUp(UnityAction saveAndQuitButtonAction, UnityAction quitButtonAction)
        {
            _popUpController.ShowWithTwoButton("",
                Scriptables.Messages.Instance.SaveChangesBeforeQuitWarningMessage,
                saveAndQuitButtonAction,
                quitButtonAction,
                "Save and quit",
                "Quit",
                null,
                null,
                true);
        }

        public void ShowDeleteConfirmPopUp(UnityAction deleteButtonClickAction, string itemName)
        {
            _popUpController.ShowWithTwoButton("",
                "Are you sure you want to delete" + (string.IsNullOrEmpty(itemName) ? "?" : $" this {itemName}?"),
                deleteButtonClickAction,
                null,
                "Delete",
                "Cancel",
                null,
                Color.red);
        }

        public void ShowDeleteConfirmPopUp(string message, UnityAction deleteButtonClickAction)
        {
            _popUpController.ShowWithTwoButton("",
                message,
                deleteButtonClickAction,
                null,
                "Delete",
                "Cancel",
                null,
                Color.red);
        }

        public void ShowLogOutConfirmPopUp(UnityAction logOutButtonClickAction)
        {
            _popUpController.ShowWithTwoButton("",
                "Are you sure you want to log out?",
                logOutButtonClickAction,
                null,
                "Log out",
                "Cancel");
        }

        public void ShowConfirmationPopUp(UnityAction acceptButtonClickAction, string message)
        {
            _popUpController.ShowWithTwoButton("",
                message,
                acceptButtonClickAction,
                null,
                "Ok",
                "Cancel");
        }

        public void HidePopUp()
        {
            _popUpController.Hide();
        }

        private GameObject GetLoaderObject(LoadingType loadingType)
        {
            // Only Simple is mapped. Any other value throws ArgumentOutOfRangeException.
            return loadingType switch
            {
                LoadingType.Simple => _simpleLoader,
                _ => throw new System.ArgumentOutOfRangeException(nameof(loadingType))
            };
        }

        private GameObject GetInputDisablerObject(InputDisablerType inputDisablerType)
        {
            return inputDisablerType switch
            {
                InputDisablerType.Transparent => _inputDisablerTransparent,
                InputDisablerType.Translucent => _inputDisablerTranslucent,
                _ => throw new System.ArgumentOutOfRangeException(nameof(inputDisablerType))
            };
        }
    }
    /// <summary>
    /// Selects which loader object ShowLoading and HideLoading use. Each added member also needs a
    /// case in GetLoaderObject.
    /// </summary>
    public enum LoadingType
    {
        Simple
    }
}
