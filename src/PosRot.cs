/*
 * Serializable position and rotation pair; the parameterless constructor leaves every component of
 * both at zero.
 */
using System;
using UnityEngine;

[Serializable]
public class PosRot
{
    public Vector3 pos;
    public Quaternion rot;

    public PosRot()
    {
        pos = new Vector3();
        rot = new Quaternion();
    }

    public PosRot(Vector3 position, Quaternion rotation)
    {
        pos = position;
        rot = rotation;
    }
}
