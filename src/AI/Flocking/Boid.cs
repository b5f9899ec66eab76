using UnityEngine;

namespace AI.Flocking
{
    /// <summary>
    /// Size must match the field layout: five Vector3 fields of three floats each plus three ints,
    /// which is 15*4 + 3*4 = 72 bytes.
    /// </summary>
    public struct BoidData
    {
        public Vector3 position;
        public Vector3 velocity;

        public static int Size
        {
            get
            {
                return sizeof(float) * 3 * 5
                    + sizeof(int) * 3;
            }
        }

        public Vector3 PAve;
        public Vector3 VAve;
        public Vector3 DAve;

        public int neighborCount;
        public int separationCount;
        /// <summary>
        /// Stored as an int rather than a bool, which keeps every field 4 bytes wide and matches
        /// Size.
        /// </summary>
        public int isActive;
    }

    public class Boid : MonoBehaviour
    {
        [Header("Steering Properties")]
        public float MaxForce;
        public float MaxSpeed;
        public float Mass = 1.0f;

        Vector3 _curVelocity;

        public Vector3 curVelocity { get { return _curVelocity; } }
        public Vector3 steeringForce { get; set; }

        // Control how the boid's wandering rotation changes
        public float wanderYaw { get; set; }
        public float wanderPitch { get; set; }

        // Draw debugging
        public bool debug { get; set; }

        void Start()
        {
            // Gives each boid a different MaxForce within plus or minus 1 so the flock does not
            // move in lockstep.
            MaxForce += Random.Range(-1.0f, 1f);

            // Get the initial forward direction of the Boid
            Vector3 forward = transform.forward;

            // Get the initial values of yaw and pitch from the forward direction
            // The range is (-pi, pi)
            wanderYaw = Mathf.Atan2(forward.x, forward.z);
            // Pitch is the forward vector's elevation above the horizontal plane.
            wanderPitch = Mathf.Atan2(forward.y, new Vector3(forward.x, 0f, forward.z).magnitude);
        }

        void Update()
        {
            ApplySteeringForces();
        }

        void ApplySteeringForces()
        {
            steeringForce = Vector3.ClampMagnitude(steeringForce, this.MaxForce);
            // Clamping happens before dividing by mass, so with Mass above 1 the applied force
            // stays below MaxForce.
            steeringForce /= Mass;

            _curVelocity = Vector3.ClampMagnitude(_curVelocity + steeringForce, this.MaxSpeed);
            transform.position += this._curVelocity * Time.deltaTime;

            // Change the orientation of the boid so it faces the direction it is currently heading
            if (_curVelocity.magnitude > 0)
            {
                transform.forward = _curVelocity.normalized;
            }

            // The force is consumed each frame; steering must be set again every frame to keep
            // acting.
            steeringForce = Vector3.zero;
        }
    }
}
