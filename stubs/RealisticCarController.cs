// Stand-in for Realistic Car Controller: no physics. The car drives straight at its driver's
// destination at the driver's throttle (m/s) while it can be controlled, and its speed (km/h) is
// read off its movement; the AI driver aims it at the car's next checkpoint.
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
        var way = destination ? destination.position - transform.position : new Vector3();
        if (canControl && way.magnitude > 0)
        {
            transform.LookAt(destination);
            transform.position += way * (System.Math.Min(throttle * Time.deltaTime, way.magnitude) / way.magnitude);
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
