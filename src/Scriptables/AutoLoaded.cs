/*
 * Gives settings assets a blocking Addressables load by path that returns null when the load
 * fails.
 */
using UnityEngine;

namespace Scriptables
{
    public abstract class AutoLoaded : ScriptableObject
    {
        protected static T LoadAsset<T>(string path) where T : AutoLoaded
        {
            var handle = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<T>(path);
            // Blocks until the asynchronous load ends, so Status is final when it is read.
            handle.WaitForCompletion();

            return handle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded ? handle.Result : null;
        }
    }

}
