/*
 * While a collider tagged as the camera trigger is inside this trigger, the CameraController on
 * that collider's parent has its forced-up flag set; leaving clears it.
 */
using Scriptables;
using UnityEngine;

namespace Utility
{
	[RequireComponent(typeof(Collider))]
	public class CameraCorrectUpSeterTriger : MonoBehaviour
	{
		private void OnTriggerEnter(Collider other)
		{
			if (other.gameObject.CompareTag(Tags.Instance.CameraTrigger)) {
				other.transform.parent.GetComponent<CameraController>().SetForceUpword(true);
			}
		}
		private void OnTriggerExit(Collider other)
		{
			if (other.gameObject.CompareTag(Tags.Instance.CameraTrigger)) {
				other.transform.parent.GetComponent<CameraController>().SetForceUpword(false);
			}
		}
	}
}
