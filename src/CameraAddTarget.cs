/*
 * Frames a Cinemachine target group from its camera and narrows the virtual camera's field of view
 * as more members join. Start puts this object into the group if the group is empty and records
 * the lens angle. The trigger callbacks add and remove objects tagged Enemy as they enter and
 * leave the trigger volume. Update eases the lens toward an angle based on the member count and
 * drops entries whose objects have been destroyed.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
public class CameraAddTarget : MonoBehaviour
{
    float minFOV = 40;
    float normalFOV = 53;
    private float currentDesiredFOV;
    float zoomSpeed = 2.0f;

    private CinemachineTargetGroup targetGroup;

    public CinemachineVirtualCamera vcam;

    public GameObject targets;

    // Start is called before the first frame update
    void Start()
    {
        targetGroup = targets.GetComponent<CinemachineTargetGroup>();
        if (targetGroup.IsEmpty)
        {
            // This object gets weight 3 and enemies get weight 1, so the framing stays biased
            // toward this object.
            targetGroup.AddMember(transform, 3f, 1);
        }
        currentDesiredFOV = vcam.m_Lens.FieldOfView;
    }

    // Update is called once per frame
    void Update()
    {
		float memberCount = targetGroup.m_Targets.Length;
        // Each member beyond the first takes 4 degrees off 53. Three members give 45, and five
        // give 37, which the clamp raises to 40.
        float desiredFOV = memberCount == 1 ? normalFOV : normalFOV - 4 * (memberCount-1);
        desiredFOV = Mathf.Clamp(desiredFOV, minFOV, normalFOV);
        if(Mathf.Abs(desiredFOV - currentDesiredFOV) > 0.1f)
        {
            vcam.m_Lens.FieldOfView = Mathf.Lerp(vcam.m_Lens.FieldOfView, desiredFOV, Time.deltaTime * zoomSpeed);
            currentDesiredFOV = Mathf.Lerp(vcam.m_Lens.FieldOfView, desiredFOV, Time.deltaTime * zoomSpeed);
        }

        //Remove deleted targets
		if (memberCount > 1)
        {
            List<CinemachineTargetGroup.Target> targets  = new List<CinemachineTargetGroup.Target>(targetGroup.m_Targets);
            targets.RemoveAll(target => target.target == null);
            targetGroup.m_Targets = targets.ToArray();
        }
    }

    // Enemy enters the trigger box
    private void OnTriggerEnter(Collider other)
    {
        if(targetGroup == null)
        {
            return;
        }
        if (other.tag == "Enemy")
        {
            targetGroup.AddMember(other.gameObject.transform, 1, 1);
        }
    }

    // Enemy exits the trigger box
    private void OnTriggerExit(Collider other)
    {
        if (targetGroup == null)
        {
            return;
        }
        if (other.tag == "Enemy")
        {
            targetGroup.RemoveMember(other.gameObject.transform);
        }
    }
}
