/*
 * Stateless geometry and UI helpers: rings of points on a sphere, camera frustum and canvas
 * conversions, placement on a sphere's rim facing its centre, squared distances and UI hit
 * probing. Several read global state (Screen size, Camera.main, EventSystem.current), which must
 * exist when they are called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public static class MyMath
{
    /// <summary>
    /// Builds one ring of pointsCount points around the Y axis by rotating forward*radius in steps
    /// of 360/pointsCount degrees, then two tilted rings per RingData, so the list holds
    /// pointsCount plus twice the ring counts. Example: 4 points at radius 0.5 give (0,0,0.5),
    /// (0.5,0,0), (0,0,-0.5), (-0.5,0,0).
    /// </summary>
    public static List<Vector3> GetPointOnSphereSurface(int pointsCount, Vector3 centerPos = new Vector3(), float radius = 0.5f, RingData[] data = null)
    {
        var points = new List<Vector3>();
        
        Vector3 fwd = Vector3.forward * radius;
        
        var angle = 360f / pointsCount;

        for (int i = 0; i < pointsCount; i++)
        {
            Vector3 point = Quaternion.AngleAxis(angle*i, Vector3.up) * fwd;
            points.Add(point);
        }
        
        
        for (int j = 0; data != null && j < data.Length; j++)
        {
            fwd = Vector3.forward * radius;
            // Tilting about X by angle gives a ring of radius radius*cos(angle) that lies
            // radius*sin(angle) off the equator; angle 30 and radius 0.5 give about 0.433 across
            // at 0.25 off.
            fwd = Quaternion.AngleAxis(data[j].angle, Vector3.right) * fwd;
            angle = 360f / data[j].count;
       
            for (int i = 0; i < data[j].count; i++)
            {
                Vector3 point = Quaternion.AngleAxis(angle*i, Vector3.up) * fwd;
                points.Add(point);
            }
            //second ring
            fwd = Vector3.forward * radius;
            // The negated tilt mirrors the previous ring across the equatorial plane.
            fwd = Quaternion.AngleAxis(-data[j].angle, Vector3.right) * fwd;
            angle = 360f / data[j].count;
       
            for (int i = 0; i < data[j].count; i++)
            {
                Vector3 point = Quaternion.AngleAxis(angle*i, Vector3.up) * fwd;
                points.Add(point);
            }
        }

        return points;
    }
    
    public static Vector2 ScreenWorldSizeOnCamera(Camera cam, float distance)
    {
        // PI*fov/360 is half the vertical field of view in radians; fov 60 at distance 10 gives
        // height 2*10*tan(30°) ≈ 11.55, and width ≈ 20.5 at 16:9.
        float halfFOV = (float)Math.PI * cam.fieldOfView / 360;
  
        float height = 2 * distance * Mathf.Tan(halfFOV);
  
        return new Vector2(height * cam.aspect, height);
    }
    
    public static Vector2 ScreenPointToCanvasPoint(Vector2 screenPoint, RectTransform canvas)
    {
        // Scales pixels to canvas units and moves the origin to the canvas centre: on a 1000x500
        // screen with a 2000x1000 canvas, (750,250) becomes (500,0).
        return new Vector2
        {
            x = screenPoint.x * canvas.rect.width / Screen.width - canvas.rect.width/2,
            y = screenPoint.y * canvas.rect.height / Screen.height - canvas.rect.height/2,
        };
    }
    
    
    public static PosRot LookToSphereCentreFromSide(Vector3 observerPos, Transform sphere, float sphereRadius)
    {
        //from up to sphere's centre
        var result = new PosRot();
        // Keeping only the offset within the plane normal to sphere.up places the result
        // sphereRadius from the centre in that plane; an observer on the up axis projects to zero,
        // which yields the centre itself and a zero look direction.
        var projectOnBase = Vector3.ProjectOnPlane(observerPos - sphere.position, sphere.up);
        result.pos = sphere.position + projectOnBase.normalized * sphereRadius;

        var direction = sphere.position - result.pos;
        result.rot = Quaternion.LookRotation(direction);
        return result;
    }

    
    public static float DistanceSquare(Vector3 a, Vector3 b)
    {
        float deltaX = b.x - a.x;
        float deltaY = b.y - a.y;
        float deltaz = b.z - a.z;

        return deltaX * deltaX + deltaY * deltaY + deltaz * deltaz;
    }
    
    public static float MagnitudeSquare(Vector2 vector)
    {
        return vector.x * vector.x + vector.y * vector.y;
    }
    
    public static Vector2 GetMainCamFrustumSize(float distance, float camHalfAngleRad)
    {
        float height = 2 * distance * Mathf.Tan(camHalfAngleRad);
        // Expects a half-angle in radians and takes the width ratio from Screen pixels, not from a
        // camera's aspect.
        return new Vector2(Screen.width * height / Screen.height , height);
    }
    
    public static Vector3 GetRandomPointInFrustum(float distance)
    {
        var mainCam = Camera.main;
        // Calculate a random horizontal and vertical angle within the frustum
        float verticalAngle = mainCam.fieldOfView;
        float horizontalAngle = Camera.VerticalToHorizontalFieldOfView(verticalAngle, mainCam.aspect);

        // Calculate a random angle within the frustum
        var vertAngleDegree = UnityEngine.Random.Range(-verticalAngle / 2, verticalAngle / 2);
        var horAngleDegree = UnityEngine.Random.Range(-horizontalAngle / 2, horizontalAngle / 2);

        // Rotate the forward vector by the random angle
        var forward = mainCam.transform.forward;
        forward = Quaternion.Euler(vertAngleDegree, horAngleDegree, 0) * forward;

        // Scale the direction vector by the desired distance from the camera
        var pos = mainCam.transform.position + forward * distance;

        // Targets below the camera are lifted to its height, so no returned point is lower than
        // the camera.
        if(pos.y < mainCam.transform.position.y)
        {
            pos.y = mainCam.transform.position.y;
        }

        return pos;
    }
    
    
    
    
    public static GameObject GUIFromPosition(Vector2 pos)
    {
        PointerEventData pointEventData = new(EventSystem.current)
        {
            position = pos
        };

        List<RaycastResult> raysastResults = new List<RaycastResult>();

        EventSystem.current.RaycastAll(pointEventData, raysastResults);

        if (raysastResults.Count <= 0)
            //Nothing hitted on GUI. You touched the screen, exactly the position of ray
            return null;
        else
            //The ray hitted some GUI elements. These are sorted by distance, so the first of these is the nearest one
            return raysastResults[0].gameObject;
    }
    
    public static bool IsGUIOnPosition(Vector2 pos)
    {
        return GUIFromPosition(pos) != null;
    }
    
    
}
