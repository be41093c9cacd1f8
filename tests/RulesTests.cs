// Tests of the rules that need no scene: localization (lookups, plural forms, language change), the
// PlayerPrefs setting types, goals and the goal list, the notification parser, and replay files.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using PlayerPrefsExtended;
using ReplaySystem;
using ReplaySystem.Models;
using SimpleLocalization;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesTests
{
    // Runs the body on the given language, then goes back to the one before.
    static void InLanguage(string lang, Action body)
    {
        // Keeps the previous language id so the finally block restores it even when the body's
        // assertion throws, because the current language is shared by every test that follows.
        var was = Sl.CurrentLanguage.Id;
        Sl.ChangeLanguage(lang);
        try { body(); } finally { Sl.ChangeLanguage(was); }
    }

    /// <summary>
    /// Three cases: a key found in the en table, a key absent from the ru table that comes back
    /// unchanged, and an unknown language id whose lookup also returns the key itself.
    /// </summary>
    [Theory]
    [InlineData("en", "Play", "开始")]
    [InlineData("ru", "NoSuchKey", "NoSuchKey")]
    [InlineData("xx", "Play", "Play")]
    public void LookupFallsBackToTheKey(string lang, string key, string expected)
    {
        Assert.Equal(expected, Sl.GetValue(lang, key));
    }

    /// <summary>
    /// Russian cases cover all three forms: 1, 21 and -1 share the first form, so the sign is
    /// ignored; 3 and -3 take the second; 0, 11, 25 and 112 take the third, and 112 shows that the
    /// last two digits decide, since a last digit of 2 alone would pick the second form.
    /// </summary>
    [Theory]
    [InlineData("ru", 1, "очко")] [InlineData("ru", 21, "очко")] [InlineData("ru", -1, "очко")]
    [InlineData("ru", 3, "очка")] [InlineData("ru", -3, "очка")]
    [InlineData("ru", 0, "очков")] [InlineData("ru", 11, "очков")] [InlineData("ru", 112, "очков")] [InlineData("ru", 25, "очков")]
    [InlineData("en", 3, "点")]
    public void PluralFormFollowsTheNumber(string lang, int number, string expected)
    {
        // Each case is checked twice, once with the language passed explicitly and once through
        // the current-language overload inside InLanguage, so both paths must agree.
        Assert.Equal(expected, Sl.GetValue(lang, "NPoints", number));
        InLanguage(lang, () => Assert.Equal(expected, Sl.GetValue("NPoints", number)));
    }

    [Fact]
    public void LanguageChangeRewritesRegisteredTexts()
    {
        Engine.Reset();
        var go = new GameObject("Label");
        // The object starts inactive so the key and auto-set fields are in place before the
        // component is first enabled; the text is expected only once it is activated.
        go.SetActive(false);
        var item = go.AddComponent<SlText>();
        B.Set(B.Set(item, "_key", "Play"), "_autoSetKeyValue", true);
        InLanguage("en", () =>
        {
            go.SetActive(true);
            var text = go.GetComponent<Text>();
            Assert.Equal("开始", text.text);
            int raised = 0;
            Action<SlLanguage> count = l => raised++;
            Sl.LanguageChanged += count;
            Sl.ChangeLanguage("ru");
            // The second change to the same language must not raise the event again, which is why
            // the count below is 1.
            Sl.ChangeLanguage("ru");
            Sl.LanguageChanged -= count;
            Assert.Equal(("Играть", 1), (text.text, raised));
            Sl.ChangeLanguage();
            Assert.Equal(("en", "开始"), (Sl.CurrentLanguage.Id, text.text));
            // After Destroy and one frame, a later language change must leave the old label's text
            // untouched.
            UnityEngine.Object.Destroy(go);
            Engine.Frame();
            Sl.ChangeLanguage("ru");
            Assert.Equal("开始", text.text);
        });
    }

    [Fact]
    public void SettingsSurviveARestartAndRevert()
    {
        // With encryption on, the plain key is never stored; the check below expects only the
        // encrypted key to exist.
        const bool crypt = true;
        TestHost.Fresh();
        var i = new PlayerPrefInt("pi", crypt, 5);
        var f = new PlayerPrefFloat("pf", crypt, 1.5f);
        var b = new PlayerPrefBool("pb", crypt, true);
        var s = new PlayerPrefString("ps", crypt, "d");
        Assert.Equal((5, 1.5f, true, "d"), (i.Value, f.Value, b.Value, s.Value));
        i.SetAndSave(7); f.SetAndSave(2.25f); b.SetAndSave(false); s.SetAndSave("Привет");
        // Add and Set change only the in-memory value; Revert goes back to the last saved 7, and
        // the unsaved 9 for f is lost, so after the reset f reads 2.25.
        i.Add(3); f.Set(9);
        i.Revert();
        Assert.Equal(7, i.Value);
        Engine.Reset();
        i = new PlayerPrefInt("pi", crypt); f = new PlayerPrefFloat("pf", crypt);
        // Stored values win over the defaults given here: b defaults to true yet reads false, and
        // s defaults to empty yet reads the saved text.
        b = new PlayerPrefBool("pb", crypt, true); s = new PlayerPrefString("ps", crypt, "");
        Assert.Equal((7, 2.25f, false, "Привет"), (i.Value, f.Value, b.Value, s.Value));
        Assert.Equal((false, true), (PlayerPrefs.HasKey("pi"), PlayerPrefs.HasKey(BasePlayerPref<int>.Encrypt("pi"))));
        // Pins the encoding of a one-letter key, so stored keys stay readable by later installs.
        Assert.Equal("PT1RWQ==", BasePlayerPref<int>.Encrypt("a"));
    }

    [Theory]
    [InlineData(GoalType.Score, 1000, false, null, "ru", "Набери 1000 очков")]
    [InlineData(GoalType.Bones, 3, false, "Leg", "en", "Break leg 3 次")]
    [InlineData(GoalType.Bones, 22, false, "", "en", "Break bones 22 次")]
    [InlineData(GoalType.Velocity, 30, false, null, "ru", "Набери скорость 30 км/ч за бросок")]
    [InlineData(GoalType.Air, 21, true, null, "ru", "Пробудь в воздухе 21 секунду за бросок")]
    [InlineData(GoalType.ScoreAlive, 5, false, null, "ru", "Набери 5 очков без перелома головы")]
    [InlineData(GoalType.TNT, 2, false, null, "en", "引爆 2 枚TNT")]
    public void GoalDescribesItself(GoalType type, int amount, bool once, string additional, string lang, string expected)
    {
        // The description depends on type, amount, language and, for bones, on the additional
        // part: "Leg" names the part, while an empty one gives the general wording.
        InLanguage(lang, () => Assert.Equal(expected, new Goal(100, type, amount, once, additional).Description));
    }

    [Theory]
    [InlineData(4.6f, 5, true, "(5 / 5)")]
    [InlineData(4.5f, 5, false, "(4 / 5)")]
    [InlineData(7.2f, 5, true, "(5 / 5)")]
    [InlineData(-1f, 5, false, "(0 / 5)")]
    public void GoalCompletesOnRoundedProgress(float progress, int amount, bool complete, string shown)
    {
        TestHost.Fresh();
        App.UserData.GoalValue.Set(progress);
        var goal = new Goal(100, GoalType.Flips, amount, false);
        Assert.Equal((complete, shown), (goal.CheckForComplete(), goal.GetAmountDescription()));
    }

    [Fact]
    public void GoalListIsTheSameOnEveryInstall()
    {
        Func<string[]> goals = () => App.Goals.Select(g => g.Type + " " + g.Amount + " " + g.InOneDismount + " " + g.Additional + " " + g.Reward).ToArray();
        TestHost.Fresh();
        var first = goals();
        TestHost.Fresh();
        Assert.Equal(first, goals());
        Assert.Equal(330, App.Goals.Count);
        // Rewards run from 110 to 3400 in steps of 10, one per goal in list order.
        Assert.Equal(Enumerable.Range(1, 330).Select(n => 100 + n * 10), App.Goals.Select(g => g.Reward));
        var early = new[] { GoalType.Score, GoalType.Air, GoalType.Flips, GoalType.Velocity };
        Assert.All(App.Goals.Take(14), g => Assert.Contains(g.Type, early));
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, App.Goals.Where(g => g.Type == GoalType.Flips && g.InOneDismount).Select(g => g.Amount));
    }

    [Fact]
    public void NotificationsAreFilteredByAppAndCounted()
    {
        TestHost.Fresh();
        var file = Path.Combine(Engine.DataPath, "notifications.txt");
        // Six entries: a is for App with two shows, b names another app, c excludes App, d
        // excludes another app, e has no app, and f has a show count of -1; only a, d and e are
        // expected to pass the filter.
        File.WriteAllText(file, "{\"name\":\"a\",\"appName\":\"App\",\"shows\":\"2\"}\n{\"name\":\"b\",\"appName\":\"Other\"}\n" +
            "{\"name\":\"c\",\"appName\":\"-App\"}\n{\"name\":\"d\",\"appName\":\"-Other\"}\n{\"name\":\"e\"}\n{\"name\":\"f\",\"shows\":\"-1\"}");
        var dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "stubs/NotificationServer/server.py"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        // The test reads the stub server's port from the first line of its standard output.
        var server = Process.Start(new ProcessStartInfo("python3", $"\"{dir}/stubs/NotificationServer/server.py\" \"{file}\" 0")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        var proxy = WebRequest.DefaultWebProxy;
        try
        {
            // Routes every web request through the local server, so the notification download
            // reaches it whatever host it names; the original proxy is restored in finally.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", int.Parse(server.StandardOutput.ReadLine()));
            Func<string> names = () => { VGNotificate.Load(); return string.Join(",", VGNotificate.Notifications.Select(n => n["name"])); };
            VGNotificate.Init("App");
            Assert.Equal("a,d,e", names());
            Assert.Contains("/Notifications.txt ", server.StandardError.ReadLine());
            var list = VGNotificate.Notifications;
            // After the reset, a survives one showing because it allows two, e is dropped after a
            // single showing, and d is dropped once completed.
            list[0].SetShown(); list[2].SetShown(); list[1].SetCompleted();
            Engine.Reset();
            Assert.Equal("a", names());
            VGNotificate.Notifications[0].SetShown();
            Assert.Equal("", names());
        }
        finally { WebRequest.DefaultWebProxy = proxy; server.Kill(); }
    }

    [Fact]
    public void ReplayPathLeavesOutTheTopObject()
    {
        Engine.Reset();
        // For an object with no parent, the path is just its own name.
        Assert.Equal("Root", ReplayManager.GetGameObjectPath(B.Go("Root").transform));
    }

    [Fact]
    public void ReplayIsSavedFoundLoadedAndDeleted()
    {
        var dir = TestHost.Fresh();
        var replay = new Replay();
        // The lambda is the value the curve samples; AddKey at 0.25 stores 1.5, which the load
        // below reads back.
        var curve = new ReplayCurve("Doll/Head", typeof(Transform), "localPosition.x", () => 1.5f);
        curve.AddKey(0.25f);
        replay.Curves.Add(curve);
        replay.Events.Add(new ReplayEvent(0.5f, "Doll", "Hit", 3));
        var data = new DismountData("Simple", "Level", 2, "Car", new[] { "TNT" }, 1234);
        // The name is saved without its colon and exclamation mark, so every later lookup uses "My
        // replay", while DeleteReplay is given the raw name and still finds it.
        Assert.True(ReplayManager.SaveReplay("My: replay!", replay, data));
        Assert.True(ReplayManager.CheckReplayExist("My replay"));
        Assert.Equal(new[] { "My replay" }, ReplayManager.LoadReplaysNames());
        // Restart runs App's static setup again on the same folder, so the score has to come from
        // the saved files.
        TestHost.Restart();
        Assert.Equal(1234, App.ReplaysData["My replay"].Score);
        var loaded = ReplayManager.LoadReplay("My replay");
        Assert.Equal((typeof(Transform), 1.5f, "Hit", (object)3), (loaded.Curves[0].Type, loaded.Curves[0].Keys[0].Value, loaded.Events[0].MethodName, loaded.Events[0].MethodParameter));
        var add = ReplayManager.LoadReplayAdditionalData<DismountData>("My replay");
        Assert.Equal(("Level", 2, "Car", "TNT"), (add.LevelName, add.PoseIndex, add.VehicleName, add.PropNames[0]));
        File.Copy(Path.Combine(dir, "My replay.add"), Path.Combine(dir, "Swapped.rpl"));
        File.Copy(Path.Combine(dir, "My replay.rpl"), Path.Combine(dir, "Swapped.add"));
        // With the two files' contents swapped, each loader must throw rather than read one file
        // as the other.
        Assert.Throws<SerializationException>(() => ReplayManager.LoadReplay("Swapped"));
        Assert.Throws<SerializationException>(() => ReplayManager.LoadReplayAdditionalData<DismountData>("Swapped"));
        ReplayManager.DeleteReplay("My: replay!");
        Assert.Empty(Directory.GetFiles(dir, "My replay.*"));
        Assert.Null(ReplayManager.LoadReplay("My replay"));
        // With the data path pointing at PlayerPrefs.txt, SaveReplay must report false rather than
        // throw; the path is restored in finally.
        Engine.DataPath = Path.Combine(dir, "PlayerPrefs.txt");
        try { Assert.False(ReplayManager.SaveReplay("x", replay, data)); }
        finally { Engine.DataPath = dir; }
    }
}
