// The "Game" scene, built as Unity's editor would have saved it: one root holding Game, ReplayManager,
// Animation and AudioSource (the doll, level, props and vehicle that Game parents to it are recorded),
// with the camera and the score recorder under it; the Game UI on "Canvas"; the particles; a parallax
// background. Every serialized field Game and its UI read is set here.
using System;
using System.Reflection;
using ReplaySystem;
using SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the whole Game scene in code: the root gets Game and ReplayManager, the camera and score
/// recorder are parented under that root, and every other UI object hangs off one Canvas. The
/// helper builders (score panel, end screen, shop window, free-coins window) each create their
/// subtree, fill its serialized fields and return the component, so Build can pass them all to Game
/// in one Fill call at the end. Fill and B.Set match fields by their exact names, so renaming a
/// serialized field in any of these components breaks the build with a MissingFieldException.
/// </summary>
public static class GameScene
{
    public static void Build()
    {
        // the root: Game (with its AudioSource for the fireworks), the recorder and its Animation
        var root = B.Go("Game");
        var game = root.AddComponent<Game>();
        // This relies on adding Game having also put an AudioSource on the root; if none existed,
        // GetComponent would return null and this line would throw.
        root.GetComponent<AudioSource>().playOnAwake = false;
        var replayManager = root.AddComponent<ReplayManager>();

        var cameraGo = B.Go("Camera", root.transform, 0, 0);
        // The world z of -10 puts the camera in front of the sprites at z 0. Since the root sits
        // at the origin, this equals a local position of (0, 0, -10).
        cameraGo.transform.position = new Vector3(0, 0, -10);
        cameraGo.tag = "MainCamera";
        var camera = cameraGo.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 8;
        var vignette = B.Go("Vignette", cameraGo.transform, 0, 0).AddComponent<SpriteRenderer>();
        vignette.sprite = B.Sprite("vignette");
        var white = B.Go("White", cameraGo.transform, 0, 0).AddComponent<SpriteRenderer>();
        // White sits one unit in front of the camera along its view direction, while Vignette
        // stays at the camera's own position.
        white.transform.localPosition = new Vector3(0, 0, 1);
        white.sprite = B.Sprite("white");
        // Fill returns the component it was given, so cameraFollow keeps its CameraFollow type for
        // the Game fill below.
        var cameraFollow = Fill(cameraGo.AddComponent<CameraFollow>(), "_vignette", vignette, "_isFollowTarget", true);
        cameraGo.AddComponent<CameraReplayElement>();
        var scoreRecorder = B.Go("Score", root.transform).AddComponent<ScoreReplayElement>();

        // the UI, in screen pixels (1280 x 720)
        var canvas = B.Ui("Canvas", null).transform;
        // The score panel is built before the recorder is filled, because the recorder needs a
        // reference to it.
        var scorePanel = BuildScorePanel(canvas);
        B.Set(scoreRecorder, "_scorePanel", scorePanel);

        // Label shows the key itself ("PlayTip") as its first text, and SlText is given the same
        // key.
        var tip = Label(canvas, "Tip", "PlayTip", 1000, 200);
        // B.Button with a label makes a plain Text that is not localized, so "START" and "II" stay
        // as written. The local Button helper gives a localized label instead.
        var play = B.Button(canvas, "Start", "START", 1150, 90).gameObject.AddComponent<MyButton>();
        var powerBar = B.Image(canvas, "PowerBar", 1150, 210).gameObject.AddComponent<PowerBar>();
        var eject = Button(canvas, "Eject", "EJECT", 120, 360).gameObject.AddComponent<MyButton>();
        var prev = Button(canvas, "Prev", "PREVPOSE", 100, 60);
        var next = Button(canvas, "Next", "NEXTPOSE", 250, 60);
        var chars = Button(canvas, "Char", "CHARACTER", 400, 60);
        var props = Button(canvas, "Props", "PROPS", 550, 60);
        var vehicles = Button(canvas, "Vehicle", "VEHICLES", 700, 60);
        var propsTitle = Label(canvas, "PropsTitle", "SELECT PLACE", 640, 60);
        // The props title starts hidden in the scene.
        propsTitle.gameObject.SetActive(false);
        var freeCoins = Button(canvas, "FreeCoins", "GET FREE COINS!", 120, 560);
        var pause = B.Button(canvas, "Pause", "II", 40, 680);
        var replay = Button(canvas, "Replay", "REPLAY", 1150, 400);
        var coins = B.Text(canvas, "Coins", "0", 120, 680).gameObject.AddComponent<DynamicText>();
        var endCount = B.Text(canvas, "EndCount", "", 640, 400);
        // The end countdown uses a large font, unlike the other default-sized texts.
        endCount.fontSize = 120;

        var goalPanel = B.Image(canvas, "Goal", 640, 600).gameObject.AddComponent<GoalPanel>();
        Fill(goalPanel, "_text", B.Text(goalPanel.transform, "Text"), "_rewardText", B.Text(goalPanel.transform, "Reward", "", 0, -40));

        var endScreen = BuildEndScreen(canvas);
        var window = BuildWindow(canvas);
        var freeCoinsWindow = BuildFreeCoinsWindow(canvas);

        // Each name here must equal a field of Game. The NewItems calls add a "New" text with an
        // Indicator under the vehicles, props and character buttons as a side effect.
        Fill(game,
            "_cameraFollow", cameraFollow, "_replayManager", replayManager, "_scorePanel", scorePanel, "_tipText", tip,
            "_playButton", play, "_ejectButton", eject, "_powerBar", powerBar, "_prevButton", prev, "_nextButton", next,
            "_charButton", chars, "_propsButton", props, "_propsTitle", propsTitle, "_vehicleButton", vehicles,
            "_freeCoinsButton", freeCoins, "_freeCoinsWindow", freeCoinsWindow, "_window", window, "_endCountText", endCount,
            "_white", white, "_endScreen", endScreen, "_goalPanel", goalPanel, "_coinsText", coins, "_pauseButton", pause,
            "_replayButton", replay, "_newVehiclesIndicator", NewItems(vehicles),
            "_newPropsIndicator", NewItems(props), "_newCharsIndicator", NewItems(chars), "_fireworksSound", B.Clip("fireworks", 1.5f));

        // the effects, looked up by name (Ground's dust is "dust", a vehicle's crash "Crash")
        var particles = B.Go("Particles").AddComponent<ParticlesManager>();
        // Each effect is a blank one-shot particle system with a ParticleElement, named exactly as
        // it is looked up.
        foreach (var name in new[] { "Blood", "Dust", "Crash", "FireWorks" })
        {
            var go = B.Go(name, particles.transform);
            B.Particles(go);
            go.AddComponent<ParticleElement>();
        }

        // the background: far shapes that move less than the camera
        var element = B.Prefab(null, () =>
        {
            // BackElement is built as an asset with no resource path, so it is never registered.
            // Parallax is added after B.Prefab returns, by which time Engine.BuildingAssets has
            // been restored.
            var go = B.Go("BackElement");
            go.AddComponent<SpriteRenderer>().sprite = B.Sprite("back");
            return go;
        }).AddComponent<Parallax>();
        // The generator sits at (-40, -20), which is half of its 80 by 40 zone in each axis, and
        // it is given 20 elements.
        Fill(B.Go("Background", null, -40, -20).AddComponent<ParallaxBackGenerator>(),
            "_paralaxElementPrefab", element, "_zone", new Vector2(80, 40), "_count", 20);
    }

    static ScorePanel BuildScorePanel(Transform canvas)
    {
        var panel = B.Ui("ScorePanel", canvas, 1100, 660).AddComponent<ScorePanel>();
        // The popup prefab stays outside the scene; only its ScoreElement and that element's own
        // Text are wired here.
        var popup = B.Prefab(null, () =>
        {
            var go = B.Ui("Popup", null);
            var text = go.AddComponent<Text>();
            B.Set(go.AddComponent<ScoreElement>(), "_text", text);
            return go;
        }).GetComponent<ScoreElement>();
        // The popups container sits 100 pixels below the panel's pivot, and the best score sits 30
        // below the main score.
        return Fill(panel, "_scoreElementPrefab", popup, "_mainScore", B.Text(panel.transform, "Score"),
            "_bestScore", B.Text(panel.transform, "Best", "", 0, -30), "_scoreElementsTransform", B.Ui("Popups", panel.transform, 0, -100).transform);
    }

    static EndScreen BuildEndScreen(Transform canvas)
    {
        var end = B.Ui("EndScreen", canvas, 640, 360).AddComponent<EndScreen>();
        var goal = B.Image(end.transform, "Goal", 0, 250);
        var reward = B.Text(goal.transform, "Reward", "", 0, -40).gameObject.AddComponent<DynamicText>();
        var stats = B.Ui("Stats", end.transform).AddComponent<CanvasGroup>();
        // StatsTexts is a non-public nested type, so it is looked up by reflection and created
        // with its non-public constructor. The resulting object is filled with B.Set and then
        // assigned to _statsTexts.
        var statsType = typeof(EndScreen).GetNestedType("StatsTexts", BindingFlags.NonPublic);
        var texts = Activator.CreateInstance(statsType, true);
        var rows = new[] { "Coins Earned", "Damage Score", "Air Time Score", "Flip Score", "Bone Breaking Score", "Dismemberment Score", "Vehicle Breaking Score" };
        var fields = new[] { "_coins", "_damage", "_airTime", "_flips", "_boneBreaking", "_dismemberment", "_vehicleBreaking" };
        for (int i = 0; i < rows.Length; i++)
        {
            // The label name drops the leading underscore, so "_coins" becomes "coinsLabel". Rows
            // step down 40 pixels from y 150, so row 6 sits at y -90.
            var label = Label(stats.transform, fields[i].Substring(1) + "Label", rows[i], -150, 150 - i * 40);
            // Only the last two rows (i 5 and 6) also store their label, in "_dismembermentText"
            // and "_vehicleBreakingText".
            if (i >= 5) B.Set(texts, fields[i] + "Text", label);
            B.Set(texts, fields[i], B.Text(stats.transform, fields[i].Substring(1), "", 150, 150 - i * 40));
        }
        var again = Button(end.transform, "Again", "AGAIN", -150, -250);
        var menu = Button(end.transform, "Menu", "TO MENU", 150, -250);
        // The levels indicator is placed on the Menu button.
        return Fill(end, "_goalPanel", goal.transform, "_goalText", B.Text(goal.transform, "Text"), "_goalRewardText", reward,
            "_statsGroup", stats, "_statsTexts", texts, "_restartButton", again, "_menuButton", menu, "_levelsIndicator", NewItems(menu));
    }

    static Window BuildWindow(Transform canvas)
    {
        // The dim overlay is created before the window, so as an earlier sibling it draws behind
        // it. It starts inactive.
        var black = B.Image(canvas, "WindowBlack", 640, 360);
        black.color = new Color(0, 0, 0, 0.5f);
        black.gameObject.SetActive(false);
        var window = B.Image(canvas, "Window", 640, 360).gameObject.AddComponent<Window>();
        var header = B.Image(window.transform, "Header", 0, 250);
        var scroll = B.Ui("Scroll", window.transform).AddComponent<ScrollRect>();
        scroll.verticalScrollbar = B.Ui("Scrollbar", scroll.transform, 300, 0).AddComponent<Scrollbar>();
        // The cast holds because B.Ui always creates a RectTransform.
        scroll.content = (RectTransform)B.Ui("Content", scroll.transform).transform;
        var item = B.Prefab(null, () =>
        {
            var go = B.Button(null, "Item").gameObject;
            var lockImage = B.Image(go.transform, "Lock");
            return Fill(go.AddComponent<ScrollElement>(), "_image", B.Image(go.transform, "Icon"), "_text", B.Text(go.transform, "Text"),
                "_lock", lockImage.gameObject, "_lockImage", lockImage, "_buyPrice", B.Text(go.transform, "Price", "", 0, -40)).gameObject;
        }).GetComponent<ScrollElement>();
        // The field names, including "_scrolEementPrefab", must match Window's fields as they are
        // spelled.
        return Fill(window, "_scrolEementPrefab", item, "_headerPanel", header, "_title", B.Text(header.transform, "Title"),
            "_closeButton", B.Button(window.transform, "Close", "X", 300, 250), "_scrollRect", scroll, "_content", scroll.content, "_black", black);
    }

    static FreeCoinsWindow BuildFreeCoinsWindow(Transform canvas)
    {
        var black = B.Image(canvas, "FreeCoinsBlack", 640, 360);
        black.color = new Color(0, 0, 0, 0.5f);
        black.gameObject.SetActive(false);
        var window = B.Image(canvas, "FreeCoinsWindow", 640, 360).gameObject;
        var coins = B.Text(window.transform, "Coins", "0", 0, 100).gameObject.AddComponent<DynamicText>();
        // The fields are filled while the window is still active; it is deactivated only after
        // that.
        var result = Fill(window.AddComponent<FreeCoinsWindow>(), "_watchButton", Button(window.transform, "Watch", "Watch", -100, -100),
            "_cancelButton", Button(window.transform, "Cancel", "Cancel", 100, -100), "_coinsText", coins, "_black", black);
        window.SetActive(false);
        return result;
    }

    /// <summary>The "new items" count shown on a button (hidden while it is 0).</summary>
    static Indicator NewItems(Component button)
    {
        // The count sits 40 right and 30 up from the button's pivot.
        var text = B.Text(button.transform, "New", "", 40, 30);
        return B.Set(text.gameObject.AddComponent<Indicator>(), "_text", text);
    }

    /// <summary>A text localized by its key (SlText), as the editor's labels are.</summary>
    static Text Label(Transform parent, string name, string key, float x = 0, float y = 0)
    {
        var text = B.Text(parent, name, key, x, y);
        Fill(text.gameObject.AddComponent<SlText>(), "_key", key, "_autoSetKeyValue", true);
        return text;
    }

    static Button Button(Transform parent, string name, string key, float x, float y)
    {
        // Passing a null label makes B.Button add no text, so Label can add the single localized
        // child, also named "Text".
        var button = B.Button(parent, name, null, x, y);
        Label(button.transform, "Text", key);
        return button;
    }

    /// <summary>Sets serialized fields by name: Fill(c, "_a", 1, "_b", 2).</summary>
    static T Fill<T>(T target, params object[] pairs)
    {
        // Pairs alternate name and value. An odd count throws IndexOutOfRange on the last pair,
        // and a non-string name throws InvalidCast. For example, Fill(c, "_a", 1, "_b", 2) makes
        // two B.Set calls.
        for (int i = 0; i < pairs.Length; i += 2) B.Set(target, (string)pairs[i], pairs[i + 1]);
        return target;
    }
}
