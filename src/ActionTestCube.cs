using UnityEngine;

/// <summary>
/// Moves this object with one Move action shaped by Curve.
/// </summary>
public class ActionTestCube : MonoBehaviour
{
    ActionSystem.ActionList actionList;

    public AnimationCurve Curve;

    // Start is called before the first frame update
    void Start()
    {
        actionList = new ActionSystem.ActionList();
        actionList.Add(new ActionSystem.Move(Vector3.up * 3f,Vector3.zero, gameObject, 1f,Curve));
    }

    // Update is called once per frame
    void Update()
    {
        actionList.Update(Time.deltaTime);
    }
}
