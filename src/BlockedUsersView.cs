/*
 * Builds one BlockedProfileViewer per entry in the blocked-users dictionary once at Awake. It then
 * filters them live as the search text changes, by switching each child's active state.
 */
using TMPro;
using UI;
using UnityEngine;

public class BlockedUsersView : MonoBehaviour
{
    [SerializeField] private TMP_InputField _searchInput;
    [SerializeField] private Transform _parent;
    [SerializeField] private BlockedProfileViewer _profileViewPrefab;

    private void Awake()
    {
        foreach(var blockedUser in RuntimeData.MyProfileData.blockedUsers.Values)
        {
            var profileView = Instantiate(_profileViewPrefab, _parent).GetComponent<BlockedProfileViewer>();
            profileView.Initialize(blockedUser);
        }

        _searchInput.onValueChanged.AddListener(Search);
    }

    private void Search(string text)
    {
        // Filtering walks every child of _parent, so each child needs a BlockedProfileViewer.
        // Matching ignores case, and an empty query matches every name.
        for(int i = 0; i < _parent.childCount; i++)
        {
            var blockedProfileView = _parent.GetChild(i).GetComponent<BlockedProfileViewer>();
            blockedProfileView.gameObject.SetActive(blockedProfileView.Name.Contains(text, System.StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
