/*
 * Opens and closes a menu on another user's profile; the block, report and share buttons each just
 * close the menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class OtherProfileMenuController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _menuView;

        [SerializeField]
        private Button _openerButton;

        [SerializeField]
        private Button _closerButton;

        [SerializeField]
        private Button _blockUserButton;

        [SerializeField]
        private Button _reportButton;

        [SerializeField]
        private Button _shareButton;

        /// <summary>
        /// Listeners are attached once in Awake, so every button field has to be assigned before
        /// the object wakes.
        /// </summary>
        private void Awake()
        {
            _openerButton.onClick.AddListener(ShowMenu);
            _closerButton.onClick.AddListener(HideMenu);
            _blockUserButton.onClick.AddListener(BlockUser);
            _reportButton.onClick.AddListener(Report);
            _shareButton.onClick.AddListener(Share);
        }

        /// <summary>
        /// ShowMenu and HideMenu only toggle _menuView; nothing else tracks whether the menu is
        /// open.
        /// </summary>
        private void ShowMenu()
        {
            _menuView.SetActive(true);
        }

        private void HideMenu()
        {
            _menuView.SetActive(false);
        }

        private void BlockUser()
        {
            HideMenu();
        }

        private void Report()
        {
            HideMenu();
        }

        private void Share()
        {
            HideMenu();
        }
    }
}
