/*
 * Places a UI element at the screen position of a world-space target and turns it about the screen
 * axis to match a yaw angle.
 */
using UnityEngine;
using TMPro;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera mainCam;
    public RectTransform rt;
    public Vector2 pos;

    public Quaternion rotation;

    public Canvas myCanvas;

    void Start()
    {
        SetToTarget();
    }

    public void SetToTarget()
    {
        rt = GetComponent<RectTransform>();
        pos = mainCam.WorldToScreenPoint(target.position);
        rt.position = pos;
        rt.eulerAngles = new Vector3(0, 0, -rotation.eulerAngles.y); // rotation that we need for UI element
    }

    public void UpdateTarget(Transform newTarget)
    {
        target = newTarget;
        rt = GetComponent<RectTransform>();
        pos = mainCam.WorldToScreenPoint(newTarget.position);
        rt.position = pos;
        // The yaw comes from the target's parent, so a parent turned 90 degrees about Y sets the
        // element to -90 degrees about Z; SetToTarget reuses this stored rotation.
        rotation = newTarget.parent.transform.rotation;
        rt.eulerAngles = new Vector3(0, 0, -rotation.eulerAngles.y); // rotation that we need for UI element
    }
}
