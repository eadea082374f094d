using UnityEngine;

public class RotateOverTime : MonoBehaviour {
    public Vector3 rotatePerSecond;
    public bool useWorldReference;

    // Update is called once per frame
    void Update () {
        // rotatePerSecond is degrees per second per axis.
        transform.Rotate(rotatePerSecond * Time.deltaTime, useWorldReference ? Space.World : Space.Self);
	}
}
