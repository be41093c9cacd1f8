// The "Menu" scene, as Unity's scene file would hold it: MainMenu with the camera, the demo doll on its vehicle
// (the free doll and the cheapest vehicle with poses, from Resources), the ground and the decorative props;
// the Canvas with MenuScreensManager, its three screens (main, levels, replays), the back button and the
// list element prefabs. The game's code adds the button listeners itself.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class MenuScene
{
    public static void Build()
    {
        var menu = B.Go("MainMenu").AddComponent<MainMenu>();
        // The vehicle is the cheapest one by Price that has at least one DollPose under
        // "Poses/<vehicle name>/". Vehicles without poses are skipped, so with prices 0 (no
        // poses), 50 and 100 (both with poses), the 50 one is chosen; First throws when no vehicle
        // has any pose.
        var vehicle = Object.Instantiate(Resources.LoadAll<Vehicle>("Vehicles/").Where(v => Resources.LoadAll<DollPose>("Poses/" + v.name + "/").Length > 0).OrderBy(v => v.Price).First());
        // The doll is simply the cheapest under "Dolls/" by Price, with no pose check; First
        // throws when that folder holds no Doll.
        var doll = Object.Instantiate(Resources.LoadAll<Doll>("Dolls/").OrderBy(d => d.Price).First());
        // the ground, 5 below where the vehicle's wheels stand in its poses: the doll drops onto it hard enough to hit
        var ground = B.Go("Ground", null, 0, -6);
        ground.AddComponent<BoxCollider>().size = new Vector3(400, 2, 10);
        ground.AddComponent<Ground>();
        ground.AddComponent<SpriteRenderer>().sprite = B.Sprite("Ground");
        var props = B.Go("Props").transform;
        B.Set(menu, "_props", new[] { "Barrel", "Crate", "Sign" }.Select((n, i) =>
        {
            // The props stand in a row 6 apart starting at x = 12 (Barrel 12, Crate 18, Sign 24),
            // each 2 above the ground's y, so moving the ground moves them with it.
            var p = B.Go(n, props, 12 + 6 * i, ground.transform.position.y + 2);
            p.AddComponent<SpriteRenderer>().sprite = B.Sprite(n);
            return p;
        }).ToArray());

        var cam = B.Go("Main Camera");
        // The camera starts at the vehicle's height and 10 back on z, so the orthographic view, 8
        // units each way vertically, opens centred on the vehicle.
        cam.transform.position = new Vector3(0, vehicle.transform.position.y, -10);
        cam.tag = "MainCamera";
        var camera = cam.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 8;
        var follow = cam.AddComponent<CameraFollow>();
        var vignette = B.Go("Vignette", cam.transform, 0, 0).AddComponent<SpriteRenderer>();
        vignette.sprite = B.Sprite("vignette");
        B.Set(follow, "_vignette", vignette);
        // The follow target is the doll's transform named "spine1"; First throws if the doll has
        // no such child, since the search covers the doll's whole hierarchy.
        B.Set(follow, "_target", doll.GetComponentsInChildren<Transform>().First(t => t.name == "spine1"));
        B.Set(follow, "_isFollowTarget", true);
        var whiteBack = B.Go("WhiteBack", cam.transform, 0, 0).AddComponent<SpriteRenderer>();
        whiteBack.sprite = B.Sprite("white");
        // The white backdrop starts fully transparent and inactive, and only the screens manager
        // gets a reference to it, as _whiteBack.
        whiteBack.color = new Color(1, 1, 1, 0);
        whiteBack.gameObject.SetActive(false);
        B.Set(menu, "_cameraFollow", follow);
        B.Set(menu, "_doll", doll);
        B.Set(menu, "_vehicle", vehicle);

        var canvas = B.Ui("Canvas", null, 640, 360).transform;
        var manager = canvas.gameObject.AddComponent<MenuScreensManager>();
        B.Set(manager, "_whiteBack", whiteBack);
        B.Set(manager, "_backButton", UiPrefabs.Button(canvas, "Back", "Back", -560, 300));
        // The screens array holds main, levels and replays in that order, each built under the
        // same canvas.
        B.Set(manager, "_screens", new BaseMenuScreen[] { MainScreen(canvas), LevelsScreen(canvas), ReplaysScreen(canvas) });
    }

    static T Screen<T>(Transform canvas, string name, string title, bool showBack) where T : BaseMenuScreen
    {
        // Each screen is a new UI object under the canvas carrying component T, with _showBack set
        // and a localized "Title" label at 0, 300 keyed by title; only the main screen passes
        // false for showBack.
        var screen = B.Ui(name, canvas).AddComponent<T>();
        B.Set(screen, "_showBack", showBack);
        UiPrefabs.Label(screen.transform, "Title", title, 0, 300);
        return screen;
    }

    static MainScreen MainScreen(Transform canvas)
    {
        var screen = Screen<MainScreen>(canvas, "MainScreen", "GAMETITLE", false);
        var buttons = B.Ui("Buttons", screen.transform, 300, 0).transform;
        // The four main buttons sit 100 apart under "Buttons": Play at 150, Replays 50, MoreGames
        // -50, Exit -150.
        var play = UiPrefabs.Button(buttons, "Play", "Play", 0, 150);
        var indicator = B.Image(play.transform, "Indicator", 90, 30).gameObject.AddComponent<Indicator>();
        B.Set(indicator, "_text", B.Text(indicator.transform, "Text"));
        // The title Text is found by the name "Title" that Screen gave its label, so renaming that
        // label there makes Find return null and this line throw.
        B.Set(screen, "_titleText", screen.transform.Find("Title").GetComponent<Text>());
        B.Set(screen, "_buttons", buttons);
        B.Set(screen, "_playButton", play);
        B.Set(screen, "_replaysButton", UiPrefabs.Button(buttons, "Replays", "Replays", 0, 50));
        B.Set(screen, "_moreGamesButton", UiPrefabs.Button(buttons, "MoreGames", "MoreGames", 0, -50));
        B.Set(screen, "_exitButton", UiPrefabs.Button(buttons, "Exit", "Exit", 0, -150));
        B.Set(screen, "_levelsIndicator", indicator);
        foreach (var (name, x) in new[] { ("Sound", -560f), ("Slowmo", -440f) })
        {
            // The field names come from the lowercased name: "Sound" gives _soundButton,
            // _soundOnImage and _soundOffImage. The On and Off images are found through
            // screen.transform.Find(name), so the button must be created on this line before they
            // are.
            B.Set(screen, "_" + name.ToLower() + "Button", B.Button(screen.transform, name, null, x, -300));
            B.Set(screen, "_" + name.ToLower() + "OnImage", B.Image(screen.transform.Find(name), "On"));
            B.Set(screen, "_" + name.ToLower() + "OffImage", B.Image(screen.transform.Find(name), "Off"));
        }
        return screen;
    }

    static LevelsScreen LevelsScreen(Transform canvas)
    {
        var screen = Screen<LevelsScreen>(canvas, "LevelsScreen", "SELECTLEVEL", true);
        var coins = B.Text(screen.transform, "Coins", "0", 500, 300).gameObject.AddComponent<DynamicText>();
        var panel = B.Ui("LevelSelectPanel", screen.transform).AddComponent<LevelSelectPanel>();
        var content = B.Ui("Content", panel.transform).transform;
        B.Set(panel, "_content", content);
        // The "ComingSoon" label is placed inside the same Content transform that the panel
        // receives as _content.
        B.Set(panel, "_comingSoon", UiPrefabs.Label(content, "ComingSoon", "ComingSoonLevels").transform);
        B.Set(panel, "_elementPrefab", B.Prefab(null, () =>
        {
            var element = Element<LevelScrollElement>("Level", out var inside);
            // The "Lock" object holds the lock image and the price text at 0, 40, while the name
            // text sits at 0, -80 under the icon.
            var locked = B.Ui("Lock", inside);
            B.Set(element, "_image", B.Image(inside, "Icon"));
            B.Set(element, "_text", B.Text(inside, "Name", "", 0, -80));
            B.Set(element, "_lock", locked);
            B.Set(element, "_lockImage", B.Image(locked.transform, "LockImage"));
            B.Set(element, "_buyPrice", B.Text(locked.transform, "Price", "", 0, 40));
            return element.gameObject;
        }).GetComponent<LevelScrollElement>());
        B.Set(screen, "_levelSelectPanel", panel);
        B.Set(screen, "_coinsText", coins);
        return screen;
    }

    static ReplaysScreen ReplaysScreen(Transform canvas)
    {
        var screen = Screen<ReplaysScreen>(canvas, "ReplaysScreen", "REPLAYS", true);
        var panel = B.Ui("ReplaySelectPanel", screen.transform).AddComponent<ReplaySelectPanel>();
        B.Set(panel, "_content", B.Ui("Content", panel.transform).transform);
        B.Set(panel, "_elementPrefab", B.Prefab(null, () =>
        {
            var element = Element<ReplayScrollElement>("Replay", out var inside);
            B.Set(element, "_nameText", B.Text(inside, "Name", "", 0, 60));
            B.Set(element, "_descText", B.Text(inside, "Desc"));
            // The remove button "X" sits at 80, 80, the upper right of the 240 by 240 card.
            B.Set(element, "_removeButton", B.Button(inside, "Remove", "X", 80, 80));
            return element.gameObject;
        }).GetComponent<ReplayScrollElement>());
        B.Set(screen, "_replaySelectPanel", panel);
        B.Set(screen, "_everyplayButton", B.Button(screen.transform, "Everyplay", "VIDEOS", 500, -300));
        return screen;
    }

    // A list entry: a clickable card (Image, Button) with its "Content" child, which the entry hides off screen.
    static T Element<T>(string name, out Transform content) where T : MonoBehaviour
    {
        var go = B.Ui(name, null);
        ((RectTransform)go.transform).sizeDelta = new Vector2(240, 240);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        var element = go.AddComponent<T>();
        content = B.Ui("Content", go.transform).transform;
        // A card's _content is the Content GameObject, whereas the panels' _content fields receive
        // a Transform.
        B.Set(element, "_content", content.gameObject);
        return element;
    }
}
