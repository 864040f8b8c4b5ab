/*
 * Scales a renderer's base colour by the distance-derived value on each frame it is visible, via a
 * UniRx per-frame stream.
 */
using UnityEngine;
using UniRx;

namespace Utility
{
	public class RendererMaterialColorSeterByDistance : MaterialPropertySeterByDistance
	{
        [SerializeField] 
        private Renderer _renderer;
        [SerializeField] 
        private string _propertyName;

        private Color _baseColor;

		private void Awake()
        {
            Observable.EveryUpdate()
                .Where(_ => _renderer.isVisible)
                .Subscribe(_ => SetColor())
                .AddTo(this);
        }
		protected override void Start()
		{
            base.Start();
			_baseColor = _renderer.material.GetColor(_propertyName);
		}

        private void SetColor() { 
            // Color times float scales alpha too: 0.5 halves all four channels.
            _renderer.material.SetColor(_propertyName,  _baseColor * GetFloatValue());
        }
    }
}
