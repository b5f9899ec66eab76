/*
 * Player ability that, when its action is released, spends the player's krill to spawn a hookshot
 * construct aimed at an enemy and tied back to the player. The constructor sets spawnFunc only if
 * the prefab has a KrillHookshot; otherwise DoAction just cancels aiming. HandleConstructSpawn
 * checks the cost, picks the target and instantiates, and SpawnHookshot then wires the pull target
 * and plays the matching audio.
 */
using AI.Flocking;
using System;
using Unity.VisualScripting;
using UnityEngine;
using KrillInput = UnityEngine.InputSystem.InputAction.CallbackContext;

public class HookshotSpawner:PlayerAbility
{
    private GameObject construct;
    private ConstructQueue cq;
    private BoidManager km;
    private Action spawnFunc;

    /// <summary>
    /// Passing ActionType.released makes the ability fire when the input is let go.
    /// </summary>
    public HookshotSpawner(Player pRef, GameObject _construct, BoidManager _km, PlayerController.ControlType c, string action) : base(0, pRef, c, PlayerController.ActionType.released, action)
    {
        construct = _construct;
        cq = UnityEngine.Object.FindAnyObjectByType<ConstructQueue>();
        km = _km;
		if(_construct.GetComponent<KrillHookshot>() != null)
			spawnFunc = SpawnHookshot;
		else
			Debug.LogError("HookshotSpawner constructor was not passed a valid construct!");
    }

	public override void DoAction(KrillInput c)
	{
        pRef.aiming = false; // Stops Jump attack coming out
		pRef.aimCharging = false;
		UnityEngine.Object.Destroy(pRef.aimIndicatorRef);
		// The ConstructQueue is looked up again in case none existed when the ability was built.
		if (cq == null)
			cq = UnityEngine.Object.FindAnyObjectByType<ConstructQueue>();

		spawnFunc?.Invoke();
	}

	private GameObject HandleConstructSpawn(GameObject prefab, float krillCost)
	{
        // No krill? No cannon fr
        if (pRef.krill < krillCost || pRef.dead)
			return null;

		// Control for "c_hookshot" is locked for 0.4s even if no target is found below.
		PlayerController.Instance.DisableControl(PlayerController.ControlType.Solo, "c_hookshot", 0.4f);

        GameObject target;
        // The last enemy attacked is preferred unless it is dead; otherwise the player's default
        // target is used.
        if (pRef.lastEnemyAttacked == null || pRef.lastEnemyAttacked.GetComponent<Enemy>().IsDead)
            target = null;
        else
            target = pRef.lastEnemyAttacked;

        if (target == null)
        {
			Enemy t = pRef.FindDefaultTarget();
			if (t)
				target = t.gameObject;
			else
				target = null;
        }

        // No enemies, no suicide pods fr
        if (target != null)
		{
			GameObject spawnedConstruct = UnityEngine.Object.Instantiate(prefab, pRef.transform.position, pRef.transform.rotation);
			// Krill is deducted only once a construct is actually spawned.
			pRef.OnKrillChange(-krillCost);
			spawnedConstruct.GetComponent<KrillConstruct>().target = target;
			return spawnedConstruct;
		}
		return null;
	}



	private void SpawnHookshot()
	{
		GameObject hookshot = HandleConstructSpawn(construct, construct.GetComponent<KrillConstruct>().krillCost);
        if (hookshot)
        {
            hookshot.GetComponent<KrillHookshot>().pullTarget = pRef.gameObject;
			// Construct sounds play only when a ConstructQueue exists; a failed spawn plays sound
			// 2 instead.
			if (cq)
			{
                pAudio.PlayConstructSound();
                pAudio.PlayConstructVoice(8, 10);
			}
        }
        else
            AudioManager.Instance.PlaySound(2, 0f);
    }
	



	public override void Update() { }
}
