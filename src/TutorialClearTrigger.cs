/*
 * A Player entering this trigger gets autoReturn set. Only when a tutorial task manager exists
 * does the trigger clear its tasks, destroy itself and remove the spawner's dummy enemy.
 */
using UnityEngine;

public class TutorialClearTrigger : MonoBehaviour
{
  private void OnTriggerEnter(Collider other)
  {
    if (other.gameObject.GetComponent<Player>() != null)
    {
      other.gameObject.GetComponent<Player>().autoReturn = true;
      TutorialTaskManager manager = FindObjectOfType<TutorialTaskManager>();
      if (manager != null)
      {
        manager.ClearTaskList();
        Destroy(gameObject);
        EnemySpawner spawner = FindObjectOfType<EnemySpawner>();
        if( spawner != null )
        {
          spawner.DestroyDummyEnemy();
        }
      }
    }
  }
}
