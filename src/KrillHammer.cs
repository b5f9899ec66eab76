/*
 * Construct that plays a hammer swing in stages: it rises for raiseTime while turning back, then
 * slams with a fast forward spin and spawns a damage box near the end, then waits recoilTime and
 * destroys itself and its parent. backupTimer from KrillConstruct can end it sooner.
 */
using UnityEngine;


public class KrillHammer : KrillConstruct
{
    public float assembleTime = 2f;
	public float followSpeed = 10f;
	public float attackRange = 0.001f;
	public float recoilTime = 1f;
	private float raiseTime = 0.75f;
	private float slamTime = 0.25f;
	public DamageData damage;
	private bool boxSpawned = false;
	public GameObject landingSpace;
	private int stage = 0;
	private Transform tf;
	private Vector3 targetPos;
	public AudioClip hitClip;

	void Start()
	{
		tf = transform;
		targetPos = Vector3.zero;
		damage.sender = gameObject;
		
		tf.Rotate(0f,90f,0f);
		tf.Rotate(0f,0f,90f);
	}
	void Update()
    {
		backupTimer -= Time.deltaTime;
		if (backupTimer <= 0f)
			Destroy(this.gameObject);

		switch(stage)
		{
			case 0: // assemble
				// Turning at -180 degrees per second over the 0.75s rise gives about -135 degrees.
				raiseTime -= Time.deltaTime;
				if (raiseTime <= 0f)
				{
					landingSpace.SetActive(true);
					stage += 1;
				}
				
				tf.Rotate(0f, 0f, -180f * Time.deltaTime);

				break;
			case 1: // attack
				slamTime -= Time.deltaTime;
				// The damage box spawns once, when 0.1s of slam remains, 3 units above in local
				// space, and lasts 0.5s.
				if (!boxSpawned && slamTime <= 0.1f)
				{
					DamageBox.GenerateDamageBox(damage, new Vector3(0, 3, 0), this.transform, 0.5f, new Vector3(3, 3, 3), LayerMask.NameToLayer("PlayerHit"));
					boxSpawned = true;
				}
				else if (slamTime <= 0f)
				{
					landingSpace.SetActive(false);
					AudioManager.Instance.PlayOneShot(hitClip, 1f);
					stage += 1;
				}

				// At 720 degrees per second over the 0.25s slam, the hammer turns about 180
				// degrees.
				tf.Rotate(0f,0f,720f * Time.deltaTime);

				break;
			case 2: // recoil
				recoilTime -= Time.deltaTime;
				if (recoilTime <= 0f) {
					Destroy(this.gameObject);
					// The parent object is destroyed too, so the hammer has to be spawned under a
					// parent.
					Destroy(transform.parent.gameObject);
				}
					
				break;
			default:
				break;
		}
	}
}
