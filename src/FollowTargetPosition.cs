/*
 * Places an object at a target's position every frame, after other updates, and can add a
 * mouse-wheel zoom offset. SnapToTarget lifts the target position slightly, can drop it onto
 * ground found by a downward raycast, can round it to whole units, and then adds the offset. It
 * moves either the given rigidbody or the transform. HandleZoom runs after the move in the same
 * LateUpdate, so each frame's move uses the offset computed on the frame before.
 */
using UnityEngine;


public class FollowTargetPosition : MonoBehaviour
{
    public float zoomSpeed = 1.0f;
    public float inputZoomMult = 1.0f;
    public Transform targetTransform;
    public Transform transformToMove;
    public Vector3 offset;
    public bool allowZooming;
    public bool useRigidbody;
    public Rigidbody targetRigidbody;
    public Vector3 zoomMin;
    public Vector3 zoomMax;
    public bool snapToInt;
    public bool snapToGround;
    public LayerMask layerMask;

    private float targetZoom = 0.5f;
    private float currZoom = 0.5f;

    // Use this for initialization
    void OnEnable()
    {
        // Defaults to this object's own transform when none is assigned in the inspector.
        if (null == transformToMove)
        {
            transformToMove = transform;
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        SnapToTarget();

        if (allowZooming)
        {
            HandleZoom();
        }
    }

    public void SnapToTarget()
    {
        if (null != targetTransform && null != transformToMove)
        {
            // The base position is lifted 0.15 units; a ground hit below replaces it with the hit
            // point, which has no lift.
            var pos = targetTransform.position + new Vector3(0f, 0.15f, 0f);

            if (snapToGround)
            {
                RaycastHit hit = new RaycastHit();
                bool bHit = true;
                Vector3 rayOffset = Vector3.zero;
                var basePos = targetTransform.position;

                // Hits on colliders under transformToMove are skipped: the ray restarts from that
                // collider's position, and the extra downward offset grows by 0.001 on each pass.
                // The loop stops on the first other collider or on no hit; with no hit, pos keeps
                // the lifted target position.
                while (bHit)
                {
                    Physics.Raycast(basePos + rayOffset, Vector3.down, out hit, float.MaxValue, layerMask);

                    if (null != hit.collider)
                    {
                        if (hit.collider.transform.IsChildOf(transformToMove))
                        {
                            bHit = true;
                            basePos = hit.collider.transform.position;
                            rayOffset += new Vector3(0, -0.001f, 0);
                            Debug.Log(rayOffset);
                        }
                        else
                        {
                            pos = hit.point;
                            bHit = false;
                        }
                    }
                    else
                    {
                        bHit = false;
                    }
                }
            }

            if (snapToInt)
            {
                // Rounds each axis to the nearest integer, e.g. (1.4, 0.6, 2.7) becomes (1, 1, 3).
                pos = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), Mathf.RoundToInt(pos.z));
            }

            // Only the rigidbody is moved here, not transformToMove.
            if (useRigidbody && null != targetRigidbody)
            {
                targetRigidbody.MovePosition(pos + offset);
            }
            else
            {
                transformToMove.position = pos + offset;
            }
        }
    }

    void HandleZoom()
    {
        var zoomAxis = Input.GetAxis("Mouse ScrollWheel");

        if (Mathf.Abs(zoomAxis) > 0f)
        {
            // Scroll input moves the zoom goal, which is kept within 0 to 1.
            var target = targetZoom + zoomAxis * inputZoomMult;
            targetZoom = Mathf.Clamp01(target);
        }

        var step = Time.deltaTime * zoomSpeed;
        // Zoom eases toward the goal by at most deltaTime * zoomSpeed per frame: from 0.5 toward 1
        // at speed 1 and 0.02 s, it reaches 0.52.
        currZoom = Mathf.Clamp01(Mathf.MoveTowards(currZoom, targetZoom, step));
        // Replaces any inspector-set offset while zooming is allowed; 0 gives zoomMin and 1 gives
        // zoomMax.
        offset = Vector3.Lerp(zoomMin, zoomMax, currZoom);
    }
}
