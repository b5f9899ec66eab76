// Helpers to build scenes, prefabs and assets in code, doing what Unity's inspector and asset files do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Build
{
    // A GameObject, optionally under a parent, with components added in order.
    public static GameObject Obj(string name, GameObject parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    public static GameObject Obj(string name, Vector3 position, GameObject parent = null, params Type[] components)
    {
        GameObject go = Obj(name, parent, components);
        go.transform.localPosition = position;
        return go;
    }

    // A UI object: its transform is a RectTransform.
    public static GameObject Ui(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    public static TextMeshProUGUI Text(string name, GameObject parent, string text = "")
    {
        var t = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, GameObject parent, float fill = 1f)
    {
        var image = Ui(name, parent).AddComponent<Image>();
        image.fillAmount = fill;
        return image;
    }

    public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        foreach (var (field, value) in fields) Set(c, field, value);
        return c;
    }

    // Sets a serialized field (public or private) by name, as the inspector does.
    public static T Set<T>(T target, string field, object value)
    {
        FieldInfo f = FindField(target.GetType(), field)
            ?? throw new MissingFieldException(target.GetType().Name, field);
        f.SetValue(target, Convert(value, f.FieldType));
        return target;
    }

    public static object Get(object target, string field)
    {
        return FindField(target.GetType(), field).GetValue(target);
    }

    static FieldInfo FindField(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        return null;
    }

    // Arrays given for list fields (and the reverse) become the field's collection type.
    static object Convert(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value)) return value;
        if (value is IEnumerable items && !(value is string))
        {
            Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (object item in items) list.Add(Convert(item, element));
            if (!type.IsArray) return list;
            Array array = Array.CreateInstance(element, list.Count);
            list.CopyTo(array, 0);
            return array;
        }
        if (type == typeof(float) && value is double d) return (float)d;
        if (type == typeof(float) && value is int i) return (float)i;
        return value;
    }

    // Placeholder art: a blank clip of the given length, a material, a sprite.
    public static AudioClip Clip(string name, float seconds = 1f)
    {
        AudioClip clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        return clip;
    }

    public static Material Material(string name)
    {
        return new Material(name);
    }

    public static Sprite Sprite(string name)
    {
        return new Sprite(name);
    }

    public static T Asset<T>(Func<T> build) where T : UnityEngine.Object
    {
        return EngineHost.Asset(build);
    }

    // A prefab registered with Resources under the name the scripts load.
    public static GameObject Prefab(string name, Action<GameObject> build)
    {
        GameObject prefab = EngineHost.Asset(() =>
        {
            var go = new GameObject(name);
            build(go);
            return go;
        });
        EngineHost.RegisterResource(name, prefab);
        return prefab;
    }

    // Finds a descendant by name, active or not.
    public static GameObject Find(GameObject root, string name)
    {
        if (root.name == name) return root;
        foreach (Transform child in root.transform)
        {
            GameObject found = Find(child.gameObject, name);
            if (found != null) return found;
        }
        return null;
    }
}
