using UnityEngine;
using Zenject;

/// <summary>
/// The butterfly of an ad in review. One spawned without a parent, after an upload, joins the
/// butterflies parent that PrefabsInstaller binds, where ButterflysManager counts it.
/// </summary>
public class AdUploadingSuccessButterflyController : MonoBehaviour
{
    [Inject] private Transform _butterflaysParent;

    private void Awake()
    {
        if (transform.parent == null)
            transform.SetParent(_butterflaysParent, true);
    }
}
