/*
 * Construct run by a timed stage machine: it assembles for assembleTime, then fires numShots
 * CannonShot instances aimTime apart, then waits recoilTime and destroys itself. backupTimer from
 * KrillConstruct destroys it whatever the stage.
 */
using UnityEngine;


public class KrillCannon : KrillConstruct
{
    public float assembleTime = 2f;
	public float aimTime = 4f;
	public int numShots = 1;
	public float recoilTime = 2f;
	float maxAimTime;
	public float halfwayTime;
	public float rotateSpeed = 1f;
	public DamageData shotDamage;
	public GameObject cannonShot;
	public AudioClip shootClip;
	private int stage = 0;
	private Transform tf;
	private Vector3 targetPos;

    [HideInInspector]public Player pRef;

	void Start()
	{
		tf = transform;
		targetPos = Vector3.zero;
		// maxAimTime keeps the starting delay so aimTime can be reset between shots.
		maxAimTime = aimTime;
		shotDamage.sender = gameObject;
		tf.Rotate(-90f,0f,0f);
	}
	void Update()
    {
		backupTimer -= Time.deltaTime;
		if (backupTimer <= 0f)
			Destroy(this.gameObject);

		switch(stage)
		{
			case 0: // assemble
				assembleTime -= Time.deltaTime;
				if (assembleTime <= 0f)
					stage += 1;
				break;
			case 1: // aim/shoot
				aimTime -= Time.deltaTime;
				if (aimTime <= 0f)
				{
					// Each shot spawns 2 units ahead along forward and is given this cannon's
					// damage and halfwayTime.
					GameObject tShot = Instantiate(cannonShot, transform.position + transform.forward * 2, transform.rotation);
					tShot.GetComponent<CannonShot>().damage = shotDamage;
					tShot.GetComponent<CannonShot>().halfwayTime = halfwayTime;
					AudioManager.Instance.PlayOneShot(shootClip, 1f);

					numShots -= 1;
					// Example: numShots 3 fires three shots, each after a full aimTime, then moves
					// on to recoil.
					if (numShots == 0)
						stage += 1;
					else
						aimTime = maxAimTime;
				}
				break;
			case 2: // recoil
				recoilTime -= Time.deltaTime;
				if (recoilTime <= 0f)
					Destroy(this.gameObject);
				break;
			default:
				break;
		}
	}
}
