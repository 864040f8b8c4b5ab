/*
 * Keeps a static current page shared by all instances; enabling one makes its page current.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Utility
{
	public class CurrentPageSeter : MonoBehaviour
	{
        [SerializeField]
        private Page _page;
        private static Page _previousPage;
        private static Page _currentPage;
        public static Page CurrentPage { get; private set; }
        public static event Action<Page,Page> OnPageChanged;

		private void OnEnable()
		{
			// Enabling the already current page raises no event; otherwise subscribers get the new
			// page first, then the previous one.
			if (_page == CurrentPage) return;
			_previousPage = CurrentPage;
			CurrentPage = _page;

			OnPageChanged?.Invoke(CurrentPage, _previousPage);
        }
	}
}
