using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Only one instance is expected; the static accessors dereference it and throw if no
/// CheckpointManager has started.
/// </summary>
public class CheckpointManager : MonoBehaviour
{
    public float respawnTime = 3f;

    [HideInInspector]
    public Vector3 currentCheckpoint;
    [HideInInspector]
    public Encounter lastEncounter;

    [HideInInspector]
    public Image blackout;
    private float respawnLeft;
    private bool respawning;

    private static CheckpointManager instance;
    public static Encounter GetLastEncounter()
    {
        return instance.lastEncounter;
    }

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        currentCheckpoint = gameObject.transform.position;

        blackout = GameObject.Find("DeathBlackout")?.GetComponent<Image>();

        respawnLeft = 0;
        respawning = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (respawning)
        {
            respawnLeft -= Time.deltaTime;
            // Fades to black over respawnTime - 0.5 seconds. For example, with respawnTime 3,
            // alpha reaches 1 after 2.5 s and exceeds 1 for the last half second. A respawnTime of
            // 0.5 would divide by zero. A scene without the blackout respawns without the fade.
            if (blackout)
                blackout.color = new Color(0, 0, 0, (respawnTime - respawnLeft) / (respawnTime - 0.5f));
            if (respawnLeft <= 0)
            {
                gameObject.transform.position = currentCheckpoint;
                var iRot = new Quaternion();
                // Keeps only yaw, so the player respawns upright.
                iRot.eulerAngles = new Vector3(0, gameObject.transform.rotation.eulerAngles.y, 0);
                gameObject.transform.rotation = iRot;
                respawning = false;
                gameObject.GetComponent<Player>().OnRespawn();

                //handle encounter
                if (lastEncounter != null)
                    lastEncounter.ResetEncounter();
            }
        }
    }

    public void OnCheckpointUpdate(Vector3 newCheckpoint)
    {
        currentCheckpoint = newCheckpoint;
    }

    public void OnPlayerDeath()
    {
        respawnLeft = respawnTime;
        respawning = true;
        if (instance.lastEncounter != null)
            instance.lastEncounter.OnPlayerDeath();
    }

    public static void SetEncounter(Encounter encounter)
    {
        instance.lastEncounter = encounter;
    }
}
