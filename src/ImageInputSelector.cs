/*
 * Each frame shows the controller sprite while any gamepad is present and the keyboard sprite
 * otherwise, so the icon follows a pad being plugged in or removed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class ImageInputSelector : MonoBehaviour
{
  [SerializeField]
  private Image image;
  [SerializeField]
  private Sprite keyboardSprite;
  [SerializeField]
  private Sprite controllerSprite;
  // Update is called once per frame
  void Update()
  {
    if (Gamepad.current != null)
    {
      image.sprite = controllerSprite;
    }
    else
    {
      image.sprite = keyboardSprite;
    }
  }
}
