// The UI prefabs the game loads from Resources by name: the MessageBox dialog, the Loading curtain, the
// MusicManager with its menu track and game tracks, and the Analytics tracker. Blank art, silent clips.
using SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;

public static class UiPrefabs
{
    public static void Register()
    {
        B.Prefab("MessageBox", MessageBox);
        B.Prefab("Loading", () =>
        {
            var go = B.Ui("Loading", null, 640, 360);
            go.AddComponent<CanvasGroup>();
            go.AddComponent<Loading>();
            B.Image(go.transform, "Back").color = Color.black;
            Label(go.transform, "Text", "LOADING");
            return go;
        });
        B.Prefab("MusicManager", () =>
        {
            var go = B.Go("MusicManager");
            var music = B.Audio(go, "Music", 0);
            music.volume = 0.8f;
            B.Set(go.AddComponent<MusicManager>(), "_music", music);
            B.Set(go.GetComponent<MusicManager>(), "_menuTrack", B.Clip("MenuTrack", 90));
            B.Set(go.GetComponent<MusicManager>(), "_tracks", new[] { B.Clip("Track1", 60), B.Clip("Track2", 75), B.Clip("Track3", 80) });
            return go;
        });
        // Analytics.Init loads the tracker (GoogleAnalyticsV3) from "Analytics"; Analytics requires it.
        B.Prefab("Analytics", () => { var go = B.Go("Analytics"); go.AddComponent<Analytics>(); return go; });
    }

    static GameObject MessageBox()
    {
        var go = B.Ui("MessageBox", null, 640, 360);
        var box = go.AddComponent<MessageBox>();
        var black = B.Image(go.transform, "Black");
        black.color = new Color(0, 0, 0, 0.7f);
        var window = B.Ui("Window", go.transform).transform;
        var input = B.Ui("InputField", window, 0, -20).AddComponent<InputField>();
        input.textComponent = B.Text(input.transform, "Text");
        input.placeholder = Label(input.transform, "Placeholder", "InputPlaceholder");
        B.Set(box, "_black", black);
        B.Set(box, "_window", window);
        B.Set(box, "_text", B.Text(window, "Text", "", 0, 60));
        B.Set(box, "_inputField", input);
        B.Set(box, "_okButton", Button(window, "Ok", "OK", -100, -80));
        B.Set(box, "_cancelButton", Button(window, "Cancel", "Cancel", 100, -80));
        B.Set(box, "_additionalButton", Button(window, "Additional", null, 0, -140));
        return go;
    }

    /// <summary>A Text that shows the localized value of the key (SlText), following language changes.</summary>
    public static Text Label(Transform parent, string name, string key, float x = 0, float y = 0)
    {
        var text = B.Text(parent, name, key, x, y);
        var sl = text.gameObject.AddComponent<SlText>();
        B.Set(sl, "_key", key);
        B.Set(sl, "_autoSetKeyValue", true);
        return text;
    }

    /// <summary>A button whose label is the localized value of the key (a blank label when key is null).</summary>
    public static Button Button(Transform parent, string name, string key, float x = 0, float y = 0)
    {
        var button = B.Button(parent, name, null, x, y);
        if (key != null) Label(button.transform, "Text", key); else B.Text(button.transform, "Text");
        return button;
    }
}
