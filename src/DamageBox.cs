/*
 * A trigger volume that applies its DamageData to any IHittable it touches and can destroy itself
 * after a set lifetime. GenerateDamageBox loads the prefab from Resources, parents it under a
 * transform, and fills in the data, lifetime, layer and a fresh ActionList. Each Update counts the
 * lifetime down and ticks the ActionList. On contact the OnHit callback runs first, then the
 * damage is applied, and a Player sender is told of the hit and records the target. Hits on
 * Enemy-tagged objects then shake the camera by an amount chosen from the parent construct and the
 * overkrill state.
 */
using ActionSystem;
using UnityEngine;

public class DamageBox : MonoBehaviour
{
    private DamageData data;

    public ActionList ActionList { get { return actionList; } }
    protected float maxTimeToLive;
    protected float timeToLive;
    protected ActionList actionList;

    public MakeDamageBox.OnHitFunction OnHit;

    public static DamageBox GenerateDamageBox(DamageData data, Vector3 offset, Transform root, float lifeTime, Vector3 scale, LayerMask layer, bool heavy = false, bool debugMesh = false) 
    {

        DamageBox generatedBox = Instantiate(Resources.Load<DamageBox>("DamageBox"), root, false);
        // Parenting with worldPositionStays false keeps the prefab's local position, so the offset
        // is added relative to root.
        generatedBox.transform.localPosition += offset;

        generatedBox.UpdateDamageData(data);
        generatedBox.maxTimeToLive = lifeTime;
        generatedBox.timeToLive = lifeTime;
        // Set after UpdateDamageData because the struct was copied in, so this overrides whatever
        // heavy value the caller's data had.
        generatedBox.data.heavy = heavy;
        // Divides the wanted world size by lossyScale to cancel the parent chain's scale: under a
        // root scaled 2, a requested 3 becomes local 1.5 and world 3. This is exact only when the
        // prefab's own scale is one.
        generatedBox.transform.localScale = new Vector3(scale.x / generatedBox.transform.lossyScale.x, scale.y / generatedBox.transform.lossyScale.y, scale.z / generatedBox.transform.lossyScale.z);

        // LayerMask converts implicitly to int here, so callers pass a layer index such as
        // NameToLayer returns, not a bit mask.
        generatedBox.gameObject.layer = layer;
        generatedBox.actionList = new ActionList();

        if (debugMesh)
        {
            generatedBox.GetComponent<MeshRenderer>().enabled = true;
        }

        return generatedBox;
    }


    void Start()
    {
        // Covers instances not made through a Generate method, which already assign a list.
        if(actionList == null)
        {
            actionList = new ActionList();
        }
   
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // A maxTimeToLive of zero or less means the box never expires. Otherwise it is destroyed
        // on the first frame after the countdown reaches zero.
        if (maxTimeToLive > 0)
        {
            if (timeToLive > 0)
            {
                timeToLive -= Time.deltaTime;
            }
            else
            {
                Destroy(gameObject);
            }
        }
        // Still runs on the frame Destroy is called, since Unity removes the object only at the
        // end of the frame.
        actionList.Update(Time.deltaTime);
    }

    public void UpdateDamageData(float _damage)
    {
        // Wraps a bare damage value with no knockback direction and knockbackSpeed 1. Every other
        // field keeps its default zero, false or null.
        UpdateDamageData(new DamageData() { damage = _damage, knockbackDirection = Vector3.zero, knockbackSpeed = 1f });
    }

    public void UpdateDamageData(DamageData data)
    {
        this.data = data;
    }

    public void SetActionListTimeScalar(float scalar)
    {
        actionList.TimeScalar = scalar;
    }

    private void OnTriggerEnter(Collider other)
    {
        IHittable hit = other.gameObject.GetComponent<IHittable>();

        if (hit != null)
        {
            // OnHit listeners run before OnTakeDamage, so they see the target before the damage
            // lands.
            OnHit?.Invoke(hit);
            hit.OnTakeDamage(data);




            // Only a sender with a Player component is credited. lastEnemyAttacked is what
            // ConstructSpawner later picks as a new construct's target.
            if (data.sender != null && data.sender.GetComponent<Player>() != null)
            {
                Player p = data.sender.GetComponent<Player>();
                p.OnDealDamage(data);
                p.lastEnemyAttacked = other.gameObject;
            }
            if (other.CompareTag("Enemy"))
            {
                // Overkrill is read from whatever object is named Player, not from the sender.
                GameObject plr = GameObject.Find("Player");
                if (plr != null && plr.GetComponent<Player>().overkrill)
                {

                    // With overkrill, a hammer parent shakes hardest at 0.4, scissors and hookshot
                    // at 0.2, and other hits only while control is Swarm.
                    if (transform.parent != null && transform.parent.gameObject.GetComponent<KrillHammer>() != null)
                    {
                        CameraEffects.Instance.Cinecamerashake(0.4f, 6.5f, 0.2f);


                    }
                    else if (transform.parent != null && transform.parent.gameObject.GetComponent<KrillScissors>() != null)
                    {
                        CameraEffects.Instance.Cinecamerashake(0.2f, 3.5f, 0.2f);

                    }
                    else if (transform.parent != null && transform.parent.gameObject.GetComponent<KrillHookshot>() != null)
                    {
                        CameraEffects.Instance.Cinecamerashake(0.2f, 3.5f, 0.2f);

                    }
                    else if (PlayerController.Instance.GetControlType() == PlayerController.ControlType.Swarm)
                    {
                        CameraEffects.Instance.Cinecamerashake(0.2f, 4.5f, 0.2f);
                    }
                   
                }
                else
                {
                    // Without overkrill the shakes are weaker. Scissors has no case here, so a
                    // scissors hit shakes only through the Swarm check.
                    if (transform.parent != null && transform.parent.gameObject.GetComponent<KrillHammer>() != null)
                    {
                        CameraEffects.Instance.Cinecamerashake(0.1f, 4.5f, 0.2f);

                    }
                    else if (transform.parent != null && transform.parent.gameObject.GetComponent<KrillHookshot>() != null)
                    {
                        CameraEffects.Instance.Cinecamerashake(0.05f, 3.5f, 0.2f);

                    }
                    else if (PlayerController.Instance.GetControlType() == PlayerController.ControlType.Swarm)
                    {
                        CameraEffects.Instance.Cinecamerashake(0.05f, 3.5f, 0.2f);
                    }
                }
            }

        }

    }
}
