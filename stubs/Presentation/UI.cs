// Stand-in for UnityEngine.UI graphics and selectables (com.unity.ugui) and TMPro text: plain data holders, nothing drawn.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] internal float minValue = 0f;
        [SerializeField] internal float maxValue = 1f;
        [SerializeField] private float m_Value;

        // Kept within minValue..maxValue.
        public virtual float value
        {
            get { return m_Value; }
            // Only clamps: unlike Unity's Slider, no onValueChanged event fires, and later changes
            // to minValue or maxValue do not re-clamp m_Value.
            set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    public class Toggle : Selectable
    {
        [SerializeField] private bool m_IsOn = true;

        public bool isOn
        {
            get { return m_IsOn; }
            // Sets the flag alone, whereas Unity's Toggle also fires onValueChanged and notifies
            // its group.
            set { m_IsOn = value; }
        }
    }

    public class RectMask2D : UIBehaviour
    {
        [SerializeField] private Vector4 m_Padding;

        public Vector4 padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        [SerializeField] private string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
