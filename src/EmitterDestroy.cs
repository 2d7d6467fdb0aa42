using UnityEngine;

public class EmitterDestroy : MonoBehaviour
{
    [SerializeField]
    private float timeleft = 0.5f;
    // Start is called before the first frame update
    void Start()
    {
        // Removes the whole emitter object timeleft seconds after it spawns.
        Invoke("Kill", timeleft);
    }

    void Kill() {
        Destroy(gameObject);
    }
}
