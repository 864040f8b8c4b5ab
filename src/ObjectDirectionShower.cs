/*
 * Shows an on-screen arrow pointing toward a world object whenever the object's renderer is out of
 * view, and hides the arrow while it is visible. The rotator's first child is the part that is
 * shown or hidden. The rotation is recomputed in OnGUI, which can run several times per frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectDirectionShower : MonoBehaviour
{
    [SerializeField] Transform _rotator;
    [SerializeField] RectTransform _rectTransform;
    [SerializeField] Transform _worldObject;
    [SerializeField] Renderer _renderer;

    private void OnGUI()
    {
        if(_renderer.isVisible)
        {
            _rotator.GetChild(0).gameObject.SetActive(false);
            return;
        }
        _rotator.GetChild(0).gameObject.SetActive(true);

        if (Camera.main != null
            && _rectTransform != null
            && _worldObject != null)
        {
            Vector3 objectWorldPos = _worldObject.position;
            Vector3 viewportPoint = Camera.main.WorldToViewportPoint(objectWorldPos);
            // The viewport point is scaled to screen pixels and then converted into the canvas
            // rectangle's local space.
            Vector2 worldPostScreenToCanvas = new Vector2(viewportPoint.x * Screen.width, viewportPoint.y * Screen.height);
            Vector2 screenPosLocal;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, worldPostScreenToCanvas, Camera.main, out screenPosLocal);
            // For an object behind the camera, the projected point comes out mirrored; when the
            // angle to the camera's forward exceeds 100 degrees, negating the point makes the
            // arrow face the right side.
            if (Vector3.Angle(Vector3.Project(_worldObject.position - Camera.main.transform.position, _rectTransform.forward), Camera.main.transform.forward) > 100)
            {
                screenPosLocal = -screenPosLocal;
            }
            // The angle is measured from straight up; a point directly to the right gives -90,
            // which turns the arrow clockwise.
            float angle = Vector2.SignedAngle(Vector2.up, screenPosLocal);
            _rotator.localEulerAngles = new Vector3(0, 0, angle);
        }
    }
}
