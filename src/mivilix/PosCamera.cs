using UnityEngine ;

namespace mivilix {
	public class PosCamera : MonoBehaviour {

	public Transform target;
	public Vector3 offset = new Vector3(0f, 7.5f, 0);


	// Use this for initialization
	void Start ()
	{
	}

	// LateUpdate is called once per frame, but after Update is finished
	void LateUpdate ()
	{
		
		
		// Looked up each frame, replacing any assigned target.
		target = GameObject.FindWithTag("AI").transform;

		transform.LookAt(target);
		// Keeps LookAt's yaw only; pitch and roll stay fixed at 3 degrees.
		transform.eulerAngles = new Vector3(3, transform.eulerAngles.y, 3);
	}
}
}
