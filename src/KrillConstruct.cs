/*
 * Fields shared by spawned krill constructs: target, fallback lifetime seconds, krill cost.
 */
using UnityEngine;

public class KrillConstruct : MonoBehaviour
{
    public GameObject target;
    public float backupTimer = 15;
    public float krillCost = 40f;
}
