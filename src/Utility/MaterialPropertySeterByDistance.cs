/*
 * Base for components mapping the camera's distance from a target transform onto a value range,
 * for subclasses to write into materials.
 */
using UnityEngine;

namespace Utility
{
	public abstract class MaterialPropertySeterByDistance : MonoBehaviour
	{
		[SerializeField] 
		protected Transform _transform;
		[SerializeField]
		protected MinMax _distanceSquare;
		[SerializeField]
		protected MinMax _value;

        private float _multiplayer;
		public MinMax Value { get; set; }

		protected virtual void Start() {
			// Slope between the ranges: distances 4..104 and values 0..1 give 0.01.
			_multiplayer = (_value.max - _value.min) / (_distanceSquare.max - _distanceSquare.min);
        }

        protected float GetFloatValue()
        {
			float distance = MyMath.DistanceSquare(Camera.main.transform.position, _transform.position);

            // With those ranges a measured 54 maps to 0 + 50*0.01 = 0.5, and results are clamped
            // to the value range.
            var value = Mathf.Clamp(_value.min + (distance - _distanceSquare.min) * _multiplayer, _value.min, _value.max);
            return value;
        }

        public virtual void ForceSetMinValue() { }
		public virtual void ForceSetMaxValue() { }
    }
}
