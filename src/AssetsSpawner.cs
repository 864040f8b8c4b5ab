/*
 * Loads Addressable prefabs referenced by LocalAddressables and instantiates them through the
 * Zenject container, so their injected members are filled. The public getters only pick a
 * reference and pass it to one of the loaders: a blocking one that returns the instance, or a
 * callback one that reports success or failure; a Task-based loader follows the same pattern. Each
 * successful instance carries the release of its load handle, tied through UniRx to the lifetime
 * of its transform.
 */
using System;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Zenject;
using Random = UnityEngine.Random;

public class AssetsSpawner
{
    /// <summary>
    /// Filled by Zenject; every loader instantiates through this container.
    /// </summary>
    [Inject] private DiContainer _diContainer;

    #region Main Assets Spawn Methods

    public void GetAdvertisementMaker(Transform parent, Action<GameObject> onCreated, Action<string, Exception> onError)
    {
        AsyncCreateInstanceDC(Scriptables.LocalAddressables.Instance.AdvertisementMaker, parent, onCreated, onError);
    }

    public void GetMyProfile(Transform parent, Action<GameObject> onCreated, Action<string, Exception> onError)
    {
        AsyncCreateInstanceDC(Scriptables.LocalAddressables.Instance.MyProfile, parent, onCreated, onError);
    }

    public void GetOtherProfile(Transform parent, Action<GameObject> onCreated, Action<string, Exception> onError)
    {
        AsyncCreateInstanceDC(Scriptables.LocalAddressables.Instance.OtherProfile, parent, onCreated, onError);
    }

    public void GetAdsFeedViewer(Transform parent, Action<GameObject> onCreated, Action<string, Exception> onError)
    {
        AsyncCreateInstanceDC(Scriptables.LocalAddressables.Instance.AdsFeedViewer, parent, onCreated, onError);
    }

    /// <summary>
    /// Synchronous getters return null when loading fails.
    /// </summary>
    public GameObject GetAdvertisementUploadSuccessView(Transform parent)
    {
        return SyncCreateInstanceDC(Scriptables.LocalAddressables.Instance.AdvertisementUploadingSuccessView, parent);
    }

    public GameObject GetAdvertisementUploadSuccessButterfly(Transform parent)
    {
        return SyncCreateInstanceDC(Scriptables.LocalAddressables.Instance.AdvertisementUpoadingSuccessButterfly,
            parent);
    }

    public void GetAuthenticationView(Transform parent, Action<GameObject> onCreated, Action<string, Exception> onError)
    {
        AsyncCreateInstanceDC(Scriptables.LocalAddressables.Instance.Authenticator, parent, onCreated, onError);
    }
    #endregion

    #region Create Instance Methods

    #region Sync

    public GameObject SyncCreateInstanceDC(AssetReferenceGameObject assetReferenceGameObject, Transform parent)
    {
        var handle = assetReferenceGameObject.LoadAssetAsync<GameObject>();
        // WaitForCompletion blocks the calling thread until the load ends, so an asset that is not
        // yet loaded stalls the frame.
        handle.WaitForCompletion(); // blocks until loaded

        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            var loadedAsset = handle.Result;
            // Instantiating through the container injects the new object's components before it is
            // returned.
            var someGO = _diContainer.InstantiatePrefab(loadedAsset, parent);
            // The handle is released when the instance is destroyed: released sooner, it can unload
            // the prefab's bundle with the meshes, materials and textures the instance still uses.
            Disposable.Create(() => Addressables.Release(handle)).AddTo(someGO.transform); //Önemli!
            return someGO;
        }

        Debug.LogError("Failed to load addressable asset.");
        return null;
    }

    #endregion

    #region Async

    private void AsyncCreateInstanceDC(AssetReferenceGameObject assetReferenceGameObject, Transform parent,
        Action<GameObject> onCreated, Action<string, Exception> onError)
    {
        var handle = assetReferenceGameObject.LoadAssetAsync<GameObject>();
        handle.Completed += (handle) =>
        {
            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                var loadedAsset = handle.Result;
                var someGO = _diContainer.InstantiatePrefab(loadedAsset, parent);
                // Released when the instance is destroyed, as in SyncCreateInstanceDC.
                Disposable.Create(() => Addressables.Release(handle)).AddTo(someGO.transform); //Önemli!
                onCreated?.Invoke(someGO);
            }
            else
            {
                // On failure onCreated is never called, and onError receives the handle's debug
                // name and exception.
                Addressables.Release(handle); //Önemli!
                onError?.Invoke(handle.DebugName, handle.OperationException);
            }
        };
    }

    /// <summary>
    /// Overload with the same name, told apart by its parameters; it awaits the handle's Task and
    /// returns null on failure instead of calling back.
    /// </summary>
    private async Task<GameObject> AsyncCreateInstanceDC(AssetReferenceGameObject assetReferenceGameObject, Transform parent)
    {
        var handle = assetReferenceGameObject.LoadAssetAsync<GameObject>();

        await handle.Task; // This will suspend the method until the asset is loaded.

        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            var loadedAsset = handle.Result;
            var someGO = _diContainer.InstantiatePrefab(loadedAsset, parent);
            Disposable.Create(() => Addressables.Release(handle)).AddTo(someGO.transform); //Önemli!
            return someGO;
        }

        Debug.LogError("Failed to load addressable asset.");
        return null;
    }

    #endregion

    #endregion
}
