// Tests of the Replay scene on a dismount recorded behind the integrity check, then
// the rules they rest on: the recorder, PlayEvent, the save dialog's branches and the dialog's input filter.
using System;
using System.IO;
using System.Linq;
using ReplaySystem;
using ReplaySystem.Models;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ReplayTests
{
    const string Box = "MessageBox(Clone)/Window/", Ui = "Canvas/Controls/";

    static void Click(string path, float seconds = 1f) { TestHost.Do("click " + path); Engine.RunSeconds(seconds); }
    static bool Active(string path) { var go = TestHost.Find(path); return go != null && go.activeInHierarchy; }
    static string Text(string path) { return TestHost.Find(path).GetComponent<Text>().text; }
    static string Dialog { get { return MessageBox.IsShowing ? Text(Box + "Text") : null; } }
    static ReplayManager Manager { get { return Engine.Live<ReplayManager>().Single(); } }

    /// <summary>A finished dismount on a new install: Shop Cart bought and a Small Ramp placed through the Game UI,
    /// then started behind the integrity check (GamePlay) with a fixed seed and run until the game keeps its replay.</summary>
    static void Dismount(string lang = "en_US.UTF-8")
    {
        var game = GamePlay.Load(0, lang);
        foreach (var path in new[] { "Canvas/Vehicle", "Canvas/Window/Scroll/Content/Item(Clone)#2", Box + "Ok", "Canvas/Props",
            "Game/Simple Stairs(Clone)/Placeholder1", "Canvas/Window/Scroll/Content/Item(Clone)#1", "Canvas/Start" }) Click(path);
        UnityEngine.Random.seed = 1;
        GamePlay.StartDismount(game);
        Assert.True(GamePlay.RunToEnd(game));
    }

    // From the Game's REPLAY button; the recorded paths all find their objects; the controls; exit to the Game.
    [Fact]
    public void LastDismountIsRebuiltAndItsControlsWork()
    {
        Dismount();
        Engine.RunSeconds(1.5f);
        Click("Canvas/Replay", 1.5f);
        var rm = Manager;
        var root = rm.transform;
        Assert.Equal("Replay", Application.loadedLevelName);
        Assert.Empty(rm.Replay.Curves.Where(c => root.Find(c.GameObjectPath) == null || c.Type != typeof(Transform) && root.Find(c.GameObjectPath).GetComponent(c.Type) == null)
            .Select(c => c.GameObjectPath).Concat(rm.Replay.Events.Where(e => root.Find(e.GameObjectPath) == null).Select(e => e.GameObjectPath)));
        Assert.True(root.Find("Shop Cart(Clone)") && root.Find("prop0") && root.Find("Simple Stairs(Clone)/Spawner/spawned3"));
        var slider = TestHost.Find("Canvas/Slider").GetComponent<Slider>();
        Assert.Equal((0f, 0f, rm.ReplayLength, "speed: 1"), (Time.timeScale, rm.ReplayTime, slider.maxValue, Text(Ui + "Speed")));

        Click(Ui + "SpeedDown", 0);
        Click(Ui + "SpeedDown", 0);
        Assert.Equal(("speed: 0.2", false), (Text(Ui + "Speed"), TestHost.Find(Ui + "SpeedDown").GetComponent<Button>().interactable));
        Click(Ui + "SpeedUp", 0);
        Click(Ui + "Play", 2);
        Assert.Equal((0.5f, "speed: 0.5", true), (Time.timeScale, Text(Ui + "Speed"), Active(Ui + "Play/PauseImage")));
        Assert.InRange(rm.ReplayTime, 0.95f, 1.05f);
        Assert.Equal(rm.ReplayTime, slider.value, 1);
        Click(Ui + "Play");
        float paused = rm.ReplayTime;
        Engine.RunSeconds(0.5f);
        Assert.Equal((0f, paused, true), (Time.timeScale, rm.ReplayTime, Active(Ui + "Play/PlayImage")));
        Click(Ui + "Play", 0);

        TestHost.Do("hold " + Ui + "Backwards");
        Engine.RunFrames(5);
        Assert.True(Time.timeScale == 4 && rm.ReplayTime < paused - 0.25f, "rewinds");
        TestHost.Do("release " + Ui + "Backwards");
        float rewound = rm.ReplayTime;
        TestHost.Do("hold " + Ui + "Forwards");
        Engine.RunFrames(5);
        Assert.True(Time.timeScale == 4 && rm.ReplayTime > rewound + 0.25f, "fast forward");
        TestHost.Do("release " + Ui + "Forwards");
        Assert.Equal(0.5f, Time.timeScale);

        var controls = TestHost.Find("Canvas/Controls").transform;
        float y = controls.position.y;
        Click("Canvas/ShowHide");
        Assert.Equal(y - 300, controls.position.y, 1);
        Click("Canvas/ShowHide");
        Assert.Equal(y, controls.position.y, 1);
        Click("Canvas/Exit", 1.5f);
        Assert.Equal("Game", Application.loadedLevelName);
    }

    // A saved replay (after a restart) from the Menu's Replays screen, played to its end; exit to the Menu.
    [Fact]
    public void SavedReplayIsWatchedFromTheMenuToItsEnd()
    {
        Dismount();
        var data = App.ReplayData;
        var x = App.Replay.Curves.First(c => c.GameObjectPath == "Doll/spine1" && c.PropertyName == "localPosition.x").Keys.Last().Value;
        float length = App.Replay.Curves.Max(c => c.Keys.Last().Time);
        Assert.True(ReplayManager.SaveReplay("Mine", App.Replay, data));
        TestHost.Restart();
        TestHost.Load("Menu", 1f);
        Click("Canvas/MainScreen/Buttons/Replays");
        Click("Canvas/ReplaysScreen/ReplaySelectPanel/Content/Replay(Clone)", 1.5f);
        var rm = Manager;
        Assert.Equal(("Replay", true, length), (Application.loadedLevelName, App.ReplayFromMenu, rm.ReplayLength));
        Click(Ui + "Play", 0);
        for (int i = 0; i < 3600 && rm.IsPlaying; i++) Engine.Frame();
        Engine.Frame();
        Assert.True(Active(Ui + "Play/PlayImage") && !Active(Ui + "Play/PauseImage"));
        Assert.Equal((Sl.GetValue("SCORE") + ": " + data.Score, rm.ReplayLength), (Text("Canvas/Score"), rm.ReplayTime));
        Assert.Equal(x, TestHost.Find("Replay/Doll/spine1").transform.localPosition.x, 3);
        var blows = rm.Replay.Events.Where(e => e.MethodName == "Blow").Select(e => rm.transform.Find(e.GameObjectPath).GetComponent<Renderer>()).ToList();
        Assert.True(blows.Count > 0 && blows.All(r => !r.enabled), "the recorded blows are repeated");
        Click("Canvas/Exit", 1.5f);
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    // Saved under a name, the save button hides and the Replays screen lists it after a restart.
    [Fact]
    public void SavedUnderANameItIsListedAfterARestart()
    {
        Dismount();
        TestHost.Load("Replay", 1.5f);
        Click("Canvas/Save");
        Assert.Equal(Sl.GetValue("SaveReplayDialog"), Dialog);
        TestHost.Do("type " + Box + "InputField My dismount");
        Click(Box + "Ok");
        Assert.Equal((false, (string)null, true), (Active("Canvas/Save"), Dialog, App.ReplaysData.ContainsKey("My dismount")));
        TestHost.Restart();
        TestHost.Load("Menu", 1f);
        Click("Canvas/MainScreen/Buttons/Replays");
        Assert.Equal("My dismount", Text("Canvas/ReplaysScreen/ReplaySelectPanel/Content/Replay(Clone)/Content/Name"));
    }

    // A confirmation, then the replay recorded from its start for its length (scaled time), the metadata and
    // the sharing dialog; the controls hide while it records and come back.
    [Fact]
    public void SharingRecordsTheReplayForItsLengthThenOpensTheSharingDialog()
    {
        Dismount();
        var score = App.ReplayData.Score;
        TestHost.Load("Replay", 1.5f);
        Click("Canvas/Share");
        Assert.Equal((Sl.GetValue("ReplayDialog"), true), (Dialog, Active(Box + "Cancel")));
        var log = new StringWriter();
        var was = Console.Out;
        Console.SetOut(log);
        float start = 0, length = Manager.ReplayLength;
        try
        {
            TestHost.Do("click " + Box + "Ok");
            for (int i = 0; i < 600 && !log.ToString().Contains("StartRecording"); i++) Engine.Frame();
            start = Time.time;
            Assert.False(Active("Canvas/Controls") || Active("Canvas/Exit") || Active("Canvas/Save") || Active("Canvas/Share") || Active("Canvas/Slider"));
            for (int i = 0; i < 6000 && !log.ToString().Contains("ShowSharingModal"); i++) Engine.Frame();
        }
        finally { Console.SetOut(was); }
        Assert.InRange(Time.time - start, length - 0.05f, length + 0.1f);
        Assert.Contains("SetMetadata Level = Simple Stairs", log.ToString());
        Assert.Contains("SetMetadata Score = " + score, log.ToString());
        Assert.True(Active("Canvas/Controls") && Active("Canvas/Share") && Time.timeScale == 0);
    }

    // Russian texts on a Russian, Ukrainian or Belarusian system (built with the scene and in the dialog);
    // SlText labels follow a language change.
    [Theory]
    [InlineData("ru_RU.UTF-8")]
    [InlineData("uk_UA.UTF-8")]
    [InlineData("be_BY.UTF-8")]
    public void RussianTextsAndLabelsFollowALanguageChange(string lang)
    {
        try
        {
            Dismount(lang);
            TestHost.Load("Replay", 1.5f);
            Assert.Equal(("скорость: 1", "СЧЁТ: 0"), (Text(Ui + "Speed"), Text("Canvas/Score")));
            Click("Canvas/Save");
            Assert.Equal(("Введи имя повтора для сохранения", "Отмена", "Введи текст сюда..."), (Dialog, Text(Box + "Cancel/Text"), Text(Box + "InputField/Placeholder")));
            Sl.ChangeLanguage("en");
            Assert.Equal(("取消", "输入文本"), (Text(Box + "Cancel/Text"), Text(Box + "InputField/Placeholder")));
        }
        finally { Sl.ChangeLanguage("en"); }
    }

    // The recorder: every element under it (inactive ones too) sampled at its frame rate, an element added while
    // recording from then on, events only while recording, nothing after the stop.
    [Fact]
    public void RecorderSamplesItsElementsAndTakesEventsOnlyWhileRecording()
    {
        TestHost.Fresh();
        var rm = B.Go("Root").AddComponent<ReplayManager>();
        var box = B.Go("Box", rm.transform).AddComponent<ReplayElement2D>().transform;
        B.Go("Hidden", rm.transform).AddComponent<ReplayElement2D>().gameObject.SetActive(false);
        Engine.Frame();
        rm.AddEvent("Box", "Early");
        rm.StartRecord(10);
        for (int i = 0; i < 60; i++) { box.localPosition += Vector3.right * 0.1f; Engine.Frame(); }
        var late = B.Go("Late", rm.transform).AddComponent<ReplayElement2D>();
        Engine.Frame();
        rm.AddElement(late);
        Engine.RunSeconds(0.5f);
        rm.AddEvent("Box", "Hit", 3);
        var replay = rm.StopRecord();
        rm.AddEvent("Box", "Late");
        var keys = replay.Curves.Single(c => c.GameObjectPath == "Box" && c.PropertyName == "localPosition.x").Keys.ToArray();
        Engine.RunSeconds(0.5f);
        Assert.Null(rm.StopRecord());
        Assert.Equal(new[] { "Box", "Hidden", "Late" }, replay.Curves.Select(c => c.GameObjectPath).Distinct());
        Assert.Equal(keys.Length, replay.Curves[0].Keys.Count);
        Assert.All(keys.Skip(1).Zip(keys, (k, prev) => k.Time - prev.Time), dt => Assert.InRange(dt, 0.099f, 0.12f));
        Assert.Equal(0f, keys[0].Value, 2);
        Assert.Equal(6f, keys.Last().Value, 2);
        Assert.InRange(replay.Curves.First(c => c.GameObjectPath == "Late").Keys[0].Time, 1f, 1.12f);
        Assert.Equal(("Box", "Hit", (object)3), (replay.Events.Single().GameObjectPath, replay.Events.Single().MethodName, replay.Events.Single().MethodParameter));
        Assert.InRange(replay.Events.Single().Time, 1.5f, 1.55f);
    }

    // PlayEvent repeats each recorded call on the object at its path (hits, bones, tears, dust, crashes, blows, slow
    // motion, sounds) only while events are on; a path that isn't there is skipped.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PlayEventRepeatsRecordedCallsOnlyWhileEventsAreOn(bool enabled)
    {
        Dismount();
        TestHost.Load("Replay", 1.5f);
        var rm = Manager;
        var recorded = rm.Replay.Events.ToList();
        rm.Replay.Events.Add(new ReplayEvent(0, "Nowhere", "ShowDust", "1"));
        rm.IsEventsEnabled = enabled;
        for (int i = 0; i < rm.Replay.Events.Count; i++) rm.PlayEvent(i);
        Func<ReplayEvent, bool> effect = e =>
        {
            var t = rm.transform.Find(e.GameObjectPath);
            switch (e.MethodName)
            {
                case "ShowDamage": return t.GetComponent<SpriteRenderer>().color == t.GetComponentInParent<Doll>().DamageColor;
                case "ShowBone": return TestHost.Field<SpriteRenderer>(t.GetComponent<DollPart>(), "_bone").gameObject.activeSelf;
                case "ShowTear": return TestHost.Field<ParticleSystem>(t.GetComponent<DollPart>(), "_tearBlood").isPlaying;
                case "ShowDust": case "ShowCrash": return ParticlesManager.Get(e.MethodName.Substring(4)).transform.position != Vector3.zero;
                case "Blow": return !t.GetComponent<Renderer>().enabled;
                case "SlowMo": return Time.timeScale == 0.2f;
                default: return t.GetComponent<AudioSource>().isPlaying;
            }
        };
        Assert.True(recorded.Select(e => e.MethodName).Distinct().Count() >= 4, "a dismount with hits, sounds, blows and more");
        Assert.All(recorded, e => Assert.True(effect(e) == enabled, e.MethodName + " on " + e.GameObjectPath));
    }

    // The dialog's input keeps letters, digits and spaces only.
    [Fact]
    public void DialogInputKeepsLettersDigitsAndSpaces()
    {
        TestHost.Fresh();
        MessageBox.Show("?", new MessageBoxConfig().SetInputField());
        TestHost.Do("type " + Box + "InputField My: replay!");
        Assert.Equal("My replay", TestHost.Find(Box + "InputField").GetComponent<InputField>().text);
    }

    // The save dialog: an empty or taken name says so and asks again; a failed write says there is not enough memory.
    [Theory]
    [InlineData("", "ReplayEmptyDialog")]
    [InlineData("Taken", "ReplayExistsDialog")]
    [InlineData("Full", "NotEnoughMemoryDialog")]
    public void SaveDialogSaysWhyANameFails(string name, string key)
    {
        Dismount();
        TestHost.Load("Replay", 1.5f);
        Assert.True(ReplayManager.SaveReplay("Taken", App.Replay, App.ReplayData));
        Click("Canvas/Save");
        TestHost.Do("type " + Box + "InputField " + name);
        if (name == "Full") Directory.CreateDirectory(Path.Combine(Engine.DataPath, "Full.rpl"));
        Click(Box + "Ok");
        Assert.Equal(string.Format(Sl.GetValue(key), name), Dialog);
        Click(Box + "Ok");
        Assert.Equal((name == "Full" ? null : Sl.GetValue("SaveReplayDialog"), true, 0), (Dialog, Active("Canvas/Save"), App.ReplaysData.Count));
    }
}
