/*
 * Keeps this camera's field of view matched to the target camera every frame.
 */
using UnityEngine;

public class CameraIgnorePostProcess : MonoBehaviour
{
    [SerializeField] Camera self;
    [SerializeField] Camera target;
    void LateUpdate()
    {
        self.fieldOfView = target.fieldOfView;
    }
}
