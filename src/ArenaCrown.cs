using UnityEngine;

public class ArenaCrown : MonoBehaviour
{
    private enum CrownState
    {
        Waiting,
        Approaching,
        Resting
    }

    private CrownState state;
    private static ArenaCrown topCrown;
    [SerializeField] private float nextCrownOffset;
    private Transform targetPos;
    private float timeElapsed;
    [SerializeField] private Color[] crownColors;
    private float duration = 2f;

    // picks the crown colour matching the current combo score
    private Color GetColor()
    {
        // This is null when no ComboManager is in the scene, which is the main menu case.
        int? scoreIndex = FindObjectOfType<ComboManager>()?.scoreIndex;
        if (scoreIndex.HasValue)
        {
            // The clamp keeps high combo indices on the last colour; the array must not be empty.
            int colorIndex = Mathf.Clamp(scoreIndex.Value, 0, crownColors.Length - 1);
            return crownColors[colorIndex];
        }

        Debug.Log("Combo manager was invalid -- probably on main menu.");
        return crownColors[0];
    }

    private void Start()
    {
        GetComponentInChildren<MeshRenderer>().material.SetColor("_CrownColor", GetColor());
    }

    private void Update()
    {
        if (state == CrownState.Resting)
        {
            return;
        }

        // wait for a player to come close enough to pick the crown up
        if (state == CrownState.Waiting)
        {
            // The bit shift turns the layer index into a mask so only the Player layer is queried
            // within 5 units.
            Collider[] hits = Physics.OverlapSphere(transform.position, 5f, 1 << LayerMask.NameToLayer("Player"));
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].gameObject.GetComponent<Player>() != null)
                {
                    targetPos = hits[i].gameObject.GetComponentInChildren<Crown>().transform;
                    if (topCrown)
                    {
                        // Offsets add up through the previous top crown, so each new crown rests
                        // one step above the last.
                        nextCrownOffset += topCrown.nextCrownOffset;
                    }
                    // The crown becomes the top as it is picked up, so a crown picked up while this
                    // one flies rests one step above it.
                    topCrown = this;
                    state = CrownState.Approaching;
                    AudioManager.Instance.PlaySound("Crown Pick Up 3", 0);
                    return;
                }
            }
            return;
        }

        // fly towards the top of the player's crown stack
        transform.position = Vector3.Lerp(transform.position, targetPos.position + Vector3.up * nextCrownOffset, timeElapsed / duration);
        timeElapsed += Time.deltaTime;
        if (timeElapsed >= duration)
        {
            state = CrownState.Resting;
            transform.parent = targetPos;
            // This snaps to the exact stacked height in the player's local space, after which the
            // crown moves with the player.
            transform.localPosition = Vector3.zero + Vector3.up * nextCrownOffset;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
    }
}
