// The host's part of the start: registers the scenes and Resources, finds objects by path, and turns
// typed commands into pointer events and frames. Tests drive the game through the same calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    static bool s_Registered;

    /// <summary>Registers the scenes and the Resources content once.</summary>
    public static void Setup()
    {
        if (s_Registered) return;
        s_Registered = true;
        Content.Register();
        UiPrefabs.Register();
        Engine.RegisterScene("Menu", MenuScene.Build);
        Engine.RegisterScene("Game", GameScene.Build);
        Engine.RegisterScene("Replay", ReplaySceneBuilder.Build);
    }

    /// <summary>
    /// Finds an object by its path in the scene, as "Canvas/MainScreen/Play". "Name#2" picks the second
    /// sibling of that name; a plain name picks the first active one.
    /// </summary>
    public static GameObject Find(string path)
    {
        IEnumerable<Transform> level = Engine.SceneObjects().Where(g => g.transform.parent == null).Select(g => g.transform);
        Transform found = null;
        foreach (var part in path.Split('/'))
        {
            string name = part;
            int index = 0;
            int hash = part.LastIndexOf('#');
            if (hash > 0 && int.TryParse(part.Substring(hash + 1), out index)) name = part.Substring(0, hash);
            var named = level.Where(t => t.name == name).ToList();
            found = index > 0 ? named.ElementAtOrDefault(index - 1) : named.FirstOrDefault(t => t.gameObject.activeInHierarchy) ?? named.FirstOrDefault();
            if (found == null) return null;
            level = found.Cast<Transform>();
        }
        return found.gameObject;
    }

    public static string PathOf(Transform t)
    {
        string part = t.name;
        var siblings = (t.parent == null ? Engine.SceneObjects().Where(g => g.transform.parent == null).Select(g => g.transform) : t.parent.Cast<Transform>())
            .Where(s => s.name == t.name).ToList();
        if (siblings.Count > 1) part += "#" + (siblings.IndexOf(t) + 1);
        return t.parent == null ? part : PathOf(t.parent) + "/" + part;
    }

    /// <summary>Every active text and button with its path: what a person would read on the screen.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        foreach (var root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy))
            foreach (var c in root.GetComponentsInChildren<Component>())
            {
                if (c is Text text && !string.IsNullOrEmpty(text.text))
                    sb.AppendLine(PathOf(c.transform) + ": \"" + text.text.Replace("\n", "\\n") + "\"");
                else if (c is Button button)
                    sb.AppendLine("[button] " + PathOf(c.transform) + (button.interactable ? "" : " (disabled)"));
            }
        return sb.ToString();
    }

    static GameObject Need(string path)
    {
        var go = Find(path);
        if (go == null) throw new ArgumentException("no object at " + path);
        return go;
    }

    /// <summary>Runs one typed command.</summary>
    public static void Run(string line, TextWriter output)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        int space = line.IndexOf(' ');
        string verb = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (verb)
        {
            case "click": Click(Need(rest)); Engine.RunFrames(1); break;
            case "hold": Pointer.Down(Need(rest)); Engine.RunFrames(1); break;
            case "release": Pointer.Up(Need(rest)); Engine.RunFrames(1); break;
            case "type":
                int cut = rest.IndexOf(' ');
                string target = cut < 0 ? rest : rest.Substring(0, cut);
                Need(target).GetComponent<InputField>().text = cut < 0 ? "" : rest.Substring(cut + 1);
                Engine.RunFrames(1);
                break;
            case "wait": Engine.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture)); break;
            case "show": output.Write(Show()); break;
            default: output.WriteLine("unknown command: " + verb); break;
        }
    }

    /// <summary>A click: on the UI it goes through the pointer events, on an object with a collider as OnMouseUpAsButton.</summary>
    public static void Click(GameObject go)
    {
        if (go.GetComponent<RectTransform>() == null && go.GetComponent<Collider>() != null) Pointer.ClickCollider(go);
        else Pointer.Click(go);
    }
}
