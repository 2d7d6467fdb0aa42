/*
 * Oscillates this object along x or y, between its start position and a point maxDistance away, at
 * a rate set by speed.
 */
using UnityEngine;

public class SpinnerSpikesController : MonoBehaviour {
    [SerializeField] private float maxDistance = 3;
    [SerializeField] private float speed = 2;
    [SerializeField] private bool isVertical;

    private float oldPosition;
    private bool isInverse;
    
    void Start () {
        if (maxDistance < 0)
        {
            maxDistance = maxDistance * -1;
            // A negative distance is stored as its absolute value with an inverse flag, so the
            // motion runs toward negative x or y.
            isInverse = true;
        }

        if (isVertical)
        {
            oldPosition = transform.position.y;
        }
        else
        {
            oldPosition = transform.position.x;
        }
    }

    void Update ()
    {
        float positionMultiplier = (isInverse) ? -1 : 1;
        // PingPong climbs from 0 to maxDistance and back: with speed 2 and distance 3, the offset
        // is 2 at 1 second and 3 at 1.5 seconds, then falls again.
        float newPosition = Mathf.PingPong(Time.time * speed, maxDistance) * positionMultiplier + oldPosition;
        if (isVertical)
        {
            transform.position = new Vector3(transform.position.x, newPosition, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(newPosition, transform.position.y, transform.position.z);
        }
    }
}
