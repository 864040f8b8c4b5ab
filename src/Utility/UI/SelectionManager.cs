/*
 * Tracks a multi-selection among child HoldSelector components for one item type. HoldSelector's
 * select-mode event turns select mode on, which shows the toolbar and puts every child selector in
 * select mode. Subclasses report each change through OnObjectSelected, which keeps the selected
 * set and a count compared against the child total. Toolbar buttons select all, unselect all,
 * cancel or delete, and when all are selected the select-all button is swapped for unselect-all.
 * Leaving select mode, including on disable, clears the set and count.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utility.UI;

namespace Utility.UI
{
    public abstract class SelectionManager<T> : SelectionManagerBase
    {
        [SerializeField] protected GameObject _selectModeToolBar;

        [SerializeField] private Button _selectAllButton;
        [SerializeField] private Button _unselectAllButton;
        [SerializeField] private Button _cancelSelectionButton;
        [SerializeField] private Button _deleteSelectedsButton;

        protected readonly HashSet<T> _selectedObjects = new HashSet<T>();

        /// <summary>
        /// Number of child HoldSelectors, counted one frame after enabling; DeleteSelected lowers
        /// it by the selected count.
        /// </summary>
        public int _objectsCount;
        public int _selectedObjectsCount;

        protected virtual void OnEnable()
        {
            // The event is static on HoldSelector, so it is shared by every enabled manager.
            HoldSelector.OnSelectModeActivated += EnableSelectMode;
            _selectedObjectsCount = 0;
            StartCoroutine(GeObjectsLenght());
        }

        protected virtual void OnDisable()
        {
            HoldSelector.OnSelectModeActivated -= EnableSelectMode;
            DisableSelectMode();
        }

        private IEnumerator GeObjectsLenght()
        {
            // Waiting one frame lets children created in the same frame as enabling be counted.
            yield return null;
            
            _objectsCount = GetComponentsInChildren<HoldSelector>().Length;
        }

        protected virtual void Awake()
        {
            if (_selectAllButton != null)
            {
                _selectAllButton.onClick.AddListener(SelectAll);
            }

            if (_unselectAllButton != null)
            {
                _unselectAllButton.onClick.AddListener(UnselectAll);
            }

            if (_cancelSelectionButton != null)
            {
                _cancelSelectionButton.onClick.AddListener(CancelSelection);
            }

            if (_deleteSelectedsButton != null)
            {
                _deleteSelectedsButton.onClick.AddListener(DeleteSelected);
            }
        }

        /// <summary>
        /// Reaching the total swaps to the unselect-all button and any deselection swaps back; with
        /// 5 children, the fifth selection triggers the swap.
        /// </summary>
        protected virtual void OnObjectSelected(T item, bool value)
        {
            if (value)
            {
                _selectedObjects.Add(item);
                _selectedObjectsCount++;
                if (_selectedObjectsCount == _objectsCount)
                {
                    OnAllObjectsSelected();
                }
            }
            else
            {
                _selectedObjects.Remove(item);
                _selectedObjectsCount--;
                OnUndoAllObjectsSelect();
            }
        }

        protected override void EnableSelectMode()
        {
            // Gives a short vibration through AudioManager as select mode starts.
            AudioManager.Instance.Vibrate(0.09f);
            
            _selectModeToolBar.SetActive(true);
            // Every child selector enters select mode before the base raises
            // OnSelectModeActivated(true).
            GetComponentsInChildren<HoldSelector>().ToList().ForEach(holdSelector => holdSelector.EnableSelectMode());
            base.EnableSelectMode();
        }

        protected override void DisableSelectMode()
        {
            _selectModeToolBar.SetActive(false);
            GetComponentsInChildren<HoldSelector>().ToList()
                .ForEach(holdSelector => holdSelector.DisableSelectMode());
            // Buttons are reset and the set and count cleared before the base raises
            // OnSelectModeActivated(false).
            OnAllObjectsUnselected();
            _selectedObjects.Clear();
            _selectedObjectsCount = 0;
            base.DisableSelectMode();
        }

        protected virtual void SelectAll()
        {
            // Each selector is forced to selected and fires its event; the button swap then runs
            // here regardless of the count.
            GetComponentsInChildren<HoldSelector>().ToList().ForEach(holdSelector => holdSelector.ForceSelectAndFireEvent(true));
            OnAllObjectsSelected();
        }

        protected virtual void UnselectAll()
        {
            GetComponentsInChildren<HoldSelector>().ToList().ForEach(holdSelector => holdSelector.ForceSelectAndFireEvent(false));
            OnAllObjectsUnselected();
        }

        protected virtual void CancelSelection()
        {
            DisableSelectMode();
        }

        protected virtual void DeleteSelected()
        {
            // Example: 10 objects with 3 selected leave a total of 7, and leaving select mode then
            // clears the set; this method itself removes no objects.
            _objectsCount -= _selectedObjectsCount;
            _selectedObjectsCount = 0;
            OnUndoAllObjectsSelect();
            DisableSelectMode();
        }

        /// <summary>
        /// Shows unselect-all in place of select-all.
        /// </summary>
        protected void OnAllObjectsSelected()
        {
            _selectAllButton.gameObject.SetActive(false);
            _unselectAllButton.gameObject.SetActive(true);
        }
        
        protected void OnAllObjectsUnselected()
        {
            OnUndoAllObjectsSelect();
        }

        protected void OnUndoAllObjectsSelect()
        {
            _unselectAllButton.gameObject.SetActive(false);
            _selectAllButton.gameObject.SetActive(true);
        }
    }
}
