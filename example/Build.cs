// Builder helpers for the example's scenes and prefabs: what Unity's editor would have saved in asset
// files, made in code with blank art. B.Set fills a serialized field by name, as the inspector does.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class B
{
    /// <summary>A new object under the parent (or at the root), at the given local position.</summary>
    public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>A new UI object (with a RectTransform) under the parent.</summary>
    public static GameObject Ui(string name, Transform parent, float x = 0, float y = 0)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    /// <summary>Sets a field (public or private, of the type or its bases) or a settable property by name.</summary>
    public static T Set<T>(T target, string name, object value)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, flags);
            if (f != null) { f.SetValue(target, value); return target; }
            var p = t.GetProperty(name, flags);
            if (p != null && p.GetSetMethod(true) != null) { p.SetValue(target, value, null); return target; }
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    public static Text Text(Transform parent, string name, string text = "", float x = 0, float y = 0)
    {
        var t = Ui(name, parent, x, y).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A button: an Image, the Button and a child "Text" with its label.</summary>
    public static Button Button(Transform parent, string name, string label = null, float x = 0, float y = 0)
    {
        var go = Ui(name, parent, x, y);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        if (label != null) Text(go.transform, "Text", label);
        return b;
    }

    public static Image Image(Transform parent, string name, float x = 0, float y = 0)
    {
        var i = Ui(name, parent, x, y).AddComponent<Image>();
        i.sprite = Sprite(name);
        return i;
    }

    /// <summary>Blank art.</summary>
    public static Sprite Sprite(string name) { return UnityEngine.Sprite.Create(name); }

    /// <summary>A silent clip of the given length.</summary>
    public static AudioClip Clip(string name, float seconds = 1f) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }

    /// <summary>An AudioSource with a silent clip that doesn't play on awake.</summary>
    public static AudioSource Audio(GameObject go, string clip, float seconds = 1f)
    {
        var a = go.AddComponent<AudioSource>();
        a.clip = Clip(clip, seconds);
        a.playOnAwake = false;
        return a;
    }

    /// <summary>A one-shot particle system (blank), as the game's effects are.</summary>
    public static ParticleSystem Particles(GameObject go)
    {
        var p = go.AddComponent<ParticleSystem>();
        p.loop = false;
        p.playOnAwake = false;
        p.duration = 1f;
        return p;
    }

    /// <summary>Builds a prefab: objects made inside are assets, outside the scene, until instantiated.</summary>
    public static GameObject Prefab(string resourcePath, Func<GameObject> build)
    {
        bool was = Engine.BuildingAssets;
        Engine.BuildingAssets = true;
        try
        {
            var go = build();
            if (resourcePath != null) Engine.RegisterResource(resourcePath, go);
            return go;
        }
        finally { Engine.BuildingAssets = was; }
    }
}
