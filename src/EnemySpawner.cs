using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Tutorial enemy spawner that waits for the player to enter its trigger. Before that, Update
/// counts down waitBeforePrompting and then sends moveTask to the TutorialTaskManager once. On
/// first entry it starts the tutorial, queues one task per prompt, spawns an enemy and hands it to
/// the player's AutoTargeterNew. From then on Update replaces the enemy whenever it reports dead,
/// until DestroyDummyEnemy removes both.
/// </summary>
public class EnemySpawner : MonoBehaviour
{
    [SerializeField] private GameObject enemy;
    private GameObject activeEnemy;
    Player player;

    [Header("Prompts Stuff")]
    public List<TutorialMessageControls> prompts;
    public string action;
    public bool taskPlayAnimationsOnComplete = false;
    TutorialTaskManager tutorialManager;

    [SerializeField] GameObject SpawnPosition;
    [Space]
    
    private bool actived = false;
    bool hasSentMoveAction = false;
    [SerializeField] float waitBeforePrompting = 0;
    [SerializeField] PlayerTutorialTaskControls moveTask;
    // Start is called before the first frame update
    void Start()
    {
        player = FindObjectOfType<Player>();
        
    }

    // Update is called once per frame
    void Update()
    {
        // activeEnemy is only assigned in OnTriggerEnter before actived becomes true, so this
        // branch can read it.
        if(actived)
        {
            //if the enemey is dead
            if (activeEnemy.GetComponent<Enemy>().IsDead)
            {
                // A fresh enemy is spawned and given to the targeter; the dead one is not
                // destroyed here.
                activeEnemy = SpawnEnemy();
                AutoTargeterNew player_targeting = player.GetComponent<AutoTargeterNew>();
                List<Enemy> targets = new List<Enemy>();
                targets.Add(activeEnemy.GetComponent<Enemy>());
                player_targeting.GetNewEnemies(targets);
            }
        }
        else
        {
            // With the default 0, the first frame subtracts deltaTime and goes negative, so the
            // task is sent on the second frame.
            if(waitBeforePrompting >= 0)
            {
                waitBeforePrompting -= Time.deltaTime;
            }
            else
            {
                if (!hasSentMoveAction)
                {
                    tutorialManager = FindObjectOfType<TutorialTaskManager>();
                    if (tutorialManager != null)
                    {
                        tutorialManager.AddTask(moveTask);
                    }

                    // Set even when no manager was found, so the lookup is not retried.
                    hasSentMoveAction = true;
                }
            }
           
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The actived check limits this to the first player entry.
        if (!actived && other.gameObject.GetComponent<Player>() != null)
        {

            tutorialManager = FindObjectOfType<TutorialTaskManager>();
            if (tutorialManager != null)
            {
                tutorialManager.TriggerTutorial();

                foreach (var message in prompts)
                {
                    // Each prompt shares the spawner's action and animation flag but keeps its own
                    // text, image and events.
                    PlayerTutorialTaskControls tutTask = new PlayerTutorialTaskControls(message.message, PlayerController.ControlType.Game, PlayerController.ActionType.done, action, taskPlayAnimationsOnComplete, message.image, message.events);
                    tutorialManager.AddTask(tutTask);
                }
            }



            // The enemy spawns even when no tutorial manager exists.
            activeEnemy = SpawnEnemy();

            AutoTargeterNew player_targeting = player.GetComponent<AutoTargeterNew>();
            List<Enemy> targets = new List<Enemy>();
            targets.Add(activeEnemy.GetComponent<Enemy>());
            player_targeting.GetNewEnemies(targets);

            actived = true;
        }
    }
    
    public void TurnOnOverKrill()
    {
        Debug.Log("EVENT HAPPEN");
    }

    GameObject SpawnEnemy()
    {
        // The enemy appears offset from SpawnPosition, but its entryLocation is the position
        // without the offset.
        Vector3 spawnLoc = SpawnPosition.transform.position + spawnOffset;
        GameObject spawned = Instantiate(enemy, spawnLoc, Quaternion.identity);
        spawned.GetComponent<Enemy>().entryLocation = SpawnPosition.transform.position;
        return spawned;
    }

    /// <summary>
    /// Removes the current enemy and this spawner, which ends the respawning. The enemy leaves
    /// MasterAI's queue first, as a death would take it out.
    /// </summary>
    public void DestroyDummyEnemy()
    {
        MasterAI.RevokeDelegationPlacement(activeEnemy.GetComponent<Enemy>());
        Destroy(activeEnemy.gameObject);
        Destroy(this.gameObject);
    }

    public Vector3 spawnOffset;

}
