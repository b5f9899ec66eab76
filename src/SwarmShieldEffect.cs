/*
 * Drives the swarm shield's look from the player's swarmShieldDelay. The mesh shows only in Swarm
 * mode. A positive delay breaks the shield once, playing the VFX and lowering the alpha, and a
 * delay at or below zero restores full alpha. Each frame it also eases the boids' seek coefficient
 * from its starting value toward BreakSeekCoeff as the delay rises.
 */
using UnityEngine;
using AI.Flocking;

public class SwarmShieldEffect : MonoBehaviour
{
    private bool shieldActive = true;
    public Player PlayerRef;
    public BoidManager BoidManagerRef;
    public VFXCaller BreakVFX;
    public Material ShieldMat;
    public float ActiveAlpha;
    public float BrokenAlpha;
    public float DisabledPulseSpeed;
    public float BreakSeekCoeff;
    private MeshRenderer shieldMesh;
    private float startSeekCoeff;

    // Start is called before the first frame update
    void Start()
    {
        ShieldMat.SetFloat("_Max_Alpha", ActiveAlpha);
        ShieldMat.SetFloat("_Min_Alpha", ActiveAlpha);
        ShieldMat.SetFloat("_Pulse_Speed", DisabledPulseSpeed);
        shieldMesh = GetComponent<MeshRenderer>();
        this.startSeekCoeff = BoidManagerRef.SeekCoefficient;
    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerController.Instance.ActiveControl == PlayerController.ControlType.Swarm)
            this.shieldMesh.enabled = true;

        if (PlayerController.Instance.ActiveControl == PlayerController.ControlType.Solo)
        {
            this.shieldMesh.enabled = false;
            return;
        }

        // shieldActive makes the break run once for each positive stretch of delay instead of
        // replaying the VFX every frame.
        if (this.shieldActive && PlayerRef.swarmShieldDelay > 0)
            this.ShieldBreak();
        else if (PlayerRef.swarmShieldDelay <= 0)
            this.ShieldActivate();

        float normalizedProgress = PlayerRef.swarmShieldDelay / PlayerRef.swarmShieldMax;
        // Exponential ease-out of delay divided by max. Zero delay gives 0 and keeps the starting
        // coefficient, and exactly 1 maps to 1. A half-full delay gives 1 - 2^-5, about 0.97, so
        // the seek coefficient is already close to BreakSeekCoeff.
        float normalizedExp = normalizedProgress == 1f ? 1f : 1 - Mathf.Pow(2, -10 * normalizedProgress);

        BoidManagerRef.SeekCoefficient = Mathf.Lerp(this.startSeekCoeff, this.BreakSeekCoeff, normalizedExp);
    }

    private void ShieldActivate()
    {
        ShieldMat.SetFloat("_Max_Alpha", ActiveAlpha);
        ShieldMat.SetFloat("_Min_Alpha", ActiveAlpha);
        this.shieldActive = true;
    }

    private void ShieldBreak()
    {
        BreakVFX.Play();
        ShieldMat.SetFloat("_Max_Alpha", BrokenAlpha);
        ShieldMat.SetFloat("_Min_Alpha", 0);
        this.shieldActive = false;
    }
}
