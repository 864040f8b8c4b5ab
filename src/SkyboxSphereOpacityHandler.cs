/*
 * Fades the renderer's material by setting its "_Alpha" float from the distance to the main
 * camera. Awake sets the default alpha. Each frame beyond the minimum distance, the alpha falls
 * linearly to 0 at the maximum and stays at 0 further out.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SkyboxSphereOpacityHandler : MonoBehaviour
{
    [SerializeField] private float _defaultAlpha = 1f;
    [SerializeField] private float _alphaDistsnceMin;
    [SerializeField] private float _alphaDistanceMax;
    private MeshRenderer _renderer;

    private void Awake()
    {
        _renderer = GetComponent<MeshRenderer>();

        if(_renderer == null || _renderer.material == null)
        {
            Debug.Log($"[[[[[[[[[[[[[[[[[[[[[[[[  1  ]]]]]]]]]]]]]]]]]]]]]]]]");
        }

        _renderer.material.SetFloat("_Alpha", _defaultAlpha);
    }
    private void Update()
    {
        var currDist = Vector3.Distance(transform.position, Camera.main.transform.position);

        // At or inside the minimum distance nothing is written, so the material keeps the last
        // alpha it was given.
        if(currDist > _alphaDistsnceMin)
        {         
            // Linear fade from the default to 0, e.g. with min 10, max 20 and default 1, a distance
            // of 15 gives 1 * (1 - 0.5) = 0.5.
            var currAlpha = currDist <= _alphaDistsnceMin ? _defaultAlpha : currDist >= _alphaDistanceMax ? 0f : _defaultAlpha * (1 - (currDist - _alphaDistsnceMin) / (_alphaDistanceMax - _alphaDistsnceMin));

            if (_renderer == null || _renderer.material == null)
            {
                Debug.Log($"[[[[[[[[[[[[[[[[[[[[[[[[  2  ]]]]]]]]]]]]]]]]]]]]]]]]");
            }

            _renderer.material.SetFloat("_Alpha", currAlpha);
        }
    }
}
