/*
 * Asset listing scenes that open together. LoadScenes loads the master scene in single mode first,
 * replacing whatever is open, then starts an additive async load for each listed path in list
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "SceneGroup", menuName = "CustomAssets/SceneGroup")]
public class SceneGroup : ScriptableObject
{
    // inspector
    [SerializeField]
    public List<string> scenePaths=new List<string>();
    string masterScenePath = "Assets/Scenes/MasterScene.unity";

    // public methods
    public void LoadScenes()
    {
        SceneManager.LoadScene(masterScenePath);

        foreach (var path in scenePaths)
        {
            SceneManager.LoadSceneAsync(path, LoadSceneMode.Additive);
        }
    }
}
