/*
 * Stores one constructor argument in serializable form: a name, a type tag, and one field per
 * supported type. Only the field that matches the tag is read when arguments are built.
 * GetParameterType maps a runtime type to its tag.
 */
using System;
using UnityEngine;

[Serializable]
public class ParameterBlock
{
    public enum ParameterType
    {
        Int, Float, Vector2, Vector3, ObjectReference, String, Enum, Null = -1
    }

    public string paramName;
    public ParameterType parameterType;

    public int intVal;
    public float floatVal;
    public Vector2 vec2;
    public Vector3 vec3;
    public UnityEngine.Object objRef;
    public string strVal;
    public int enumVal;

    public static ParameterType GetParameterType(Type givenType)
    {

        Debug.Log("Parsing type " + givenType);

        if (givenType == typeof(int))
        {
            return ParameterType.Int;
        }
        if (givenType == typeof(float))
        {
            return ParameterType.Float;
        }
        if (givenType == typeof(Vector2))
        {
            return ParameterType.Vector2;
        }
        if (givenType == typeof(Vector3))
        {
            return ParameterType.Vector3;
        }
        // Must come before the non-primitive fallback, because enum types are not primitive and
        // would otherwise be tagged ObjectReference.
        if (givenType.IsEnum)
        {
            return ParameterType.Enum;
        }
        if (givenType == typeof(string))
        {
            return ParameterType.String;
        }
        // Any other non-primitive type is tagged ObjectReference, while primitives such as bool or
        // double fall through to Null.
        if (!givenType.IsPrimitive)
        {
            return ParameterType.ObjectReference;
        }

        return ParameterType.Null;
    }
}
