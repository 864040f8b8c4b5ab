/*
 * Destroys its own GameObject, either at once or, when a handler is subscribed, by handing that
 * handler the Release callback to call when it chooses.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Utility
{
	public class AddressableReleaser : MonoBehaviour
	{
		public UnityAction<GameObject, bool,UnityAction> OnReleaseNeed;
		public void TryRelease(bool withAnim)
		{
			if (OnReleaseNeed == null) { 
				Release();
				return;
			}
            OnReleaseNeed.Invoke(this.gameObject, withAnim, Release);
        }

        public void Release()
        {
            Destroy(this.gameObject);
        }
    }
}
