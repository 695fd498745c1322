// Stand-in for Realistic Car Controller: no physics. A car that can be controlled drives straight
// at its destination at its throttle (m/s); the AI driver aims it at its next checkpoint.
using mivilix;
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool canControl = true;
    public float speed, throttle;
    public Transform destination;
    Vector3 last;

    void Start() => last = transform.position;

    void Update()
    {
        if (canControl && destination)
        {
            var way = destination.position - transform.position;
            transform.LookAt(destination);
            transform.position += way * System.Math.Min(throttle * Time.deltaTime / way.magnitude, 1);
        }
        speed = (transform.position - last).magnitude / Time.deltaTime * 3.6f;
        last = transform.position;
    }
}

public class RCC_AICarController : MonoBehaviour
{
    public float throttle = 20;

    void Update()
    {
        GetComponent<RCC_CarControllerV3>().destination = GetComponent<RTM_CarTracker>().currentWaypoint.transform;
        GetComponent<RCC_CarControllerV3>().throttle = throttle;
    }
}
