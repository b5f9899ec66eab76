/*
 * Runs a flock of spawned boids each frame by adding cohesion, alignment, separation, wander and
 * seek terms into each boid's steeringForce. Start spawns SwarmSize boids under one parent object
 * and sizes a BoidData array whose slot i describes _boids[i]. Update copies positions and
 * velocities into that array and fills the neighbor sums, either on the CPU or through a compute
 * shader. It then calls Flock, Wander and SeekTarget for each boid. TransferBoids and ReturnBoids
 * take boids off the end of the list and append them again, toggling isActive on the matching
 * slots, while an input callback switches between following this object and holding a fixed
 * target.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace AI.Flocking {
    public class BoidManager : MonoBehaviour
    {
        /// <summary>
        /// Prefab cloned SwarmSize times in Start; its Boid component is used directly after
        /// GetComponent.
        /// </summary>
        public GameObject Boid;
        /// <summary>
        /// When null, Start leaves staticTarget at its default and NewSpawnPos centers spawns on
        /// this object instead.
        /// </summary>
        public GameObject SpawnPos;
        public Player PlayerRef;

        // Instantiates boids as children of an empty gameobject and then stores in a list
        private GameObject _boidSwarm;
        /// <summary>
        /// Boids that currently flock; slot i of _boidData pairs with entry i here, and transferred
        /// boids leave from the end.
        /// </summary>
        private List<Boid> _boids = new List<Boid>();
        /// <summary>
        /// Transforms handed to ReturnBoids when G is pressed in Update.
        /// </summary>
        private List<Transform> _transferTest = new List<Transform>();
        /// <summary>
        /// First spawned boid; only it draws the debug lines.
        /// </summary>
        private Boid _debugBoid;

        // Stores boid attributes to use on the GPU
        private BoidData[] _boidData;

        // Movement logic variables
        private bool _followPlayer;


        [Header("Flocking Sliders")]
        [Range(0, 10)] public float CohesionCoefficient = 1f;
        [Range(0, 10)] public float AlignmentCoefficient = 1f;
        [Range(0, 10)] public float SeparationCoefficient = 1f;
        [Range(0, 10)] public float WanderCoefficient = 1f;
        [Range(0, 10)] public float SeekCoefficient = 1f;
        public float SteeringCoefficient = 20f;
        
        // GPU
        public ComputeShader BoidUpdate;
        public bool UseCompute;
        /// <summary>
        /// Property IDs are resolved once so the per-frame Set calls need no string lookup.
        /// </summary>
        private static readonly int BoidsID = Shader.PropertyToID("boids");
        private static readonly int BoidCountID = Shader.PropertyToID("boidCount");
        private static readonly int FOVCosID = Shader.PropertyToID("fovCos");
        private static readonly int CohesionDistID = Shader.PropertyToID("cohesionDistSqr");
        private static readonly int SeparationDistID = Shader.PropertyToID("separationDistSqr");
        /// <summary>
        /// Boids per thread group when counting groups in Update, e.g. 1500 boids need 2 groups.
        /// </summary>
        private const int threadGroupSize = 1024;

        /// <summary>
        /// Per-frame weights rebuilt in Update: deltaTime times the steering coefficient, then
        /// times each slider.
        /// </summary>
        private float _scaledDT;
        private float _scaledCohesion;
        private float _scaledAlignment;
        private float _scaledSeparation;
        private float _scaledWander;
        private float _scaledSeek;


        // Inspector controlled values
        [Header("Flocking Properties")]
        public float FOVAngle;
        /// <summary>
        /// Distance for calculations in cohesion, alignment and pursuing
        /// </summary>
        public float CohesionDistance;
        /// <summary>
        /// Distance for calculations in the separation force
        /// </summary>
        public float SeparationDistance;
        /// <summary>
        /// The amount of boids
        /// </summary>
        public int SwarmSize;
        /// <summary>
        /// The boids spawn radius around the BoidManager
        /// </summary>
        public float SpawnRadius;
        public float ArrivalRadius;
        /// <summary>
        /// Squared radii, compared with squared distances so no square root is needed per pair.
        /// </summary>
        private float _cohesionDistSqr;
        private float _separationDistSqr;
        
        [Header("Boid Properties")]
        public float MaxForce;
        public float MaxSpeed;
        public float Mass;

        [Header("Wander Properties")]
        public bool HorizontalWander;
        public bool VerticalWander;
        public float CircleRadius;
        public float CircleDistance;
        public float HorizontalStrength;
        public int HorizontalRange;
        public float VerticalStrength;
        public int VerticalRange;

        /// <summary>
        /// Point the swarm seeks while not following; set from SpawnPos in Start and from this
        /// object's position when ToggleFollow turns following off.
        /// </summary>
        public Vector3 staticTarget { get; set; }

        [Header("Debug Toggles")]
        public bool VisibleNeighbors;
        public bool SeparationVectors;
        [HideInInspector]
        public bool WanderVectors;

        /// <summary>
        /// ToggleFollow is registered here and removed in OnDestroy with the same arguments, and
        /// _boidData is sized only after all boids exist, so later transfers reuse these slots and
        /// nothing resizes the array.
        /// </summary>
        private void Start()
        {
            // Since the spawn pos is static, get a new result everytime for target position, only once
            if (SpawnPos != null)
            {
                staticTarget = SpawnPos.transform.position;
            }

            // Follow mode starts on only when the swarm already has control.
            _followPlayer = PlayerController.Instance.ActiveControl == PlayerController.ControlType.Swarm;
            PlayerController.Instance.AddCallback(PlayerController.ControlType.Game,
                PlayerController.ActionType.done, "mode_swap", ToggleFollow);
            
            _boidSwarm = new GameObject("Kroid Swarm");
            for (int i=0; i < SwarmSize; i++)
            {
                // Each boid appears at a random point within SpawnRadius and faces the manager's
                // forward; SetParent with true keeps its world position.
                Boid boid = Instantiate(Boid, NewSpawnPos(), Quaternion.identity).GetComponent<Boid>();
                boid.transform.SetParent(_boidSwarm.transform, true);
                boid.transform.forward = transform.forward;
                
                //Set values from inspector
                boid.MaxForce = MaxForce;
                boid.MaxSpeed = MaxSpeed;
                boid.Mass = Mass;
                
                _boids.Add(boid);

                // Debugging
                if (i == 0)
                {
                    boid.debug = true;
                    _debugBoid = boid;
                }
            }
            // Every slot starts active because every spawned boid is in _boids.
            _boidData = new BoidData[_boids.Count];
            for (int i = 0; i < _boidData.Length; i++)
            {
                _boidData[i].isActive = 1;
            }
        }

        private void OnDestroy()
        {
            // Removes the same callback Start registered so the input system stops calling this
            // destroyed component.
            PlayerController.Instance.RemoveCallback(PlayerController.ControlType.Game,
                PlayerController.ActionType.done, "mode_swap", ToggleFollow);
        }

        private void Update()
        {
            
            // Temporary variables to adjust values in one place
            float steeringCoef = SteeringCoefficient;
            float seekCoef = SeekCoefficient;
            
            // Adjust debug values
            if (PlayerController.Instance.ActiveControl == PlayerController.ControlType.Solo)
            {
                // In Solo control the steering scale drops to 5 and seek is halved, so at
                // deltaTime 0.016 the base weight falls from 0.32 to 0.08.
                steeringCoef = 5f;
                seekCoef = SeekCoefficient * 0.5f;
            }

            // Clearing after the return keeps the same transforms from being appended twice on a
            // later press.
            if (Input.GetKeyDown(KeyCode.G) && _transferTest.Count > 0)
            {
                ReturnBoids(_transferTest);
                _transferTest.Clear();
            }
            
            // Scaling coefficients
            _scaledDT = Time.deltaTime * steeringCoef;
            // Example: deltaTime 0.02, steering 20 and cohesion 1.5 give 0.4 times 1.5, which is
            // 0.6.
            _scaledCohesion = CohesionCoefficient * _scaledDT;
            _scaledAlignment = AlignmentCoefficient * _scaledDT;
            _scaledSeparation = SeparationCoefficient * _scaledDT;
            _scaledWander = WanderCoefficient * _scaledDT;
            _scaledSeek = seekCoef * _scaledDT;

            // Only _boids.Count boids get forces, while _boidData keeps its spawn length.
            int boidsCount = _boids.Count;

            // Passes data needed to use on the GPU
            for (int i = 0; i < _boidData.Length; i++)
            {
                // Inactive slots belong to transferred boids and keep their old values; the sums
                // are zeroed each frame because NeighborCalculations accumulates into them with
                // +=.
                if (_boidData[i].isActive != 0)
                {
                    _boidData[i].position = _boids[i].transform.position;
                    _boidData[i].velocity = _boids[i].curVelocity;

                    // Reset location data
                    _boidData[i].PAve = Vector3.zero;
                    _boidData[i].VAve = Vector3.zero;
                    _boidData[i].DAve = Vector3.zero;
                    _boidData[i].neighborCount = 0;
                    _boidData[i].separationCount = 0;
                        
                    // Update with inspector values
                    _boids[i].MaxForce = MaxForce;
                    _boids[i].MaxSpeed = MaxSpeed;
                    _boids[i].Mass = Mass;
                }
                
            }

            _cohesionDistSqr = CohesionDistance * CohesionDistance;
            _separationDistSqr = SeparationDistance * SeparationDistance;

            if (UseCompute)
            {

                // Degrees to radians, then cosine, e.g. FOVAngle 90 sends 0.
                float fovCos = Mathf.Cos(FOVAngle * Mathf.PI / 180f);
                // The buffer is created, filled, read back and disposed within the frame, so no
                // GPU buffer outlives Update.
                ComputeBuffer boidBuffer = new ComputeBuffer(_boidData.Length, BoidData.Size);

                boidBuffer.SetData(_boidData);

                BoidUpdate.SetBuffer(0, BoidsID, boidBuffer);
                BoidUpdate.SetInt(BoidCountID, boidsCount);
                BoidUpdate.SetFloat(FOVCosID, fovCos);
                BoidUpdate.SetFloat(CohesionDistID, _cohesionDistSqr);
                BoidUpdate.SetFloat(SeparationDistID, _separationDistSqr);

                // Rounds up: 1024 boids give 1 group and 1025 give 2; zero boids give 0, skipping
                // dispatch and readback.
                int threadGroup = Mathf.CeilToInt(boidsCount / (float)threadGroupSize);

                if (threadGroup > 0)
                {
                    
                    BoidUpdate.Dispatch(0, threadGroup, 1, 1);
                    
                    // Readback overwrites _boidData, and Flock reads the neighbor fields from it
                    // when NeighborCalculations is skipped.
                    boidBuffer.GetData(_boidData);
                }

                boidBuffer.Dispose();
               
            }

            
            // Following targets this manager's position, otherwise the fixed staticTarget.
            Vector3 target = _followPlayer ? transform.position : staticTarget;
            
            // Start calculations
            for (int i = 0; i < boidsCount; i++)
            {
                if (!UseCompute)
                {
                    // Each boid's sums are built just before its forces; the force methods change
                    // steeringForce and wander angles, not positions.
                    NeighborCalculations(i);
                }
                
                Flock(i);
                Wander(i);
                SeekTarget(i, target);
            }
           
        }

        /// <summary>
        /// Compares against every other boid, so cost grows with the square of the count. A
        /// neighbor counts for cohesion and alignment only inside the cohesion radius and within
        /// FOVAngle of the current velocity; separation checks distance alone and ignores the field
        /// of view.
        /// </summary>
        private void NeighborCalculations(int boidIndex)
        {
            Boid currentBoid = _boids[boidIndex];

            foreach (Boid boid in _boids)
            {
                if (boid == currentBoid) continue;

                // Squared distance; with CohesionDistance 5, a boid 4 units away gives 16, inside
                // 25.
                float dist = Vector3.SqrMagnitude(boid.transform.position - currentBoid.transform.position);

                if (dist <= _cohesionDistSqr) // have to be less than (or equal) cohesion distance
                {
                    if (Vector3.Angle(currentBoid.curVelocity.normalized, 
                            (boid.transform.position - currentBoid.transform.position).normalized) <= FOVAngle)
                                                                                       // and be in the current boids FOV
                    {
                        _boidData[boidIndex].PAve += boid.transform.position; // Position sum for boids in cohesion radius
                        _boidData[boidIndex].VAve += boid.curVelocity ; // Velocity sum for boids in cohesion radius
                        _boidData[boidIndex].neighborCount++;

                        // Debug lines that work-ish
                        if (currentBoid == _debugBoid && VisibleNeighbors)
                        {
                            Debug.DrawLine(currentBoid.transform.position, boid.transform.position, Color.red);
                        }


                    }
                }

                if (dist <= _separationDistSqr)
                {
                    // Adds the vector from the close neighbor to this boid, so crowding on one
                    // side pushes toward the other.
                    _boidData[boidIndex].DAve += (currentBoid.transform.position - boid.transform.position); // Position sum of boids in separation radius
                    _boidData[boidIndex].separationCount++;

                    // Debug
                    if (currentBoid == _debugBoid && SeparationVectors)
                    {
                        Debug.DrawLine(currentBoid.transform.position, boid.transform.position, Color.green);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the neighbor sums into averages and adds three weighted forces; empty counts skip
        /// their terms, so no division by zero occurs.
        /// </summary>
        private void Flock(int boidIndex)
        {
            Boid boid = _boids[boidIndex];
            BoidData data = _boidData[boidIndex];
            
            if (data.neighborCount > 0) // All boids in cohesion radius except itself 
            {
                // Cohesion
                data.PAve /= data.neighborCount; // Average position of boids
                // Pulls toward the neighbors' mean position, e.g. a mean 2 units ahead with weight
                // 0.32 adds 0.64 forward.
                boid.steeringForce += (data.PAve - boid.transform.position) * _scaledCohesion;

                // Alignment
                data.VAve /= data.neighborCount; 
                // Adds the mean neighbor velocity itself, not its difference from this boid's
                // velocity.
                boid.steeringForce += data.VAve * _scaledAlignment;
            }

            if (data.separationCount > 0) // All boids in separation radius
            {
                // Separation
                data.DAve /= data.separationCount;
                // Averaged away-vector scaled by the separation weight.
                boid.steeringForce += data.DAve * _scaledSeparation;
            }

            // Debug Normal of avoidance force
            if (boid == _debugBoid && SeparationVectors)
            {
                // Draws the averaged separation vector for the debug boid.
                Debug.DrawRay(boid.transform.position, data.DAve, Color.red);
            }

        }
        /// <summary>
        /// Keeps per-boid yaw and pitch angles that random-walk between bounds and steers toward a
        /// point on a circle ahead of the boid.
        /// </summary>
        private void Wander(int boidIndex)
        {
            Boid boid = _boids[boidIndex];
            Transform boidTransform = boid.transform;
            Vector3 boidForward = boidTransform.forward;
            
            Vector3 circleCenter = boidForward * CircleDistance;
            Vector3 wanderDirYaw = Vector3.zero;
            Vector3 wanderDirPitch = Vector3.zero;

            float displacement = 0;

            if (HorizontalWander)
            {
                // wander with yawing rotation on up axis

                displacement = UnityEngine.Random.Range(0, 1f) * HorizontalStrength;

                // Outside the range the angle is pushed back toward it; inside it steps either way
                // at random, e.g. range 30 and yaw 32 moves down.
                if (boid.wanderYaw > HorizontalRange)
                {
                    boid.wanderYaw -= displacement;
                }
                else if (boid.wanderYaw < -HorizontalRange)
                {
                    boid.wanderYaw += displacement;
                }
                else
                {
                    // 0 = up, 1 = down
                     boid.wanderYaw += (Random.Range(0, 2) == 0) ? displacement : -displacement;
                }

                // Rotates forward by the wander yaw around the boid's own up axis.
                wanderDirYaw = Quaternion.AngleAxis(boid.wanderYaw, boidTransform.up) * boidForward;
            }

            if (VerticalWander)
            {
                 // wander with pitching rotation on right axis

                Vector3 boidXZ = new Vector3(boidForward.x, 0, boidForward.z); // direction boid is currently facing on x and z axis
                displacement = UnityEngine.Random.Range(0, 1f) * VerticalStrength; // random value of range displacement

                if (boid.wanderPitch > VerticalRange)
                {
                    boid.wanderPitch -= displacement;
                }
                else if (boid.wanderPitch < -VerticalRange)
                {

                    boid.wanderPitch += displacement;
                }
                else
                {
                    // 0 = up, 1 = down
                    boid.wanderPitch += (Random.Range(0, 2) == 0) ? displacement : -displacement;
                }

                // Pitches the flattened forward around the boid's right axis.
                wanderDirPitch = Quaternion.AngleAxis(boid.wanderPitch, boidTransform.right) * boidXZ; //rotation on right axis
            }
           
            // Combines the new forward direction with the original circle distance point
            boid.steeringForce += (circleCenter + (wanderDirPitch + wanderDirYaw).normalized * CircleRadius) * _scaledWander;

            // Debug rays are drawn only for the first boid when WanderVectors is set, a flag
            // hidden from the inspector.
            if (!WanderVectors)
            {
                return; 
            }

            if (boid != _debugBoid)
            {
                return; // Leaves function 
            }

            // Debug vectors
            Debug.DrawRay(boid.transform.position, circleCenter, Color.green); // Circle center
            Debug.DrawRay(boid.transform.position + circleCenter, wanderDirYaw.normalized * CircleRadius, Color.blue); // circle edge yaw
            Debug.DrawRay(boid.transform.position + circleCenter, wanderDirPitch.normalized * CircleRadius, Color.red); // circle edge pitch
            Debug.DrawRay(boid.transform.position, circleCenter + (wanderDirPitch + wanderDirYaw).normalized * CircleRadius, Color.magenta); // where boid goes

        }
        /// <summary>
        /// Desired speed scales with distance over ArrivalRadius: MaxSpeed 10 and ArrivalRadius 5
        /// give 5 at 2.5 units and 20 at 10 units, since nothing here clamps it. The force is the
        /// gap between desired and current velocity.
        /// </summary>
        private void SeekTarget(int boidIndex, Vector3 target)
        {
            Boid boid = _boids[boidIndex];
            Vector3 desiredVelocity = target - boid.transform.position; // Motion towards the target, but not there yet

            float distance = desiredVelocity.magnitude;
            desiredVelocity = desiredVelocity.normalized * (boid.MaxSpeed * (distance / ArrivalRadius));
            boid.steeringForce += (desiredVelocity - boid.curVelocity) * _scaledSeek;
        }

        /// <summary>
        /// Picks a random point inside a sphere of SpawnRadius around SpawnPos, or around this
        /// object when SpawnPos is gone.
        /// </summary>
        private Vector3 NewSpawnPos()
        {
            // To confirm if SpawnPos has been deleted at runtime, otherwise sends boids to default
            if (SpawnPos == null)
            {
                return transform.position + Random.insideUnitSphere * SpawnRadius;
            }
            else
            {
                return SpawnPos.transform.position + Random.insideUnitSphere * SpawnRadius;
            }
            
        }


        /// <summary>
        /// This function is used move boids to control certain boids
        /// </summary>
        /// <param name="amount"></param> amount of boids switching
        public List<Transform> TransferBoids(int amount)
        {
            // Clamps to the boid count; a negative amount makes GetRange throw.
            if (amount > _boids.Count)
            {
                amount = _boids.Count;
            }

            // Takes the last amount boids, e.g. 50 boids and amount 10 give indices 40 to 49.
            int firstIndex = _boids.Count - amount; // leaving the boids in front of player
            List<Boid> transferBoids = _boids.GetRange(firstIndex, amount); // This only gets boids from the back from the boids list
            List<Transform> boidTransforms = new List<Transform>();
            
            foreach (Boid boid in transferBoids)
            {
                boidTransforms.Add(boid.transform);
                // Only the Boid component is disabled; the objects stay in the scene and keep
                // rendering.
                boid.enabled = false; // stops boid from moving around
            }
            _boids.RemoveRange(firstIndex, amount);
            
            // Every slot from firstIndex to the end is marked inactive so Update stops refreshing
            // it.
            for (int i = firstIndex; i < _boidData.Length; i++)
            {
                _boidData[i].isActive = 0;
            }
            
            return (boidTransforms);
        }
        /// <summary>
        /// Appends the returned boids and reactivates the last slots of matching count; an empty
        /// list does nothing.
        /// </summary>
        public void ReturnBoids(List<Transform> boidTransforms)
        {
            if (boidTransforms.Count == 0)
            {
                return;
            }

            foreach (var boidTransform in boidTransforms)
            {
                
                // Each returned transform's Boid goes onto the end of _boids.
                _boids.Add(boidTransform.GetComponent<Boid>());
            }

            // Without the swarm parent the boids are listed, but their slots, parent and component
            // stay as they were.
            if (_boidSwarm == null)
            {
                return;
            }
            
            // Sets the returned boids to be active to flock again
            for (int i = _boids.Count - boidTransforms.Count; i < _boids.Count; i++)
            {
                // Reactivates the last N slots, e.g. 40 boids plus 10 returned reactivate 40 to
                // 49.
                _boidData[i].isActive = 1;
                _boids[i].transform.SetParent(_boidSwarm.transform, true); // Old boidParent
                _boids[i].enabled = true;
            }
           

        }

        /// <summary>
        /// Input callback: marks the player for auto return when one is set and flips follow mode.
        /// </summary>
        public void ToggleFollow(InputAction.CallbackContext _)
        {

            if (PlayerRef != null)
            {
                PlayerRef.autoReturn = true;
            }
            
            
            _followPlayer = !_followPlayer;
            
            if (!_followPlayer)
            {
                // Turning following off fixes the target at the manager's current position.
                staticTarget = transform.position;
            }
        }

        /// <summary>
        /// Only boids still in _boids are affected, so transferred boids keep their renderer state;
        /// each uses the first MeshRenderer found on it or its children.
        /// </summary>
        public void SetBoidVisibility(bool visible)
        {
            foreach (Boid boid in _boids)
            {
                boid.GetComponentInChildren<MeshRenderer>().enabled = visible;
            }
        }
    }

    
    
}
