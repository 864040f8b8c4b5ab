/*
 * Shows a view count and switches to the active look only when the count is positive.
 */
using UnityEngine;
using TMPro;

public class ViewsShower : Utility.UI.ActivityChangerColorOriented
{
    [SerializeField] private TextMeshProUGUI _text;

    public void SetCount(int count)
    {
        _text.text = count.ToString();

        if(count > 0)
            SetActive();
        else
            SetInactive();
    }
}
