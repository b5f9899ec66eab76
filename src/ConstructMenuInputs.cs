/*
 * Every frame, picks the construct menu layout for the active control type and input device. Each
 * construct button then shows as active or inert, depending on whether the player has enough krill
 * to afford it.
 */
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.EnhancedTouch;
using TouchPhase = UnityEngine.InputSystem.TouchPhase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ConstructMenuData
{
    /// <summary>
    /// The three arrays are parallel: slot i of each describes the same button.
    /// </summary>
    public Sprite[] activeSprites;
    public Sprite[] inertSprites;
    public KrillConstruct[] constructRefs;
}

public class ConstructMenuInputs : MonoBehaviour
{
    //controller images
    [SerializeField] Image yButtonImage, bButtonImage, rbButtonImage;

    [SerializeField]
    Image[] buttonImages;

    [SerializeField]
    ConstructMenuData swarmConstructs;
    [SerializeField]
    ConstructMenuData soloConstructs;
    [SerializeField]
    ConstructMenuData swarmKeyboardConstructs;
    [SerializeField]
    ConstructMenuData soloKeyboardConstructs;

    /// <summary>
    /// True whenever a current gamepad exists, even if the keyboard was used last.
    /// </summary>
    public static bool UsingController { get { return Gamepad.current != null; } }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        UpdateDisplay();
    }

    public void SwapModes()
    {
    }

    public void UpdateDisplay()
    {
        //switches between inert and active
        ConstructMenuData menuData;
        if (PlayerController.Instance.ActiveControl == PlayerController.ControlType.Solo)
        {
            menuData = UsingController ? soloConstructs : soloKeyboardConstructs;
        } else {
            menuData = UsingController ? swarmConstructs : swarmKeyboardConstructs;
        }
        // The loop runs over the constructs, so buttonImages and both sprite arrays need at least
        // as many entries.
        for (int i = 0; i < menuData.constructRefs.Length; i++)
        {
            if (menuData.constructRefs[i].krillCost <= Player.TotalKrill)
            {
                // Comparing first skips reassigning a sprite that is already shown.
                if(buttonImages[i].sprite != menuData.activeSprites[i])
                    buttonImages[i].sprite = menuData.activeSprites[i];
            }
            else if(buttonImages[i].sprite != menuData.inertSprites[i])
            {
                buttonImages[i].sprite = menuData.inertSprites[i];
            }
        }
    }
}
