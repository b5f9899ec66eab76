/*
 * Data for one tutorial prompt, turned into a tutorial task by EnemySpawner.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class TutorialMessageControls
{
    [TextArea(1, 10)]
    public string message;
    public Sprite image;
    public UnityEvent events;
}
