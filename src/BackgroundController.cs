/*
 * Gives a parallax effect: each frame, while a target is set, this object's x follows the target's
 * x scaled by a factor.
 */
using UnityEngine;

public class BackgroundController : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private float parallaxFactor = 0.5f;
    private Transform myTransform;

    void Awake()
    {
        myTransform = GetComponent<Transform> ();
    }

    void Update()
    {
        if (target)
        {
            // With a factor of 0.5, a target at x 10 puts this object at x 5, and its own y and z
            // stay unchanged.
            Vector3 newPosition = new Vector3(target.position.x * parallaxFactor, myTransform.position.y, myTransform.position.z);
            myTransform.position = newPosition;
        }
    }
}
