/*
 * Switches a serialized set of GameObjects and Behaviours on or off together; Activate and
 * Deactivate are virtual so subclasses can add steps.
 */
using UnityEngine;

namespace Utility
{
	public class ActivityChanger : MonoBehaviour
	{
		[SerializeField]
		protected GameObject[] _gameObjects;
		[SerializeField]
		protected Behaviour[] _components;

		public virtual void Activate()
		{
			// GameObjects are toggled before the component list.
			foreach (var item in _gameObjects)
			{
				item.SetActive(true);
			}
			foreach (var item in _components)
			{
				item.enabled = true;
			}
		}

		public virtual void Deactivate()
		{
			foreach (var item in _gameObjects)
			{
				item.SetActive(false);
			}
			foreach (var item in _components)
			{
				item.enabled = false;
			}
		}
	}
}
