using UnityEngine;

/// <summary>
/// The gyroscope's attitude turned into Unity's left-handed frame for the landscape game: the
/// rotation of a camera looking out of the back of the device, top edge up. Held level on the
/// forehead, screen facing out, its euler x (the pitch) is 0; screen tipped down gives a negative
/// pitch, tipped up a positive one. Identity without a gyroscope.
/// </summary>
public static class DeviceRotation
{
    public static bool HasGyroscope
    {
        get { return SystemInfo.supportsGyroscope; }
    }

    public static Quaternion Get()
    {
        if (!HasGyroscope)
        {
            return Quaternion.identity;
        }
        Input.gyro.enabled = true;
        // The attitude is right-handed, in the device's portrait frame: swap the handedness and
        // turn to landscape on the left, then turn the result to face out of the back.
        return new Quaternion(0.5f, 0.5f, -0.5f, 0.5f) * Input.gyro.attitude * new Quaternion(0f, 0f, 1f, 0f);
    }
}
