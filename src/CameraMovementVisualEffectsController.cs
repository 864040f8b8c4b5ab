/*
 * Shapes a screen-covering particle effect from how the main camera moved since the previous
 * frame. Awake sizes the emitter shape to the screen at the particle system's depth. Update
 * derives position and forward deltas, shortens lifetimes as speed grows, pushes the emitter ahead
 * during forward motion, applies forces against turning and movement, and stores the current pose
 * for the next frame.
 */
using UnityEngine;
public class CameraMovementVisualEffectsController : MonoBehaviour
{
    [SerializeField] private ParticleSystem m_ParticleSystem;
    [SerializeField] private float m_LifetimeMultiplayer = 0.1f;
    [SerializeField] private float m_ShapeDepthMultiplayer = 0.2f;
    [SerializeField] private float m_LookAngularForceMultiplayer = 2000f;
    [SerializeField] private float m_MovementAngularForceMultiplayer = -200f;
    [SerializeField] private float m_ShapeXPosMultiplayer = 10f;
    private Camera m_Camera;
    private Vector3 m_CamLastPos;
    private Vector3 m_CamLastForward;
    private Vector3 m_ShapeDefaultScale;
    private Vector3 m_ShapeForwardScale;

    private void Awake()
    {
        m_Camera = Camera.main;
        m_CamLastPos = m_Camera.transform.position;
        m_CamLastForward = m_Camera.transform.forward;
        var shapeModule = m_ParticleSystem.shape;
        m_ShapeDefaultScale = MyMath.ScreenWorldSizeOnCamera(m_Camera, Mathf.Abs(m_ParticleSystem.transform.localPosition.z));
        shapeModule.scale = m_ShapeDefaultScale;
        // Moving forward uses a shape 90% as wide and 4% taller than the resting one.
        m_ShapeForwardScale = new Vector3(
            m_ShapeDefaultScale.x * 0.9f,
            m_ShapeDefaultScale.y * 1.04f,
            m_ShapeDefaultScale.z);
    }
    private void Update()
    {
        var deltaPos = m_Camera.transform.position - m_CamLastPos;
        var deltaAngular = m_Camera.transform.forward - m_CamLastForward;
        var localDeltaPos = transform.InverseTransformDirection(deltaPos);

        SetLifetime(Vector3.Magnitude(deltaPos));
        SetShape(localDeltaPos);
        var forceModule = m_ParticleSystem.forceOverLifetime;
        // Turning adds force opposite to the change in the forward vector; movement adds force
        // scaled by m_MovementAngularForceMultiplayer, negative by default so particles stream
        // against the direction of travel.
        Vector3 forceVector = new()
        {
            x = -deltaAngular.x * m_LookAngularForceMultiplayer,
            y = -deltaAngular.y * m_LookAngularForceMultiplayer,
        };
        forceVector.x += deltaPos.x * m_MovementAngularForceMultiplayer;
        forceVector.y += deltaPos.y * m_MovementAngularForceMultiplayer;
        forceVector.z += deltaPos.z * m_MovementAngularForceMultiplayer;
        forceModule.x = forceVector.x;
        forceModule.y = forceVector.y;
        forceModule.z = forceVector.z;

        m_CamLastPos = m_Camera.transform.position;
        m_CamLastForward = m_Camera.transform.forward;
    }

    private void SetLifetime(float delta)
    {
        var mainModule = m_ParticleSystem.main;
        var lifeTime = mainModule.startLifetime;

        // A still camera gets fixed ranges and avoids dividing by zero; otherwise faster movement
        // shortens lifetimes, e.g. delta 0.05 with multiplier 0.1 gives min 0.2 and max 0.7824,
        // each clamped to its range.
        if (delta == 0)
        {
            lifeTime.constantMin = 0.1f;
            lifeTime.constantMax = 0.3912f;
        }
        else
        {
            lifeTime.constantMin = Mathf.Clamp(0.1f * m_LifetimeMultiplayer / delta, 0.1f, 0.23f);
            lifeTime.constantMax = Mathf.Clamp(0.3912f * m_LifetimeMultiplayer / delta, 0.3912f, 0.9f);
        }

        mainModule.startLifetime = lifeTime;
    }
    private void SetShape(Vector3 delta)
    {
        var shapeModule = m_ParticleSystem.shape;

        // Only local forward motion moves the emitter: Lerp clamps its factor, so delta.z 0.5 with
        // multiplier 0.2 gives z 4.6, and sideways motion shifts x and widens the shape by twice
        // that shift.
        if (delta.z > 0)
        {
            var zPos = Mathf.Lerp(4, 10, delta.z * m_ShapeDepthMultiplayer);
            var xPos = delta.x * m_ShapeXPosMultiplayer;
            shapeModule.position = new Vector3(xPos, 0, zPos);
            shapeModule.scale = new Vector3(
                m_ShapeForwardScale.x + Mathf.Abs(xPos) * 2,
                m_ShapeForwardScale.y,
                m_ShapeForwardScale.z);
            shapeModule.randomPositionAmount = 0.02f;
        }
        else
        {
            shapeModule.scale = m_ShapeDefaultScale;
            shapeModule.position = Vector3.zero;
            shapeModule.randomPositionAmount = 0;
        }

    }
}
