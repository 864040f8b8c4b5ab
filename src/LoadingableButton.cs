/*
 * A Button that swaps its Image material to a loading material and back, restoring whatever
 * material the Image had at Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LoadingableButton : Button
{
    [SerializeField] private Material _loadingMat;

    private Material _defaultMat;

    protected override void Awake()
    {
        base.Awake();
        // Captured after base.Awake so that SetLoading(false) restores this starting material.
        _defaultMat = GetComponent<Image>().material;
    }   

    public void SetLoading(bool value)
    {
        if(value)
            GetComponent<Image>().material = _loadingMat;
        else
            GetComponent<Image>().material = _defaultMat;
    }
}
