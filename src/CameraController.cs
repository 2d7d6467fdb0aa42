/*
 * Smoothly follows a target each frame, moving this transform toward the target plus an offset.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private Vector3 offset;
    [SerializeField] private float time = 0.5f;
    private Transform myTransform;
    private float interpVelocity;
    private Vector3 targetPos;
    
    void Awake()
    {
        myTransform = GetComponent<Transform>();
    }

    void Update()
    {
        if (target)
        {
            Vector3 posNoZ = myTransform.position;
            // Copying the target's z makes the direction planar, so any depth gap does not count
            // toward the distance.
            posNoZ.z = target.position.z;

            Vector3 targetDirection = (target.position - posNoZ);

            interpVelocity = targetDirection.magnitude * 5f;

            // Speed is five times the distance, so each frame covers 5 × deltaTime of the gap: at
            // distance 10 and deltaTime 0.02 the step is 1 unit.
            targetPos = myTransform.position + (targetDirection.normalized * interpVelocity * Time.deltaTime);

            // Lerp then moves the fraction given by time (0.5 by default) toward that stepped
            // point plus the offset.
            myTransform.position = Vector3.Lerp(myTransform.position, targetPos + offset, time);
        }
    }

}
