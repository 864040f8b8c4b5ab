/*
 * Personal album viewer with only a back action: Initialize keeps the back callback, and the back
 * button invokes it and hides the parent object.
 */
using Data;
using UnityEngine;
using UnityEngine.Events;

public class OtherPersonalAlbomViewer : PersonalAlbomViewer
{
    protected override void Awake()
    {
        base.Awake();
    }

    public void Initialize(PersonalAlbomData albomData, UnityAction onCameBackNeed)
    {
        base.Initialize(albomData);
        _onCameBackNeed = onCameBackNeed;
    }

    protected override void BackButtonClickHandler()
    {
        _onCameBackNeed?.Invoke();
        CloseView();
    }

    protected void OpenView()
    {
        gameObject.transform.parent.gameObject.SetActive(true);
    }

    protected override void CloseView()
    {
        gameObject.transform.parent.gameObject.SetActive(false);
    }
}
