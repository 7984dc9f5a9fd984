/*
 * Each frame copies the target camera's rotation onto this object, and with isYReverse set it also
 * turns the object 180 degrees about Y.
 */
using UnityEngine;

public class BillboardCam : MonoBehaviour
{
    public Transform targetCamera;
    public bool isYReverse;

    static readonly Quaternion yReverseAngle = new Quaternion(0, 1, 0, 0);
    void Update()
    {
        if (targetCamera == null)
        {
            return;
        }
        if (!isYReverse)
        {
            transform.rotation = targetCamera.rotation;
        }
        else
        {
            transform.rotation = targetCamera.rotation * yReverseAngle;
        }
    }
}
