/*
 * Each frame, writes the distance-derived value from the base class into the named float property
 * of the referenced Material, which affects every renderer using that material.
 */
using UnityEngine;

namespace Utility
{
	public class MaterialFloatSeterByDistance : MaterialPropertySeterByDistance
    {
        [SerializeField]
        private Material _material;
        [SerializeField]
        private string _propertyName;

        void Update()
        {
			if (_material == null) {
				Debug.Log("[[[[[[[[[[[[[[[[[[[[[[[[  3  ]]]]]]]]]]]]]]]]]]]]]]]]");
			}
            _material.SetFloat(_propertyName, GetFloatValue());
        }
    }
}
