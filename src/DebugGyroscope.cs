/*
 * Shows a pitch angle, taken from DeviceRotation, every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugGyroscope : MonoBehaviour 
{
    public Text target;

    void Update()
    {
        target.text = GetPitch().ToString();
    }

    float GetPitch()
    {
        Quaternion xq = Quaternion.identity;
        Quaternion q = DeviceRotation.Get();

        // Removes the rotation that moves the device's right axis off world right, then wraps
        // angles of 90 or more to negative, so 350 becomes -10.
        Quaternion q1 = Quaternion.Inverse(Quaternion.FromToRotation(xq * Vector3.right, q * Vector3.right));
        Quaternion q0 = q1 * q;

        float val = q0.eulerAngles.x;
        return (val < 90f)? val: -(360f - val);
    }
}
