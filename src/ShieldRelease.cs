/*
 * Ends the swarm's construct shield when the bound action is released. It clears the shielding
 * flag, sets a small positive shield delay and destroys the KrillShield's FillWithKrill construct.
 * If damage was stored, it also dims every boid's emission and spawns a damage sword at the solo
 * attack point. Update slows the player's rigidbody sharply every frame while shielding lasts.
 */
using ActionSystem;
using AI.Flocking;
using UnityEngine;
using UnityEngine.InputSystem;

public class ShieldRelease : PlayerAbility
{
    public ShieldRelease(Player pRef, PlayerController.ControlType c, string action) : base(0, pRef, c, PlayerController.ActionType.released, action){}

    public override void DoAction(InputAction.CallbackContext c)
    {
        // swarm release construct shield
        if (pRef.constructShielding)
        {
            pRef.constructShielding = false;
            // SwarmShieldEffect treats a positive delay as a broken shield, so this triggers its
            // break effect on the next frame.
            pRef.swarmShieldDelay = 0.001f;

            Object.FindAnyObjectByType<KrillShield>().GetComponent<FillWithKrill>().DestroyConstruct();

            // if damage is 0 then this isnt needed
            if (pRef.constructShieldDamage > 0)
            {
                Boid[] boids = Object.FindObjectsOfType<Boid>();
                Color newColor = new Color(0.7490196f, 0.0f, 0.0f);

                // Scales the color by 2^-10, that is 1/1024, before it is written to _Emission.
                newColor *= Mathf.Pow(2, -10);

                foreach (var b in boids)
                {
                    b.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material.SetColor("_Emission", newColor);
                }

                pRef.constructShieldFirstThresh = false;
                pRef.constructShieldSecondThresh = false;

                // based off of goal damage
                DamageData dd;

                // Damage tiers: above 10 doubles, above 5 up to 10 multiplies by 1.25, and
                // anything else by 0.75. For example, 12 gives 24, 8 gives 10 and 4 gives 3.
                if (pRef.constructShieldDamage > 10)
                {
                    dd = new DamageData(pRef.constructShieldDamage * 2);
                }
                else if (pRef.constructShieldDamage > 5)
                {
                    dd = new DamageData(pRef.constructShieldDamage * 1.25f);
                }
                else
                {
                    dd = new DamageData(pRef.constructShieldDamage * 0.75f);
                }

                if (pRef.overkrill)
                {
                    dd.fromOverkrill = true;
                }

                float time = 1.0f;

                DamageSword dmgSword=DamageSword.GenerateDamageSword(dd,pRef.soloAttackPos.transform,time, LayerMask.NameToLayer("PlayerHit"), false);

                // The sword's one-second lifetime is split 20/80 between two rotations of
                // soloAttackPos; the second one is added with ActionGroup.NoGroup.
                dmgSword.ActionList.Add(new RotateNoLerp(new Vector3(0, 120, 0), new Vector3(0, 90, 0), pRef.soloAttackPos.gameObject, time * 0.2f, 0));

                dmgSword.ActionList.Add(new RotateNoLerp(new Vector3(0, -450, 0), new Vector3(0, 120, 0), pRef.soloAttackPos.gameObject, time * 0.8f, 0, ActionSystem.ActionGroup.NoGroup));
            }

        }
    }

    /// <summary>
    /// Divides the velocity by 1000 every frame while shielding, which nearly stops the rigidbody
    /// without setting it to zero.
    /// </summary>
    public override void Update()
    {
        // solo freeze if constructShield
        if (pRef.constructShielding)
        {
            // prevent movement during construct shielding
            pRef.gameObject.GetComponent<Rigidbody>().velocity /= 1000;
        }
    }
}
