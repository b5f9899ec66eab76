/*
 * Cutscene panel reachable through Instance that toggles a list of child objects and fills its
 * texts and sprites from the fishDataMap entry whose fishType matches a given name. Instance is
 * assigned in Awake, so the last instance to wake replaces earlier ones.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CutSceneUI : MonoBehaviour
{
    [System.Serializable]
    public class FishData
    {
        public string fishType; // The name of the fish

        public string nameText;
        public string descriptionText;
        public string makeupText;
        public string dangerText;

        public Sprite nameImage;
        public Sprite makeupImage;
        public Sprite dangerImage;
        public Sprite weaknessImage;
    }

    public List<FishData> fishDataMap;

    /// <summary>
    /// Everything ShowChildren and HideChildren toggle together.
    /// </summary>
    public List<GameObject> childrensGO;

    public GameObject uiBlock;
    public GameObject arrow;

    [Header("References")]
    public TMP_Text T_fish;
    public TMP_Text T_description;
    public TMP_Text T_makeup;
    public TMP_Text T_danger;

    public Image I_name;
    public Image I_makeup;
    public Image I_danger;
    public Image I_weakness;

    public AudioSource buttonClickSound;

    public static CutSceneUI Instance {
        get;
        private set;
    }

    private void Awake()
    {
        Instance = this;
    }

    public void ShowChildren()
    {
        for(int i = 0; i < childrensGO.Count; ++i)
        {
            childrensGO[i].SetActive(true);
        }
    }

    public void HideChildren()
    {
        for (int i = 0; i < childrensGO.Count; ++i)
        {
            childrensGO[i].SetActive(false);
        }
    }

    public void SetCutsceneTexts(string name)
    {
        FishData info = null;

        // The first entry with an exactly equal fishType wins; later duplicates are never used.
        foreach (var fish in fishDataMap)
        {
            if (fish.fishType == name)
            {
                info = fish;
                break;
            }
        }

        if(info != null)
        {
            T_fish.text = info.nameText;

            T_description.text = info.descriptionText;

            T_makeup.text = info.makeupText;
            T_danger.text = info.dangerText;

            I_name.sprite = info.nameImage;
            I_makeup.sprite = info.makeupImage;
            I_danger.sprite = info.dangerImage;
            I_weakness.sprite = info.weaknessImage;
            return;
        }

        // No match logs an error and leaves the previously shown texts and sprites in place.
        Debug.LogError($"Fish data not found for name: {name}");
    }
}
