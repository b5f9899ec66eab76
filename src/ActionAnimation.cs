using System;
using UnityEngine;

/// <summary>
/// Serialized description of one action, turned into a runtime action through ActionExposer.
/// </summary>
[Serializable]
public class ActionAnimation
{
    public ActionSystem.ActionExposer.Names actionName;
    public float duration;
    public float delay;

    public bool isBlocking;
    public ActionSystem.ActionGroup group;
    public Easing.EaseType easeType;

    /// <summary>
    /// Selects which constructor to use; parameters must match it in order and type.
    /// </summary>
    public int constructorIndex;

    public ParameterBlock[] parameters;

    public int[] test;

    public ActionSystem.Action ToAction()
    {
        return ActionSystem.ActionExposer.ToAction(this);
    }
}
