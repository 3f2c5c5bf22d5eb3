using UnityEngine;

/// <summary>
/// A connection point as seen from its product: type, local place and angle, and whether it is
/// taken.
/// </summary>
public class ConnectionInfo
{
    public ConnectionTypeSO connectionTypeSO;
    public Vector3 connectionLocation;
    public Vector3 connectionAngle;
    public bool connectionInUse;
}
