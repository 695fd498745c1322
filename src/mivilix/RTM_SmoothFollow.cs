/*
 * Moves a chase camera that, each LateUpdate, targets the manager's current player. It eases its
 * yaw and height toward the car's, places itself distance units behind along the eased yaw, and
 * turns to face the car.
 */
using UnityEngine;
namespace mivilix {
    public class RTM_SmoothFollow : MonoBehaviour
    {
        [UnityEngine.SerializeField]
        public Transform target;


        [UnityEngine.SerializeField]
        private float rotationDamping;

        [UnityEngine.SerializeField]
        private float heightDamping;

        [UnityEngine.SerializeField]
        private float distance = 10.0f;

        [UnityEngine.SerializeField]
        private float height = 5.0f;


        void Start()
        { }

        void LateUpdate()
        {
            // The target is overwritten every frame, so a value set in the inspector is not kept.
            target = RTM_Manager.instance.CurrentPlayer.transform;
            if (!target)
                return;

            var targetAngle = target.eulerAngles.y;
            var targetHeight = target.position.y + height;

            var currentAngle = transform.eulerAngles.y;
            var currentHeight = transform.position.y;

            // The blend factor is damping times deltaTime: with damping 3 at 60 fps, 0.05 of the
            // gap closes per frame, and with damping 0 the angle or height never moves.
            currentAngle = Mathf.LerpAngle(currentAngle, targetAngle, rotationDamping * Time.deltaTime);
            currentHeight = Mathf.Lerp(currentHeight, targetHeight, heightDamping * Time.deltaTime);

            var currentRotation = Quaternion.Euler(0, currentAngle, 0);

            // Set the position of the camera 
            transform.position = target.position;
            transform.position -= currentRotation * Vector3.forward * distance;

            // Set the height of the camera
            transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

            // Turn towards the car ..
            transform.LookAt(target);
        }
    }
}
