/*
 * Holds a connection point's type and in-use flag, and packs them with the object's local position
 * and rotation into a ConnectionInfo value.
 */
using System;
using UnityEngine;

[Serializable]
public class ConnectionObject : MonoBehaviour
{
    public ConnectionTypeSO connectionTypeSO;
    public bool connectionInUse = false;

    public ConnectionInfo connectionInfo()
    {
        return new ConnectionInfo
        {
            connectionTypeSO = connectionTypeSO,
            connectionLocation = gameObject.transform.localPosition,
            connectionAngle = gameObject.transform.localEulerAngles,
            connectionInUse = connectionInUse
        };
    }
}
