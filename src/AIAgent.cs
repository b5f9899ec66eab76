/*
 * Base MonoBehaviour for enemy agents: it copies a behavior tree from a BehaviorTreeReference
 * asset, advances it by a per-frame time step, and steers the rigidbody toward targets.
 * MoveTowards blends a seek vector with an avoidance push from CalculateAvoidVec, clamps the sum,
 * and adds it to the current velocity. InitTree must run before UpdateAIBehavior, and rb must hold
 * the body before any movement call. Avoid layers set through AddAvoidMaskLayer join the Enemy
 * layer in every raycast, and the last steering vector is kept for the gizmos.
 */
using UnityEngine;

public class AIAgent : MonoBehaviour
{
    [Header("AI Agent References")]
    [SerializeField]
    protected BehaviorTreeReference behavior;
    protected AI.BehaviorTree tree;
    public static AI.Blackboard globalBlackboard;
    protected Rigidbody rb;

    [Header("Targeting Data")]
    [SerializeField]
    [Tooltip("The preferred fighting distance of the enemy")]
    [Range(1, 5)]
    protected int encounterWeight = 1;

    [SerializeField]
    [Tooltip("The preferred fighting distance of the enemy")]
    protected TargetRing.RingLayer ringLayer;

    [Header("Steering")]
    [Tooltip("The radius which this enemy looks around to avoid")]
    [SerializeField]
    protected float avoDist;
    [SerializeField]
    protected float avoOffset;
    [SerializeField]
    protected float avoidForce;
    [SerializeField]
    protected float MaxSteerForce = 5f;
    protected Vector3 desiredVector;
    protected Vector3 currentVelocity;
    protected int behaviorAvoidMask;

    public int Weight { get => encounterWeight; }
    public TargetRing.RingLayer RingLayer { get => ringLayer; }
    public Vector3 XZ { get => new Vector3(transform.position.x, 0, transform.position.z); }


    public virtual void InitTree(BehaviorTreeReference treeRef)
    {

        // The copy constructor clones the node graph and blackboard, so each agent runs its own
        // tree instead of the asset's shared one. Reading Tree may first build that tree from the
        // proxy list.
        tree = new AI.BehaviorTree(treeRef.Tree);
        tree.SetAgent(this);
    }
    /// <summary>
    /// InitTree must have run first, because tree stays null until then.
    /// </summary>
    public void UpdateAIBehavior()
    {
        tree.Update(GetTimeStep());
    }

    /// <summary>
    /// Moves and rotates to face the target position.
    /// </summary>
    /// <param name="position">The position we need to move towards</param>
    /// <param name="useY">Should we consider the target's Y when moving towards it</param>
    /// <returns>If the agent has reached the target's position yet</returns>
    public virtual bool MoveTowards(Vector3 position, float epsilonRange, float moveSpeed, bool useY, float lerpSpeed)
    {
        // Avoidance is computed before the arrival check, so the raycasts also run on the call
        // that reports arrival.
        Vector3 avoidVec = CalculateAvoidVec();


        // Arrival is measured as full 3D distance, whatever useY is.
        if (Vector3.Distance(position, transform.position) <= epsilonRange)
        {
            GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
            return true;
        }

        desiredVector = position - transform.position;
        if (!useY)
        {
            desiredVector.y = 0;
        }
        Vector3 desiredVelocity = desiredVector;
        desiredVelocity += avoidVec;
        // Example: a seek of (6,0,8) with no avoidance has length 10. With MaxSteerForce 5 it
        // clamps to (3,0,4), is added to the current velocity, and that sum is clamped again to
        // moveSpeed.
        desiredVelocity = Vector3.ClampMagnitude(desiredVelocity, MaxSteerForce);
        desiredVelocity = rb.velocity + desiredVelocity;
        desiredVelocity = Vector3.ClampMagnitude(desiredVelocity, moveSpeed); // clamp velocity
        outSteerDir = desiredVelocity;

        // Each call turns forward by at most moveSpeed * Time.deltaTime radians, and that turn is
        // then blended by lerpSpeed before the look rotation is built.
        Vector3 newForward;
        if (!useY)
        {
            desiredVelocity.y = 0;
            newForward = Vector3.RotateTowards(transform.forward, desiredVelocity, moveSpeed * Time.deltaTime, 0);
        }
        else
        {
            newForward = Vector3.RotateTowards(transform.forward, desiredVelocity, moveSpeed * Time.deltaTime, 0);
        }
        transform.rotation = Quaternion.LookRotation(Vector3.Lerp(transform.forward, newForward, lerpSpeed));

        // desiredVelocity is already no longer than moveSpeed. After scaling by moveSpeed and
        // clamping back, a vector of length 0.5 with moveSpeed 4 becomes length 2, and any length
        // of 1 or more becomes exactly moveSpeed.
        GetComponent<Rigidbody>().velocity = Vector3.ClampMagnitude((desiredVelocity) * moveSpeed, moveSpeed);

        return false;
    }

    /// <summary>
    /// Casts three parallel forward rays at -avoOffset/2, 0 and +avoOffset/2 across the body. A hit
    /// yields the direction from the hit collider's origin to a point avoDist ahead along the
    /// velocity, scaled to avoidForce. maxDist stays at float.MaxValue, so each later hit replaces
    /// the earlier result and the rightmost hit wins.
    /// </summary>
    private Vector3 CalculateAvoidVec()
    {
        Vector3 avoidVec = Vector3.zero;
        Vector3 rayStart = this.transform.position + (-transform.right) * (avoOffset / 2);
        float maxDist = float.MaxValue;
        int layerMask = 1 << LayerMask.NameToLayer("Enemy") | behaviorAvoidMask;
        for (int i = 0; i < 3; i++)
        {
            if (Physics.Raycast(rayStart, transform.forward, out RaycastHit hit, avoDist, layerMask) && maxDist > hit.distance)
            {
                avoidVec = transform.position + rb.velocity.normalized * avoDist - hit.collider.transform.position;
                avoidVec.Normalize();
                avoidVec *= avoidForce;
            }
            rayStart += transform.right * (avoOffset / 2);
        }
        return avoidVec;
    }

    private Vector3 outSteerDir;

    /// <summary>
    /// Subclasses can override this to feed the tree a step other than the frame delta.
    /// </summary>
    protected virtual float GetTimeStep()
    {
        return Time.deltaTime;
    }

    public void AddAvoidMaskLayer(int layer)
    {
        // Example: layer 9 sets the bit with value 512. Removing it clears only that bit, and the
        // Enemy layer is never stored in this mask.
        behaviorAvoidMask |= 1 << layer;
    }

    public void RemoveAvoidMaskLayer(int layer)
    {
        behaviorAvoidMask &= ~(1 << layer);
    }
    /// <summary>
    /// Uses the same ray layout as CalculateAvoidVec and draws the last steering vector stored by
    /// MoveTowards.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Vector3 rayStart = this.transform.position + (-transform.right) * (avoOffset / 2);
        for (int i = 0; i < 3; i++)
        {
            Gizmos.DrawRay(rayStart, transform.forward * avoDist);
            rayStart += transform.right * (avoOffset / 2);
        }
        Gizmos.DrawRay(this.transform.position, outSteerDir);


    }

}
