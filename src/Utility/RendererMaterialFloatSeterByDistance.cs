/*
 * Writes the distance-derived value into a renderer's named float property on each frame the
 * renderer is visible.
 */
using UnityEngine;
using UniRx;

namespace Utility
{
	public class RendererMaterialFloatSeterByDistance : MaterialPropertySeterByDistance
	{
        [SerializeField]
        private Renderer _renderer;
        [SerializeField]
        private string _propertyName;

		private void Awake()
        {
            // AddTo(this) ends the per-frame subscription when this component's GameObject is
            // destroyed.
            Observable.EveryUpdate()
                .Where(_ => _renderer.isVisible)
                .Subscribe(_ => SetColor())
                .AddTo(this);
        }

        private void SetColor()
        {
			if (_renderer == null || _renderer.material == null) {
				Debug.Log("[[[[[[[[[[[[[[[[[[[[[[[[  4  ]]]]]]]]]]]]]]]]]]]]]]]]");
			}
            _renderer.material.SetFloat(_propertyName, GetFloatValue());
        }
    }
}
