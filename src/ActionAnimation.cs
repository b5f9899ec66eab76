/*
 * Holds a serializable description of one action: the exposed action name, which of its
 * constructors to use, per-argument parameter blocks, and shared timing and easing settings.
 * ToAction passes the whole object to ActionExposer. GetParameters flattens the blocks and the
 * shared settings into one object array in constructor order.
 */
using System;
using UnityEngine;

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
    /// Selects which constructor of the named action the parameter blocks belong to; GetParameters
    /// also uses it to look up the enum type for Enum blocks.
    /// </summary>
    public int constructorIndex;

    public ParameterBlock[] parameters;

    public int[] test;

    public ActionSystem.Action ToAction()
    {
        return ActionSystem.ActionExposer.ToAction(this);
    }

    /// <summary>
    /// Constructor arguments in order: each parameter's value by its type, then the shared
    /// duration, delay, group, isBlocking and easeType.
    /// </summary>
    public object[] GetParameters()
    {
        // A null parameter array counts as empty, so the result then holds only the shared
        // trailing values.
        int count = parameters == null ? 0 : parameters.Length;
        // Sized for the block values plus AdditionalParameterIndex trailing slots; the shared
        // values fill indices count to count+4, e.g. two blocks put duration at 2 and easeType at
        // 6.
        object[] values = new object[count + ActionSystem.ActionExposer.AdditionalParameterIndex];
        for (int i = 0; i < count; i++)
        {
            ParameterBlock p = parameters[i];
            switch (p.parameterType)
            {
                case ParameterBlock.ParameterType.Int: values[i] = p.intVal; break;
                case ParameterBlock.ParameterType.Float: values[i] = p.floatVal; break;
                case ParameterBlock.ParameterType.Vector2: values[i] = p.vec2; break;
                case ParameterBlock.ParameterType.Vector3: values[i] = p.vec3; break;
                case ParameterBlock.ParameterType.ObjectReference: values[i] = p.objRef; break;
                case ParameterBlock.ParameterType.String: values[i] = p.strVal; break;
                // The stored int becomes a value of the enum type the chosen constructor expects.
                case ParameterBlock.ParameterType.Enum: values[i] = Enum.ToObject(ActionSystem.ActionExposer.ParameterGetType(actionName, constructorIndex)[i], p.enumVal); break;
                // Null-tagged or unrecognised blocks leave a null argument in their slot.
                default: values[i] = null; break;
            }
        }
        values[count] = duration;
        values[count + 1] = delay;
        values[count + 2] = group;
        values[count + 3] = isBlocking;
        values[count + 4] = easeType;
        return values;
    }
}
