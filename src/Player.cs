/*
 * Drives the player character: it holds health, the krill resource, the overkrill meter and the
 * swarm shield, and routes input, damage and movement through them. Start finds scene UI by name,
 * subscribes six input callbacks on PlayerController and builds the ability list whose order the
 * Attack and Dash properties rely on. Each Update turns and moves the body, ticks every ability,
 * runs the overkrill timer or the construct-shield krill drain, recharges the swarm shield,
 * leashes the swarm target, and finally advances the shared actionList. Damage flows OnTakeDamage
 * → absorbing layers → OnHealthChange → OnDeath, while OnDealDamage feeds krill, combo score and
 * the overkrill meter. Awake must run before anything reads TotalKrill, and Start must run before
 * Update because most references are filled there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using UnityEngine.UI;
using AI.Flocking;
using Cinemachine;
using static CameraEffects;

/// <summary>
/// One instance per scene is expected: Awake stores it in the static instance that TotalKrill
/// reads.
/// </summary>
public class Player : MonoBehaviour, IHittable
{
	#region Main Logic Variables
	[Header("Main Logic")]
	[HideInInspector] public bool dead = false;
	/// <summary>
	/// Set and cleared by the press and release of the hold-select input.
	/// </summary>
	[HideInInspector] public bool constructMode = false;
	/// <summary>
	/// While set, HandleMovementChange stores the input context in bufferedDesiredDirection instead
	/// of applying it.
	/// </summary>
	[HideInInspector] public bool returnToSwarm = false;

	/// <summary>
	/// OnHealthChange clamps health to the range 0..healthMax, and reaching 0 triggers OnDeath.
	/// </summary>
	public float health = 10f;
	public float healthMax = 10f;

	/// <summary>
	/// OnKrillChange clamps krill to 0..krillMax; trueKrillMax is only handed to the krill gauge as
	/// its full-scale fill.
	/// </summary>
	public float krill = 80f;
	public float krillMax = 80f;
	public float trueKrillMax = 160f;
	public float krillHealthConversion = 20f;

	/// <summary>
	/// Fraction of healthMax: with 10 max and 0.5, health of 5 or less after a hit adds a hitstop,
	/// plays the low-health pulse and doubles vignette intensity.
	/// </summary>
	public float lowHealthThreshold = 0.5f;

	/// <summary>
	/// While true, incoming damage is blocked and Update refills krill at krillRechargeRate per
	/// second until the timer runs out.
	/// </summary>
	[HideInInspector] public bool overkrill = false;
	[HideInInspector] public bool aiming = false;
	[HideInInspector] public bool aimCharging = false;
	[HideInInspector] public bool constructShielding = false;
	/// <summary>
	/// Damage absorbed while construct shielding accumulates here; crossing 5 and then 10 sets the
	/// two threshold flags once each and brightens the boid emission.
	/// </summary>
	[HideInInspector] public float constructShieldDamage = 0f;
	[HideInInspector] public bool constructShieldFirstThresh = false;
	[HideInInspector] public bool constructShieldSecondThresh = false;
	/// <summary>
	/// Negative so the same OnKrillChange call drains instead of refills: 5 krill per second while
	/// shielding.
	/// </summary>
	public float constructShieldDrainRate = -5f;
	/// <summary>
	/// When set, Update pulls kroidManager.staticTarget back to no more than distBeforeAutoReturn
	/// from the player.
	/// </summary>
	[HideInInspector] public bool autoReturn = false;
	public float distBeforeAutoReturn = 15f;
	/// <summary>
	/// Overkrill-only cycle: shiftIndex steps 0,1,2,3 and wraps, advancing each time shiftTimeLeft
	/// runs past zero, so once per 0.25 s.
	/// </summary>
	private float shiftTimeLeft = 0f;
	private float shiftTimeMax = 0.25f;
	private int shiftIndex = 0;
	private Color shiftStartColor;

	[HideInInspector] public GameObject aimIndicatorRef;
	/// <summary>
	/// Counts down from swarmShieldMax after a swarm-mode hit; the swarm shield is ready to absorb
	/// a hit only when this is 0 or below.
	/// </summary>
	[HideInInspector] public float swarmShieldDelay = 0f;
	public float swarmShieldMax = 5f;
	/// <summary>
	/// Camera-relative movement input, computed in HandleMovementChange.
	/// </summary>
	[HideInInspector] public Vector3 desiredDirection = Vector3.zero;
	private InputAction.CallbackContext bufferedDesiredDirection;
	#endregion

	#region Movement
	[Header("Movement")]
	[SerializeField]
	private float acceleration = 40f;
	[SerializeField]
	private float accelSlowDownMult = 2f;
	[SerializeField]
	private float swarmMoveSpeed = 10f;
	[SerializeField]
	private float soloMoveSpeed = 10f;
	/// <summary>
	/// moveDir is set to desiredDirection times speed on input and zeroed on death.
	/// </summary>
	public Vector3 MoveDir
	{
		get{ return moveDir;}
	}
	/// <summary>
	/// Chooses between the solo and swarm speeds by the current mode.
	/// </summary>
	public float MaxMoveSpeed
	{
		get{
			if(mode==PlayerController.ControlType.Solo)
				return soloMoveSpeed;
			else
				return swarmMoveSpeed;}
	}

	/// <summary>
	/// Used by UpdateVelocity when there is no input, so the body keeps sliding along the last
	/// heading while curSpeed decays.
	/// </summary>
	private Vector3 lastMovementDirection;
	/// <summary>
	/// Zero means no turn target; SmoothTurn only uses the x and z parts.
	/// </summary>
	private Vector3 lookDirection = Vector3.zero;
	private float curSpeed = 0f;
	/// <summary>
	/// Upper bound on rotation speed in degrees; SmoothTurn never overshoots the target.
	/// </summary>
	public float maxTurnPerSecond = 180f;
	private Vector3 moveDir = Vector3.zero;
	/// <summary>
	/// Seconds left during which every velocity write is scaled to 20 percent.
	/// </summary>
	private float attackSlowLeft = 0;
	#endregion

	#region Dash Variables
	[Header("Dash")]
	[SerializeField] private float dashStopWeight;
	[SerializeField] private float dashStopLength;
	#endregion

	#region Combat Variables
	[Header("Combat")]
	[SerializeField] private Vector3 hitboxOffset = Vector3.zero;

	[Header("Audio")]
	[SerializeField] private AudioClip shieldRefill;
	[SerializeField] private AudioClip shieldPop;
	[SerializeField] private AudioClip overkrillOn;

	#region Solo Attack Values
	// Solo Attacks
	// Solo combos are handled in sub-attack child GameObjects on the prefab because they have different hitboxes
	// weak 3, strong 1
	[SerializeField] private List<DamageData> soloDamageData;
	[SerializeField] private List<Vector3> soloHitboxScales;
	[SerializeField] private List<float> soloAttackDurations;
	[SerializeField] private List<float> soloAttackCooldowns;
	#endregion

	#region Swarm Attack Values
	// Swarm Attacks
	// Swarm combos are handaled in one big game object with the appropriate animation clips.
	[SerializeField] private List<DamageData> swarmDamageData;
	[SerializeField] private List<Vector3> swarmHitboxScales;
	[SerializeField] private List<float> swarmAttackDurations;
	[SerializeField] private List<float> swarmAttackCooldowns;

	#endregion
	/// <summary>
	/// Reset to null in Start.
	/// </summary>
	[HideInInspector] public GameObject lastEnemyAttacked = null;
	#endregion

	#region Damage Reception
	[Header("Damage Reception")]
	[SerializeField] private float damageVignettePower = 3.5f;
	[SerializeField] private float damageVignetteIntensity = 1.5f;
	[SerializeField] private float damageVignetteDuration = 0.4f;
	[SerializeField] private float camShakeDuration = 0.2f;
	[SerializeField] private float camShakeIntensity = 2f;
	[SerializeField] private float camShakeFrequency = 1f;
	/// <summary>
	/// While set, OnTakeDamage ignores hits entirely, apart from stunning the sender during a
	/// dash's perfect-dodge window.
	/// </summary>
	[HideInInspector] public bool isInvulnerable = false;
	#endregion

	#region Overkrill Variables
	[Header("Overkrill")]
	[SerializeField] private float overkrillPerHit = 1f;
	[SerializeField] private float overkrillMax = 15f;
	[SerializeField] private float overkrillDuration = 10f;
	[SerializeField] private float krillRechargeRate = 20f;
	/// <summary>
	/// Shared by both phases, so the notification fill divides by overkrillMax while charging and
	/// by overkrillDuration while active.
	/// </summary>
	private float currOverkrill = 0f;
	[SerializeField] private AnimationCurve damageVignetteCurve;
	#endregion

	#region Localized Singleton
	/// <summary>
	/// Assigned in Awake; TotalKrill reads through it.
	/// </summary>
	private static Player instance;
	#endregion

	#region Action List
	/// <summary>
	/// Queue of timed effects (hitstop, knockback, shader eases, delayed calls) advanced once per
	/// Update; hitstop scales its TimeScalar.
	/// </summary>
	[HideInInspector] public ActionSystem.ActionList actionList = new ActionSystem.ActionList();
	/// <summary>
	/// Receives the new time scalar: 1 minus the hitstop weight, or 1 when hitstop ends.
	/// </summary>
	public System.Action<float> OnChangeHitstop;
	#endregion

	#region References
	[Header("References")] [SerializeField] public Transform soloAttackPos;
	[SerializeField] private GameObject krillCannon;
	[SerializeField] private GameObject krillHammer;
	[SerializeField] private GameObject krillHookshot;
	[SerializeField] private GameObject krillShield;
	[SerializeField] private GameObject KrillScissors;
	[SerializeField] private GameObject krillTwister;
	[SerializeField] public GameObject testSphere;
	public Material orange;
	public Material red;
	public Material yellow;
	public Material overkrillMat;

	private Camera cam;
	private Transform tf;
	private Renderer mr;
	private Material m;
	private Rigidbody rb;
	#endregion
	#region Abilities
	/// <summary>
	/// The Attack and Dash properties cast entries fetched by PlayerIndex values, so the order
	/// built in Start has to line up with those indices.
	/// </summary>
	private List<PlayerAbility> playerAbilities = new List<PlayerAbility>();
	#endregion
	#region UI
	private Image overkrillNotif;
	private Image shieldNotif;
	private Image shieldBar;
	private Image shieldBorder1;
	private Image shieldBorder2;
	private Image shieldBorder3;
	private Image yButtonInfo;
	private Image bButtonInfo;
	private Image lbButtonInfo;
	private GameObject iconManager;
	#endregion
	/// <summary>
	/// Returns the dash for the current mode; OnTakeDamage and the movement code read IsDashing
	/// through it.
	/// </summary>
	public Dash Dash
	{
		get
		{
			if(mode == PlayerController.ControlType.Solo)
				return (Dash)playerAbilities[(int)PlayerIndex.SoloDash];
			else
				return (Dash)playerAbilities[(int)PlayerIndex.SwarmDash];
		}
	}
	#region HealthBar/KrillBar/other Visual Indications 
	private PlayerHealthUI healthBar;
	private KrillGauge krillBar;
	private GameObject hitVFX;
	#endregion
	#region Mode
	/// <summary>
	/// Mirrors PlayerController.Instance.ActiveControl; set in Start and after each swap.
	/// </summary>
	private PlayerController.ControlType mode;
	#endregion

	#region Camera Stuff
	#endregion

	#region Audio Stuff
	private PlayerAudio pAudio;
	#endregion

	#region " kroids"
	/// <summary>
	/// Taken from the first child; its staticTarget is the point the autoReturn leash adjusts.
	/// </summary>
	private BoidManager kroidManager;
	#endregion

	#region animator params
	#endregion
	#region Combo Manager
	private ComboManager comboManager;
	private ComboBar comboBar;
	#endregion

	/// <summary>
	/// Collider size captured in Start; solo restores it, swarm widens it 20 times on x and doubles
	/// it on z.
	/// </summary>
	private Vector3 bounds;
	#region Timetrial
	#endregion

	private EndLagManager endLagManager;
	/// <summary>
	/// Returns the attack for the current mode, by the same index rule as Dash.
	/// </summary>
	public Attack Attack
	{
		get
		{
			if (mode == PlayerController.ControlType.Solo)
				return (Attack)playerAbilities[(int)PlayerIndex.Solo];
			else
				return (Attack)playerAbilities[(int)PlayerIndex.Swarm];
		}
	}
	/// <summary>
	/// Reads the static instance, so it needs Awake to have run.
	/// </summary>
	public static float TotalKrill
	{
		get { return instance.krill; }
	}
	#region UI
	public GameObject overkrillText;

	#endregion

	void Awake()
	{
		// Set in Awake rather than Start so other objects can read TotalKrill during their own
		// Start.
		instance = this;
	}

	// Start is called before the first frame update
	void Start()
	{
		MasterAI.MyBlackboard.UpdateValue("PlayerRadius", 0f);
		// Archive our original scale.
		bounds = GetComponent<BoxCollider>().size;

		// Adjust scale for swarm double scale. Note that we can set this how we want, but this was an easy generous number.
		if (PlayerController.Instance.ActiveControl == PlayerController.ControlType.Swarm)
			GetComponent<BoxCollider>().size = new Vector3(bounds.x * 20, bounds.y, bounds.z * 2);

		Camera[] cams = FindObjectsOfType<Camera>();

		// cam stays unset when the scene has no camera; movement input reads its yaw.
		if (cams.Length > 0)
			cam = cams[0];

		tf = transform;
		// Found by scene object name; its material carries the _Overkrill, _IsSwarming and
		// _DamageMultiply values set elsewhere in this class.
		mr = GameObject.Find("krill_krill")?.GetComponent<MeshRenderer>();
		rb = GetComponent<Rigidbody>();
		pAudio = GetComponent<PlayerAudio>();
		kroidManager = transform.GetChild(0)?.gameObject.GetComponent<BoidManager>();
		comboManager = gameObject.GetComponent<ComboManager>();
		hitVFX = transform.Find("HitVFX").gameObject;

		mode = PlayerController.Instance.ActiveControl;

		// Puts every runtime flag into its starting state: alive, not in construct mode, no
		// overkrill, no aim, no shielding.
		dead = false;
		lastEnemyAttacked = null;
		constructMode = false;
		returnToSwarm = false;
		overkrill = false;
		aiming = false;
		aimCharging = false;
		constructShielding = false;
		constructShieldDamage = 0f;
		autoReturn = false;
		shiftTimeLeft = 0f;
		shiftIndex = 0;

		swarmShieldDelay = 0f;

		// Each UI element is looked up by its scene name and may come back null; most later uses
		// check for that first.
		healthBar = GameObject.Find("Health Bar Background")?.GetComponent<PlayerHealthUI>();
		krillBar = GameObject.Find("Krill Gauge Background")?.GetComponent<KrillGauge>();
		overkrillNotif = GameObject.Find("OverkrillNotif")?.GetComponent<Image>();
		shieldNotif = GameObject.Find("ShieldNotif")?.GetComponent<Image>();
		shieldBar = GameObject.Find("NotifFill")?.GetComponent<Image>();
		shieldBorder1 = GameObject.Find("x Shield Fill Imagee")?.GetComponent<Image>();
		shieldBorder3 = GameObject.Find("Player Health Background (1)")?.GetComponent<Image>();
		comboBar = GameObject.Find("ComboRating")?.GetComponent<ComboBar>();
		yButtonInfo = GameObject.Find("Y Button")?.GetComponent<Image>();
		bButtonInfo = GameObject.Find("B Button")?.GetComponent<Image>();
		lbButtonInfo = GameObject.Find("LB Button")?.GetComponent<Image>();
		iconManager = GameObject.Find("Icon Manager");

		// Six callbacks are registered here; OnDestroy removes the same six with identical
		// arguments.
		PlayerController globalMap = PlayerController.Instance;
		globalMap.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.doing, "move", HandleMovementChange);
		globalMap.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "mode_swap", HandleModeSwap);
		globalMap.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "sass", Sass);
		globalMap.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "overkrill", HandleOverkrillActivation);
		globalMap.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.start, "c_holdselect", HandleConstructModeActivate);
		globalMap.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.released, "c_holdselect", HandleConstructModeDeactivate);

		// Two attacks, two dashes, then constructs keyed by action name; "c_shield" has both a
		// spawner and a ShieldRelease, and "c_hookshot" has both an aim ability and a spawner.
		playerAbilities = new List<PlayerAbility>
		{
			new Attack(soloAttackCooldowns, this, PlayerController.ControlType.Solo, PlayerController.ActionType.done, soloAttackPos, hitboxOffset, soloHitboxScales, soloDamageData, soloAttackDurations),
			new Attack(swarmAttackCooldowns, this, PlayerController.ControlType.Swarm, PlayerController.ActionType.done, soloAttackPos, hitboxOffset, swarmHitboxScales, swarmDamageData, swarmAttackDurations),
			new Dash(0.25f, this, PlayerController.ControlType.Solo, 3.05f, 0.225f, 0.2f, dashStopWeight, dashStopLength, Easing.EaseType.SquareRoot),
			new Dash(0.225f, this, PlayerController.ControlType.Swarm, 2.8f, 0.3f, 0.12f, dashStopWeight, dashStopLength, Easing.EaseType.SquareRoot),
			new ConstructSpawner(this, krillCannon, kroidManager, PlayerController.ControlType.Swarm, "c_cannon"),
			new ConstructSpawner(this, krillHammer, kroidManager, PlayerController.ControlType.Swarm, "c_hammer"),
			new ConstructSpawner(this, krillShield, kroidManager, PlayerController.ControlType.Swarm, "c_shield"),
			new ShieldRelease(this, PlayerController.ControlType.Swarm, "c_shield"),
			new ConstructSpawner(this, KrillScissors, kroidManager, PlayerController.ControlType.Solo, "c_scissors"),
			new AimHookshot(this, 0.5f, PlayerController.ControlType.Solo, "c_hookshot"),
			new HookshotSpawner(this, krillHookshot, kroidManager, PlayerController.ControlType.Solo, "c_hookshot"),
			new ConstructSpawner(this, krillTwister, kroidManager, PlayerController.ControlType.Solo, "c_twister"),
		};

		krillBar.UpdateColor();
		UpdateShieldNotif();

		// End lag per construct action name: 0.1 s for the cannon, 0.5 s for every other
		// construct.
		endLagManager = this.GetComponent<EndLagManager>();
		if (endLagManager != null)
		{
			endLagManager.SetConstructEndLagDuration("c_cannon", .1f);
			endLagManager.SetConstructEndLagDuration("c_hammer", .5f);
			endLagManager.SetConstructEndLagDuration("c_shield", .5f);
			endLagManager.SetConstructEndLagDuration("c_scissors", .5f);
			endLagManager.SetConstructEndLagDuration("c_hookshot", .5f);
			endLagManager.SetConstructEndLagDuration("c_twister", .5f);
		}
		else
		{
			Debug.LogError("EndLagManager not found. Make sure it is attached to the same GameObject.");
		}

		// Assign it to constructs at start
		foreach (var ability in playerAbilities)
		{
			if (ability is ConstructSpawner construct)
			{
				construct.SetEndLagManager(endLagManager);
			}
		}
		// The health bar starts from the current values before InitDisplay builds its display.
		if (healthBar)
		{
			healthBar.MaxValue = healthMax;
			healthBar.CurrentValue = health;
			healthBar.InitDisplay();
		}

		if (krillBar)
		{
			krillBar.trueMaxFillAmount = trueKrillMax;
			krillBar.currMaxFillAmount = krillMax;
			krillBar.fillAmount = krill;
			krillBar.InitDisplay();
		}

		if (comboBar && comboManager)
		{
			comboBar.InitDisplay(
				comboManager.scoreThresholds,
				comboManager.scoreLetters,
				comboManager.scoreNames,
				comboManager.scoreColorsSolo,
				comboManager.scoreColorsSwarm,
				comboManager.overkrillDuration
			);
		}

		// TELEMETRY
		TelemetrySystem.instance.CreateDataPointInt("Player Death Count", "", "");
		TelemetrySystem.instance.CreateDataPointTimer("Amount of Time In Swarm Mode", false, "", "");
		TelemetrySystem.instance.CreateDataPointTimer("Amount of Time In Solo Mode", true, "", "");

		// Damage dealt by Enemy
		TelemetrySystem.instance.CreateDataPointFloat("Damage Dealt By Basic Enemy", "Damage Dealt By Enemies", "");
		TelemetrySystem.instance.CreateDataPointFloat("Damage Dealt By Archer Enemy", "Damage Dealt By Enemies", "");
		TelemetrySystem.instance.CreateDataPointFloat("Damage Dealt By Fast Enemy", "Damage Dealt By Enemies", "");
		TelemetrySystem.instance.CreateDataPointFloat("Damage Dealt By Heavy Enemy", "Damage Dealt By Enemies", "");

		// Damage dealt by player
		TelemetrySystem.instance.CreateDataPointFloat("Total Damage Dealt By Player", "Damage By Player", "");
		TelemetrySystem.instance.CreateDataPointFloat("Damage Dealt By Player in Swarm Mode", "Damage By Player", "");
		TelemetrySystem.instance.CreateDataPointFloat("Damage Dealt By Player in Solo Mode", "Damage By Player", "");

		// Deaths by enemy
		TelemetrySystem.instance.CreateDataPointInt("Deaths By Basic Enemy", "Enemy Kills", "");
		TelemetrySystem.instance.CreateDataPointInt("Deaths By Archer Enemy", "Enemy Kills", "");
		TelemetrySystem.instance.CreateDataPointInt("Deaths By Fast Enemy", "Enemy Kills", "");
		TelemetrySystem.instance.CreateDataPointInt("Deaths By Heavy Enemy", "Enemy Kills", "");

		// Construct Data
		TelemetrySystem.instance.CreateDataPointInt("Amount of Time Cannon Construct was use", "Construct Data", "");
		TelemetrySystem.instance.CreateDataPointInt("Amount of Time Twister Construct was use", "Construct Data", "");
		TelemetrySystem.instance.CreateDataPointInt("Amount of Time Scissors Construct was use", "Construct Data", "");
		TelemetrySystem.instance.CreateDataPointInt("Amount of Time Shield Construct was use", "Construct Data", "");
		TelemetrySystem.instance.CreateDataPointInt("Amount of Time Hookshot Construct was use", "Construct Data", "");
		TelemetrySystem.instance.CreateDataPointInt("Amount of Time Hammer Construct was use", "Construct Data", "");

		// Encounter start calls ForceSwarmReturn and encounter end refills health; OnDestroy
		// removes both listeners.
		Encounter.OnAnyEncounterStartEvents?.AddListener(ForceSwarmReturn);
		Encounter.OnAnyEncounterEndEvents?.AddListener(RefillHealth);
	}
	void OnDestroy()
	{
		PlayerController globalMap = PlayerController.Instance;
		globalMap.RemoveCallback(PlayerController.ControlType.Game, PlayerController.ActionType.doing, "move", HandleMovementChange);
		globalMap.RemoveCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "mode_swap", HandleModeSwap);
		globalMap.RemoveCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "sass", Sass);
		globalMap.RemoveCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "overkrill", HandleOverkrillActivation);
		globalMap.RemoveCallback(PlayerController.ControlType.Game, PlayerController.ActionType.start, "c_holdselect", HandleConstructModeActivate);
		globalMap.RemoveCallback(PlayerController.ControlType.Game, PlayerController.ActionType.released, "c_holdselect", HandleConstructModeDeactivate);

		foreach (PlayerAbility pA in playerAbilities)
		{
			// Each ability gets its own teardown when the player is destroyed.
			pA.Destroy();
		}
		Encounter.OnAnyEncounterStartEvents?.RemoveListener(ForceSwarmReturn);
		Encounter.OnAnyEncounterEndEvents?.RemoveListener(RefillHealth);
	}

	void OnApplicationQuit()
	{
		foreach (PlayerAbility pa in playerAbilities)
		{
			// Each ability gets an OnQuit call when the application exits.
			pa.OnQuit();
		}
	}

	/// <summary>
	/// Order per frame: turn and velocity, abilities, overkrill or shield drain, swarm shield
	/// recharge, leash, fall check, then the actionList.
	/// </summary>
	void Update()
	{
		var hasKnockback = actionList.ContainsType(typeof(ActionSystem.Knockback));
		SmoothTurn();
		UpdateVelocity();

		if (attackSlowLeft > 0)
			attackSlowLeft -= Time.deltaTime;

		foreach (PlayerAbility pA in playerAbilities)
		{
			pA.Update();
		}

		// Update overkrill timer.
		if (overkrill)
		{
			// At the default 20 per second, krill climbs from 0 to an 80 maximum in 4 s of
			// overkrill.
			OnKrillChange(krillRechargeRate * Time.deltaTime);

			shiftTimeLeft -= Time.deltaTime;

			if (shiftTimeLeft <= 0)
			{
				shiftIndex = (shiftIndex + 1) % 4;
				shiftTimeLeft = shiftTimeMax;
			}

			currOverkrill -= Time.deltaTime;
			// Countdown fill: with 10 s duration and 4 s left the bar reads 0.4.
			overkrillNotif.fillAmount = currOverkrill / overkrillDuration;
			// On expiry the timer is pinned to 0, the notification color is reset and
			// ToggleOverkrill turns the effect off.
			if (currOverkrill <= 0)
			{
				currOverkrill = 0f;
				overkrillNotif.color = new Color32(254, 255, 185, 255);
				ToggleOverkrill();
			}
		}
		else if (constructShielding)
		{
			// Drains 5 krill per second; OnKrillChange clamps at 0, so the exact equality test
			// below is reached.
			OnKrillChange(constructShieldDrainRate * Time.deltaTime);
			if (krill == 0)
			{
				constructShielding = false;
				// When krill runs out, the first KrillShield found in the scene is destroyed and
				// shielding ends.
				Destroy(FindAnyObjectByType<KrillShield>().gameObject);
			}
		}
		// Timer for Swarm Shield
		if (swarmShieldDelay > 0)
		{

			// True only on the frame the delay crosses from positive to zero or below, and only in
			// swarm mode, so the border colors and refill sound happen once.
			if (swarmShieldDelay - Time.deltaTime <= 0 && mode == PlayerController.ControlType.Swarm)
			{
				Color shieldColor = new Color32(248, 89, 0, 255);
				shieldBorder1.color = new Color32(255, 255, 255, 255);
				shieldBorder3.color = new Color32(255, 255, 255, 255);
				AudioManager.Instance.PlayOneShot(shieldRefill, 0.75f);
			}
			swarmShieldDelay -= Time.deltaTime;
			// With max 5 and 2 s left, the bar fills (5 - 2) / 5 = 0.6; the clamp keeps it at 1
			// once the delay goes negative.
			shieldBar.fillAmount = Mathf.Clamp((swarmShieldMax - swarmShieldDelay) / swarmShieldMax, 0f, 1f);
		}

		// Check if we have too big of a gap from our allies.
		if (autoReturn && Vector3.Distance(kroidManager.staticTarget, tf.position) > distBeforeAutoReturn)
		{
			Vector3 dir = (kroidManager.staticTarget - tf.position);
			dir.Normalize();
			kroidManager.staticTarget = tf.position + (dir * distBeforeAutoReturn);
		}

		// Falling below y = -20 deals 1000 damage through the normal OnTakeDamage path, so
		// invulnerability, shields and overkrill still apply.
		if (transform.position.y <= -20)
		{
			OnTakeDamage(new DamageData(1000));
		}

		// Runs last, after this frame's hits and movement have queued their actions.
		actionList.Update(Time.deltaTime);
	}
	public void LookAt(GameObject obj)
	{
		// Both positions are rounded to whole units before subtracting, so a target in the same
		// rounded cell gives a zero vector, which the other overload ignores.
		Vector3Int destPos = Vector3Int.RoundToInt(obj.transform.position);
		Vector3Int curPos = Vector3Int.RoundToInt(tf.position);
		LookAt(destPos - curPos);
	}
	public void LookAt(Vector3 pos)
	{
		// A zero vector keeps the previous look direction.
		if (pos.sqrMagnitude == 0f) // don't set look direction if desired pos is 0
			return;
		lookDirection = pos;
	}
	private void SmoothTurn()
	{
		if (lookDirection.magnitude == 0)
			return;

		Vector3 destForward = new Vector3(lookDirection.x, 0f, lookDirection.z);

		// At 180 degrees per second and 60 frames per second this allows 3 degrees per frame; when
		// only 2 degrees remain, the clamp turns exactly 2.
		float degreeToTurn = maxTurnPerSecond * Time.deltaTime;
		// Signed about world up: a negative value turns one way and a positive value the other.
		float signedDegreesOffset = Vector3.SignedAngle(tf.forward, destForward, Vector3.up);
		degreeToTurn = Mathf.Clamp(degreeToTurn, 0f, Mathf.Abs(signedDegreesOffset));
		if (signedDegreesOffset < 0f)
		{
			tf.Rotate(Vector3.up, -degreeToTurn);
		}
		else
		{
			tf.Rotate(Vector3.up, degreeToTurn);
		}
	}
	private void UpdateVelocity()
	{
		// Same choice as MaxMoveSpeed.
		float maxSpeed = mode == PlayerController.ControlType.Solo ? soloMoveSpeed : swarmMoveSpeed;

		float sqrMoveMag = moveDir.sqrMagnitude;

		// Speed ramps up while input is held and down otherwise; the clamp below keeps it between
		// 0 and the mode's maximum.
		if (sqrMoveMag > 0f)
		{
			curSpeed += acceleration * Time.deltaTime;
		}
		else if (sqrMoveMag <= 0)
		{
			curSpeed -= accelSlowDownMult * acceleration * Time.deltaTime;
		}

		// With no input the last heading is kept, so the player glides to a stop along it instead
		// of halting at once.
		Vector3 useMoveDir = sqrMoveMag != 0 ? moveDir : lastMovementDirection;

		curSpeed = Mathf.Clamp(curSpeed, 0, maxSpeed);
		// During the attack slow only 20 percent of the speed is applied: 10 becomes 2.
		if (attackSlowLeft > 0)
			rb.velocity = useMoveDir.normalized * curSpeed * 0.2f;
		else
			rb.velocity = useMoveDir.normalized * curSpeed;
	}

	/// <summary>
	/// Runs while the move input is active; it updates the direction and also writes velocity at
	/// once, which UpdateVelocity rewrites each frame from curSpeed.
	/// </summary>
	void HandleMovementChange(InputAction.CallbackContext c)
	{
		if (dead)
			return;
		if (returnToSwarm)
		{
			bufferedDesiredDirection = c;
			return;
		}

		if (actionList.ContainsType(typeof(ActionSystem.Knockback)))
		{
			// During knockback only the direction is recorded; velocity is left to the knockback
			// action.
			desiredDirection = Quaternion.AngleAxis(cam.transform.rotation.eulerAngles.y, transform.up) * c.ReadValue<Vector3>();
			lastMovementDirection = desiredDirection;
			return;
		}

		// Rotating the raw input by the camera's yaw makes "up" on the stick move away from the
		// camera.
		desiredDirection = Quaternion.AngleAxis(cam.transform.rotation.eulerAngles.y, transform.up) * c.ReadValue<Vector3>();

		// A dash keeps its facing; the look target changes only when the direction changes and no
		// dash is running.
		if (desiredDirection != lastMovementDirection && !Dash.IsDashing)
		{
			LookAt(desiredDirection);
		}
		lastMovementDirection = desiredDirection;



		// The dash owns velocity while active, so nothing below runs.
		if (Dash.IsDashing)
			return;

		float speed = mode == PlayerController.ControlType.Solo ? soloMoveSpeed : swarmMoveSpeed;

		moveDir = desiredDirection * speed;
		if (attackSlowLeft > 0)
			rb.velocity = moveDir.normalized * speed * 0.2f;
		else
			rb.velocity = moveDir.normalized * speed;
	}

	/// <summary>
	/// Reapplies the last input direction at full mode speed; passing true also skips the knockback
	/// check and the attack slow.
	/// </summary>
	public void LastMovementChange(bool ignoreKnockback = false)
	{
		if (!ignoreKnockback && actionList.ContainsType(typeof(ActionSystem.Knockback)))
			return;
		float speed = mode == PlayerController.ControlType.Solo ? soloMoveSpeed : swarmMoveSpeed;

		moveDir = lastMovementDirection * speed;
		LookAt(moveDir);
		if (!ignoreKnockback && attackSlowLeft > 0)
			rb.velocity = moveDir.normalized * speed * 0.2f;
		else
			rb.velocity = moveDir.normalized * speed;
	}

	void HandleModeSwap(InputAction.CallbackContext c)
	{
		if (dead)
			return;
		// Feature onto the latter.
		mode = PlayerController.Instance.SwapGameControlMode();

		if (krillBar)
		{
			krillBar.UpdateColor();
		}

		if (mode == PlayerController.ControlType.Solo)
		{
			pAudio.PlaySoloVoice();
			if (!overkrill)
			{
				// The overkrill tint is cleared only when overkrill is off, so an active overkrill
				// keeps its look across swaps.
				mr.material.SetInt("_Overkrill", 0);
			}
			mr.material.SetInt("_IsSwarming", 0);
			UpdateShieldNotif();

			// Back to single scale.
			GetComponent<BoxCollider>().size = bounds;
		}
		else
		{
			pAudio.PlaySwarmVoice();

			// Go with tint.
			if (!overkrill)
			{
				mr.material.SetInt("_Overkrill", 0);
			}


			// Update material for reseting the range.
			mr.material.SetInt("_IsSwarming", 1);

			if (shieldNotif)
			{
				UpdateShieldNotif();
			}

			// Same widened swarm collider as in Start.
			GetComponent<BoxCollider>().size = new Vector3(bounds.x * 20, bounds.y, bounds.z * 2);
		}

		// Make combo levels change correctly during mode swap
		if (comboBar)
			comboBar.SetTextValue();
	}

	void Sass(InputAction.CallbackContext c)
	{
		if (dead)
			return;

		// Spawns the "Taunt Canvas" prefab from Resources and points it at the player.
		SassBubble sassInstance = Instantiate(Resources.Load<SassBubble>("Taunt Canvas"));
		sassInstance.target = gameObject;
	}

	void HandleOverkrillActivation(InputAction.CallbackContext c)
	{
		if (health <= 0)
			return;

		// Only a meter that is exactly full activates; ToggleOverkrill turns it on and
		// currOverkrill is then reused as the remaining time.
		if (currOverkrill == overkrillMax)
		{
			ToggleOverkrill();
			pAudio.PlayOverkrillVoice();
			currOverkrill = overkrillDuration;
			actionList.Add(new ActionSystem.ScreenWave(transform.position, 0.1f, 1f, 1f, 0f));
			AudioManager.Instance.PlayOneShot(overkrillOn, 1f);
			// The music runs half a second past the overkrill duration.
			AudioManager.Instance.PlayOverkrillMusic(overkrillDuration + 0.5f);
		}

	}

	/// <summary>
	/// Overwrites, not adds: the latest attack sets the slow time.
	/// </summary>
	public void ApplyAttackSlow(float attackDuration)
	{
		attackSlowLeft = attackDuration;
	}

	void HandleConstructModeActivate(InputAction.CallbackContext c)
	{
		constructMode = true;
	}

	void HandleConstructModeDeactivate(InputAction.CallbackContext c)
	{
		constructMode = false;
	}

	/// <summary>
	/// The bar receives the change actually applied after the clamp: at 9 of 10, +1000 reports +1.
	/// </summary>
	public void OnHealthChange(float healthDelta)
	{
		if (dead)
			return;
		float prevHealth = health;
		health = Mathf.Clamp(
			health + healthDelta,
			0,
			healthMax
		);

		if (healthBar)
		{
			healthBar.OnHealthChange(health - prevHealth);
		}
		// Death takes priority; damage sounds play only on non-lethal losses.
		if (health <= 0)
			OnDeath();
		else if (healthDelta < 0f)
		{
			if (mode == PlayerController.ControlType.Swarm)
				pAudio.PlaySwarmDamage();
			else
				pAudio.PlayPlayerDamage();
		}

		// Every damaging change at or below the threshold adds a hitstop, the lethal hit included.
		if (healthDelta < 0f && health / healthMax <= lowHealthThreshold)
		{
			actionList.Add(new ActionSystem.HitStop(gameObject, 0.9f, 0.5f, 0.05f));
		}
	}
	/// <summary>
	/// Clamps to krillMax, not trueKrillMax, and passes the applied change to the gauge.
	/// </summary>
	public void OnKrillChange(float krillDelta)
	{
		if (dead)
			return;
		float prevKrill = krill;
		krill = Mathf.Clamp(
			krill + krillDelta,
			0,
			krillMax
		);
		if (krillBar)
		{
			krillBar.OnKrillChange(krill - prevKrill);
		}
	}

	public void OnDeath()
	{
		// dead is set first so later health, krill and damage calls during death are ignored.
		dead = true;
		GetComponent<CheckpointManager>().OnPlayerDeath();
		moveDir = Vector3.zero;
		AudioManager.Instance.PlaySound("Player Death Audio", 0.0f);
		actionList.Add(new ActionSystem.HitStop(gameObject, 0.9f, 2, 0));
		// Get rid of UI stuff
		if (healthBar)
		{
			healthBar.gameObject.SetActive(false);
			healthBar.delayedFill.gameObject.SetActive(false);
		}
		if (krillBar)
		{
			krillBar.gameObject.SetActive(false);
		}
		if (overkrillNotif)
		{
			overkrillNotif.gameObject.SetActive(false);
			overkrillNotif.fillAmount = 0;
			overkrillNotif.color = new Color32(254, 255, 185, 255);
			overkrillText.SetActive(false);
		}
		if (shieldNotif)
		{
			shieldNotif.gameObject.SetActive(false);
			shieldBar.gameObject.SetActive(false);
			shieldBorder1.gameObject.SetActive(false);
			shieldBorder3.gameObject.SetActive(false);
		}
		if (yButtonInfo)
		{
			yButtonInfo.gameObject.SetActive(false);
			bButtonInfo.gameObject.SetActive(false);
			lbButtonInfo.gameObject.SetActive(false);
		}
		if (iconManager)
		{
			iconManager.SetActive(false);
		}
		pAudio.PlayPlayerDeath();

		// The combo score resets on death.
		comboManager.ResetScore();

		if (TelemetrySystem.instance != null)
		{
			TelemetrySystem.instance.IncrementDataPointInt("Player Death Count", 1);
		}
	}

	public void OnRespawn()
	{
		// dead is cleared before the refills below, because OnHealthChange and OnKrillChange
		// ignore calls while dead.
		dead = false;
		BossHealthHUD.HideFadeIn();
		rb.velocity = Vector3.zero;
		if (healthBar)
		{
			healthBar.gameObject.SetActive(true);
			healthBar.delayedFill.gameObject.SetActive(true);
		}
		if (krillBar)
		{
			krillBar.gameObject.SetActive(true);
		}
		if (overkrillNotif)
		{
			overkrillNotif.gameObject.SetActive(true);
		}
		if (shieldNotif)
		{
			shieldNotif.gameObject.SetActive(true);
			shieldBar.gameObject.SetActive(true);
			shieldBorder1.gameObject.SetActive(true);
			shieldBorder3.gameObject.SetActive(true);
		}
		if (yButtonInfo)
		{
			yButtonInfo.gameObject.SetActive(true);
			bButtonInfo.gameObject.SetActive(true);
			lbButtonInfo.gameObject.SetActive(true);
		}
		if (iconManager)
		{
			iconManager.SetActive(true);
		}
		if (overkrill)
		{
			// Any active overkrill ends on respawn and the meter restarts empty.
			ToggleOverkrill();
		}
		currOverkrill = 0f;
		overkrillNotif.fillAmount = currOverkrill / overkrillDuration;

		// 1000 exceeds both maximums, so each clamps to full.
		OnHealthChange(1000);
		OnKrillChange(1000);
		var img = GetComponent<CheckpointManager>().blackout;
		if (img)
			actionList.Add(new ActionSystem.ShiftImage(Color.black, Color.clear, img, 1.0f, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Cubic));
	}

	/// <summary>
	/// Flips overkrill and sets the _Overkrill shader flag on the player and on every Boid's first
	/// child renderer to match.
	/// </summary>
	public void ToggleOverkrill()
	{
		overkrill = !overkrill;
		if (overkrill)
		{
			// Boy howdy.
			mr.material.SetInt("_Overkrill", 1);

			foreach (Boid boi in FindObjectsOfType<Boid>())
				boi.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.SetInt("_Overkrill", 1);

			// Turning on adds a hitstop, a camera shake and the "OVERKRILL" text slam when a
			// TextSlamManager exists.
			actionList.Add(new ActionSystem.HitStop(gameObject, 0.4f, 1f, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.SquareRoot));
			CameraEffects.Instance.Cinecamerashake(0.5f, 5.5f, 0.2f);

			TextSlamManager slam = FindObjectOfType<TextSlamManager>();
			if (slam != null)
			{
				slam.TextSlam("OVERKRILL");
			}
		}
		else
		{
			mr.material.SetInt("_Overkrill", 0);

			foreach (Boid boi in FindObjectsOfType<Boid>())
				boi.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.SetInt("_Overkrill", 0);
		}
		// The "ready" text is hidden in both directions; OnDealDamage shows it again once the
		// meter refills.
		overkrillText.SetActive(false);
		if (krillBar)
		{
			krillBar.ToggleOverkrill(overkrill);
		}
	}

	/// <summary>
	/// Checks in order: dead, invulnerable, construct shield, overkrill, then the swarm shield, and
	/// only after that health; each absorbing layer returns early.
	/// </summary>
	public void OnTakeDamage(DamageData data)
	{
		if (dead)
			return;
		if (isInvulnerable)
		{
			// A hit during the perfect-dodge window of a dash stuns the attacker instead of
			// hurting the player.
			if (Dash.IsDashing && Dash.IsInPerfectDodgeWindow)
				Dash.StunEnemy(data);

			return;
		}

		if (constructShielding)
		{
			CameraEffects.Instance.Cinecamerashake(0.05f, 3.5f, 0.2f);
			hitVFX.GetComponent<VFXCaller>().Play();

			// Absorbed damage still counts toward the shield's thresholds.
			constructShieldDamage += data.damage;
			// Make the emission stronger based on head tail counts.
			if (!constructShieldFirstThresh && constructShieldDamage >= 5)
			{
				constructShieldFirstThresh = true;
				Boid[] boidarr = FindObjectsOfType<Boid>();
				Color c = new Color(191.0f / 255.0f, 0, 0, 1);
				c *= Mathf.Pow(2, -3);
				foreach (Boid boi in boidarr)
					boi.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.SetColor("_Emission", c);
			}
			else if (!constructShieldSecondThresh && constructShieldDamage >= 10)
			{
				constructShieldSecondThresh = true;
				Boid[] boidarr = FindObjectsOfType<Boid>();
				Color c = new Color(191.0f / 255.0f, 0, 0, 1);
				c *= Mathf.Pow(2, 10);
				foreach (Boid boi in boidarr)
					boi.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.SetColor("_Emission", c);
			}
			AudioManager.Instance.PlaySound("KrieldBlock", 0f);
			return;
		}

		if (overkrill)
		{
			AudioManager.Instance.PlaySound("KrieldBlock", 0f);
			return;
		}

		// Any hit that gets past overkrill empties the shield bar and hides its borders, in either
		// mode.
		shieldBar.fillAmount = 0f;
		Color32 shieldColor = new Color32(248, 89, 0, 0);
		shieldBorder1.color = shieldColor;
		shieldBorder3.color = shieldColor;


		// A ready swarm shield absorbs the whole hit and starts the recharge; a hit while
		// recharging restarts the full delay and still deals damage.
		if (mode == PlayerController.ControlType.Swarm)
		{
			if (swarmShieldDelay <= 0)
			{
				swarmShieldDelay = swarmShieldMax;
				AudioManager.Instance.PlayOneShot(shieldPop, 1f);
				return;
			}
			else
				swarmShieldDelay = swarmShieldMax;
		}

		OnHealthChange(-data.damage);
		if (health / healthMax <= lowHealthThreshold)
		{
			AudioManager.Instance.PlaySound("Low Health Pulse", 0.0f);
		}
		// The vignette check runs on health after the hit, so the hit that drops health to the
		// threshold already gets double intensity.
		actionList.Add(new ActionSystem.DamageVignette(damageVignettePower, damageVignetteIntensity * (health / healthMax <= lowHealthThreshold ? 2 : 1), damageVignetteDuration, damageVignetteCurve, 0f, ActionSystem.ActionGroup.NoGroup, false));
		actionList.Add(new ActionSystem.CameraShake(camShakeIntensity, camShakeFrequency, camShakeDuration, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Linear));
		FindObjectOfType<PlayerIconHandler>()?.ShakeIcons();
		// Three staggered eases of _DamageMultiply on the player material flash the damage.
		actionList.Add(new ActionSystem.ShaderEase(1f, 15f, "_DamageMultiply", mr.material, 0.1f, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.EaseInAndOut));
		actionList.Add(new ActionSystem.ShaderEase(1f, 10f, "_DamageMultiply", mr.material, 0.1f, 0.1f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.EaseInAndOut));
		actionList.Add(new ActionSystem.ShaderEase(1f, 10f, "_DamageMultiply", mr.material, 0.1f, 0.2f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.EaseInAndOut));

		// A queued Call clears invulnerability after 0.3, unless a dash is still running when it
		// fires.
		isInvulnerable = true;
		actionList.Add(new ActionSystem.Call(() => { if (!Dash.IsDashing) isInvulnerable = false; }, 0.3f));

		// Handle knockback backwards of direction. We don't want dash logic to affect pushback so store the best direction here.
		if (data.sender != null)
		{

			// Knockback pushes directly away from the sender on the horizontal plane; hits with no
			// sender get no knockback and no telemetry.
			var dir = data.sender.transform.position - transform.position;
			dir.y = 0;
			actionList.Add(new ActionSystem.Knockback(gameObject, data.knockbackSpeed, 0f, -dir.normalized, 0.2f));
			if (TelemetrySystem.instance != null)
				DamageTelemetry(data);
		}

		// Penalize player for get hit, taking away score based on weight of the attack they took
		comboManager.DecreaseScore(data.comboScoreValue);
	}

	/// <summary>
	/// Credits the damage to the first matching enemy type, counting projectiles as archer damage;
	/// a death is recorded when health is already 0, since OnHealthChange ran first.
	/// </summary>
	private void DamageTelemetry(DamageData source)
	{
		if (source.sender.GetComponent<BasicEnemy>() != null)
		{
			TelemetrySystem.instance.IncrementDataPointFloat("Damage Dealt By Basic Enemy", source.damage);
			if (health <= 0)
				TelemetrySystem.instance.IncrementDataPointInt("Deaths By Basic Enemy", 1);
		}
		else if (source.sender.GetComponent<ArcherEnemy>() != null || source.sender.GetComponent<Projectile>() != null)
		{
			TelemetrySystem.instance.IncrementDataPointFloat("Damage Dealt By Archer Enemy", source.damage);
			if (health <= 0)
				TelemetrySystem.instance.IncrementDataPointInt("Deaths By Archer Enemy", 1);
		}
		else if (source.sender.GetComponent<FastEnemy>() != null)
		{
			TelemetrySystem.instance.IncrementDataPointFloat("Damage Dealt By Fast Enemy", source.damage);
			if (health <= 0)
				TelemetrySystem.instance.IncrementDataPointInt("Deaths By Fast Enemy", 1);
		}
		else if (source.sender.GetComponent<HeavyEnemy>() != null)
		{
			TelemetrySystem.instance.IncrementDataPointFloat("Damage Dealt By Heavy Enemy", source.damage);
			if (health <= 0)
				TelemetrySystem.instance.IncrementDataPointInt("Deaths By Heavy Enemy", 1);
		}

	}

	public void OnDealDamage(DamageData data)
	{
		// Each dealt hit gives 5 krill in solo and 3 in swarm.
		if (mode == PlayerController.ControlType.Solo)
			OnKrillChange(5);
		else
			OnKrillChange(3);

		if (comboManager)
		{
			comboManager.IncreaseScore(data.comboScoreValue);
		}


		if (!overkrill)
		{
			// The full-meter sound plays only on the hit that fills it: 14 + 1 reaches 15 from 14
			// and plays, while 15 + 1 clamps to 15 from 15 and stays silent.
			if (Mathf.Clamp(currOverkrill + overkrillPerHit, 0, overkrillMax) == overkrillMax && currOverkrill != overkrillMax)
			{
				pAudio.PlayOverkrillFull();
			}
			currOverkrill = Mathf.Clamp(currOverkrill + overkrillPerHit, 0, overkrillMax);
			overkrillNotif.fillAmount = currOverkrill / overkrillMax;
			if (currOverkrill == overkrillMax)
			{
				overkrillNotif.color = new Color32(250, 255, 0, 255);
				overkrillText.SetActive(true);

			}
		}

		// Each dealt hit adds a hitstop with the attack's own weight and length.
		actionList.Add(new ActionSystem.HitStop(gameObject, data.hitstopWeight, data.hitstopLength, 0));
		if (TelemetrySystem.instance != null)
			TelemetrySystem.instance.IncrementDataPointFloat("Total Damage Dealt By Player", data.damage);
		if (mode == PlayerController.ControlType.Swarm)
		{
			if (TelemetrySystem.instance != null)
				TelemetrySystem.instance.IncrementDataPointFloat("Damage Dealt By Player in Swarm Mode", data.damage);
		}
		else if (mode == PlayerController.ControlType.Solo)
		{
			if (TelemetrySystem.instance != null)
				TelemetrySystem.instance.IncrementDataPointFloat("Damage Dealt By Player in Solo Mode", data.damage);
		}
	}

	public void ApplyHitstop(float hitstopWeight)
	{
		// Weight is the fraction of time removed: 0.9 slows the actionList to 0.1 speed.
		actionList.TimeScalar = 1f - hitstopWeight;
		OnChangeHitstop?.Invoke(1f - hitstopWeight);
	}
	public void EndHitstop()
	{
		actionList.TimeScalar = 1f;
		OnChangeHitstop?.Invoke(1f);
	}
	/// <summary>
	/// Picks the living enemy with the smallest angle from facing, where each new pick must also
	/// lie within 10 times the last picked distance (1000 at the start).
	/// </summary>
	public Enemy FindDefaultTarget()
	{
		Enemy[] enemies = FindObjectsOfType<Enemy>();
		Enemy nearestEnemy = null;
		float bestAngle = 360;
		float bestDistance = 100;

		// NOTE: This isn't accurate to the new default detection in the mode system.

		// loop through enemies, add the index of the valid enemies that meet criteria
		foreach (Enemy enemy in enemies)
		{
			if (enemy.IsDead)
				continue;
			// The tutorial enemy is skipped when farther than 30 units.
			if (enemy.gameObject.name == "Tutorial Fish(Clone)" && Vector3.Distance(transform.position, enemy.transform.position) > 30)
				continue;
			float angle = Vector3.Angle(transform.forward, enemy.transform.position - transform.position);
			float distance = (enemy.transform.position - transform.position).magnitude;
			// Trace: A at 30 degrees and 5 units is taken; B at 20 degrees and 40 units still
			// qualifies (40 ≤ 50) and replaces it; C at 10 degrees and 600 units fails (600 >
			// 400).
			if (angle <= bestAngle && distance <= bestDistance * 10)
			{
				nearestEnemy = enemy;
				bestAngle = angle;
				bestDistance = distance;
			}
		}
		return nearestEnemy;
	}

	public void ForceSwarmReturn(List<Enemy> enemies)
	{
	}

	// Return a converted vector using radial angles (why didn't unity have their own solution here?????)
	Vector3 AngleToVector(float angle)
	{
		// Yaw-rotates world forward by the angle in degrees, giving a horizontal vector of length
		// 10.
		return Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * 10.0f;
	}

	void OnDrawGizmos()
	{
		// Set up the raycast tracer and cast offsets
		// Uses unit angle, assumes raycast does not cast beyond 360 degrees.
		int numraycasts = 12;
		// Twelve rays at 30-degree steps cover a full circle in world space, not relative to the
		// player's facing.
		float startangle = 0; // Offset angle from the player's forward vector, add 360 degs to reset raycast.
		float castoffset = 360.0f / numraycasts; // 360 assumes a full circle, in radians this would be PI * 2 rad.

		float rcvectorLength = 10f;

		for (int i = 0; i < numraycasts; i++)
		{
			Vector3 vect = AngleToVector(startangle);

			// Normalizing drops the 10 from AngleToVector, so the ray length comes only from
			// rcvectorLength.
			vect.Normalize();
			Gizmos.DrawRay(transform.position, vect * rcvectorLength);
			startangle += castoffset;
		}
	}

	public void RefillHealth()
	{
		// 1000 clamps to full health; nothing happens while dead.
		OnHealthChange(1000);
	}

	public void UpdateShieldNotif()
	{
		// Solo hides the shield UI by zeroing alpha; swarm shows it and whitens the borders only
		// when the shield is ready.
		if (mode == PlayerController.ControlType.Solo)
		{
			if (shieldNotif)
			{
				shieldNotif.color = new Color32(255, 255, 255, 0);
				Color32 shieldColor = new Color32(248, 89, 0, 0);
				shieldBar.color = shieldColor;
				shieldBorder1.color = shieldColor;
				shieldBorder3.color = shieldColor;
			}
		}
		else
		{
			shieldNotif.color = new Color32(255, 255, 255, 255);
			shieldBar.color = new Color32(254, 183, 142, 255);
			if (swarmShieldDelay <= 0)
			{
				Color32 shieldColor = new Color32(248, 89, 0, 255);
				shieldBorder1.color = new Color32(255, 255, 255, 255);
				shieldBorder3.color = new Color32(255, 255, 255, 255);
			}
		}
	}
}
