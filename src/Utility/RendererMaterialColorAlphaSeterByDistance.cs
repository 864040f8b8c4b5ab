/*
 * Fades a renderer's colour property by distance: its RGB stays as read at Start and only alpha
 * follows the base class value, updated on visible frames.
 */
using UnityEngine;
namespace Utility
{
	public class RendererMaterialColorAlphaSeterByDistance : MaterialPropertySeterByDistance
	{
        [SerializeField] 
        private Renderer _renderer;
        [SerializeField] 
        private string _propertyName;

        private Color _baseColor;
		protected override void Start()
		{
            base.Start();
			// Accessing .material gives this renderer its own material instance, so other
			// renderers keep their colour.
			_baseColor = _renderer.material.GetColor(_propertyName);
		}
		private void Update()
        {
            if (_renderer.isVisible) { 
                SetColor();
            }
        }

        private void SetColor() { 
            _renderer.material.SetColor(_propertyName, new Color( _baseColor.r, _baseColor.g, _baseColor.b, GetFloatValue()));
        }
		public override void ForceSetMinValue()
		{
			// Forced endpoints skip the distance calculation and the visibility test.
			_renderer.material.SetColor(_propertyName, new Color(_baseColor.r, _baseColor.g, _baseColor.b, _value.min));
		}
		public override void ForceSetMaxValue()
		{
			_renderer.material.SetColor(_propertyName, new Color(_baseColor.r, _baseColor.g, _baseColor.b, _value.max));
		}
	}
}
