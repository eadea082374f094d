using UnityEngine;

public class MoveForwardOverTime : MonoBehaviour {
    public float speed;

	// Update is called once per frame
	void Update () {
        // Speed is in units per second along the current facing.
        transform.position += transform.forward * speed * Time.deltaTime;
	}
}
