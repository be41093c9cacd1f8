// Tests of the Menu scene: the example's scene, clicks by path, then what the game's code
// computed (catalogue, time scale, PlayerPrefs after a restart, dialogs, files, links); then the dialog rules.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using ReplaySystem;
using ReplaySystem.Models;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts a new install or restarts one, clicks Menu paths, then checks saved prefs,
/// dialogs, console lines and files on disk.
/// </summary>
public class MenuTests
{
    const string Main = "Canvas/MainScreen/", Box = "MessageBox(Clone)/Window/";

    /// <summary>
    /// Menu gives a new install and runs the Menu scene for one second.
    /// </summary>
    static void Menu() { TestHost.Fresh(); TestHost.Load("Menu", 1f); }
    static void Click(string path, float seconds = 1f) { TestHost.Do("click " + path); Engine.RunSeconds(seconds); }
    static bool Active(string path) { var go = TestHost.Find(path); return go != null && go.activeInHierarchy; }
    /// <summary>
    /// Dialog is null when no box is showing, so the asserts can check for no dialog by comparing
    /// with null.
    /// </summary>
    static string Dialog { get { return MessageBox.IsShowing ? TestHost.Find(Box + "Text").GetComponent<Text>().text : null; } }
    /// <summary>
    /// This is the private _music of the single live MusicManager; Single throws if there is none
    /// or more than one.
    /// </summary>
    static AudioSource Music { get { return TestHost.Field<AudioSource>(Engine.Live<MusicManager>().Single(), "_music"); } }

    static string Output(Action body)
    {
        var was = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // finally restores the old writer even when body throws, so later tests write to the
        // console again; the game's log lines are read from the captured text.
        try { body(); } finally { Console.SetOut(was); }
        return output.ToString();
    }

    [Fact]
    public void StartSortsCatalogueThrowsDemoDollAndPlaysMenuMusic()
    {
        TestHost.Fresh();
        // The scene is loaded without running time, so the time scale after the first frame can be
        // read.
        Engine.LoadScene("Menu");
        Engine.Frame();
        // Start speeds time up to 10 for the demo doll; the loop waits up to 600 frames for it to
        // drop, which happens when the doll hits something.
        Assert.Equal(10f, Time.timeScale);
        for (int i = 0; i < 600 && Time.timeScale >= 10; i++) Engine.Frame();
        Assert.True(Time.timeScale < 10, "the demo doll never hit anything");
        Engine.RunSeconds(1.5f);
        Assert.Equal(0.01f, Time.timeScale, 3);
        foreach (var (names, prices) in new[] { (App.LevelNames, App.LevelPrices), (App.DollNames, App.DollPrices), (App.VehicleNames, App.VehiclePrices), (App.PropNames, App.PropPrices) })
        {
            Assert.Equal(prices.OrderBy(p => p), prices);
            // Each catalogue is sorted by price, and exactly its free items (price 0 or less) are
            // owned at the start.
            Assert.Equal(prices.Select(p => p <= 0), names.Select(App.UserData.GetItemBuyStatus));
        }
        Assert.True(Active(Main + "Buttons/Play"));
        Assert.True(MusicManager.IsMenuMusicPlaying && Music.isPlaying);
        Assert.Same(TestHost.Field<AudioClip>(Engine.Live<MusicManager>().Single(), "_menuTrack"), Music.clip);
    }

    [Fact]
    public void SoundButtonIsSavedAndStopsOrPlaysMusic()
    {
        Menu();
        Click(Main + "Sound");
        Assert.False(Music.isPlaying);
        // Restart begins a new run that reads back the saved prefs, so the Sound flag checked
        // below is the one that was saved.
        TestHost.Restart();
        Assert.False(App.UserData.Sound.Value);
        TestHost.Load("Menu", 1f);
        Assert.True(Active(Main + "Sound/Off") && !Active(Main + "Sound/On") && !Music.isPlaying);
        Click(Main + "Sound");
        Assert.True(Music.isPlaying && App.UserData.Sound.Value);
        var track = B.Clip("Track", 60);
        // With _tracks holding only this clip, both PlayMusic(0) and PlayMusic() leave it playing.
        typeof(MusicManager).GetField("_tracks", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Engine.Live<MusicManager>().Single(), new[] { track });
        MusicManager.PlayMusic(0);
        MusicManager.PlayMusic();
        Assert.True(Music.isPlaying && Music.clip == track);
        MusicManager.PauseMusic();
        // Within half a second of PauseMusic, both the source and IsMusicPlaying report that
        // nothing is playing.
        Engine.RunSeconds(0.5f);
        Assert.False(Music.isPlaying || MusicManager.IsMusicPlaying);
    }

    [Fact]
    public void SlowMotionButtonIsSaved()
    {
        Menu();
        Click(Main + "Slowmo");
        Assert.True(Active(Main + "Slowmo/Off") && !Active(Main + "Slowmo/On"));
        TestHost.Restart();
        Assert.False(App.UserData.SlowMo.Value);
    }

    [Theory]
    [InlineData("", 1000000)]
    [InlineData("1", 100)]
    public void HiddenCodeGivesAMillionCoins(string before, int coins)
    {
        Menu();
        var code = before + TestHost.Field<string>(Engine.Live<MainScreen>().Single(), "_cheatValue");
        // Each '1' in the code clicks Slowmo and any other character clicks Sound. With an extra
        // leading '1' the sequence no longer matches, and the coins stay at 100.
        foreach (var bit in code) Click(Main + (bit == '1' ? "Slowmo" : "Sound"), 0);
        TestHost.Restart();
        Assert.Equal(coins, App.UserData.Coins.Value);
    }

    [Theory]
    [InlineData("Ok", true)]
    [InlineData("Cancel", false)]
    public void ExitAsksThenQuitsOnOk(string button, bool quits)
    {
        Menu();
        Click(Main + "Buttons/Exit");
        Assert.Equal(Sl.GetValue("ExitDialog"), Dialog);
        Click(Box + button);
        // Ok asks to quit, while Cancel closes the dialog.
        Assert.Equal(quits, Engine.QuitRequested);
        Assert.True(quits || Dialog == null);
    }

    [Fact]
    public void MoreGamesOpensTheLinkAndLogsIt()
    {
        Menu();
        var output = Output(() => Click(Main + "Buttons/MoreGames"));
        // The click writes both the opened link and an event line to the console.
        Assert.Contains("[OpenURL] https://play.google.com/store/apps/developer?id=", output);
        Assert.Contains("Other / PressMoreGames", output);
    }

    [Fact]
    public void LevelsScreenListsEveryLevelAndGoesBack()
    {
        Menu();
        // The Play indicator shows how many levels are available.
        Assert.Equal(App.GetAvailableLevelsCount().ToString(), TestHost.Find(Main + "Buttons/Play/Indicator/Text").GetComponent<Text>().text);
        Click(Main + "Buttons/Play");
        var elements = Engine.Live<LevelScrollElement>().ToList();
        Assert.Equal(App.LevelNames.Select(n => Sl.GetValue(n).ToUpper()), elements.Select(e => e.Text));
        Assert.Equal(App.LevelPrices.Select(p => p.ToString()), elements.Select(e => TestHost.Field<Text>(e, "_buyPrice").text));
        Assert.Equal(App.LevelNames.Select(n => !App.UserData.GetItemBuyStatus(n)), elements.Select(e => e.IsLocked));
        // IsEnoughMoney compares the price with the new install's 100 coins, so a price of 100 is
        // enough and 101 is not.
        Assert.Equal(App.LevelPrices.Select(p => p <= 100), elements.Select(e => e.IsEnoughMoney));
        // The levels screen replaces the main screen and shows Back and the white backdrop; Back
        // below undoes all of it.
        Assert.True(Active("Canvas/Back") && Active("Main Camera/WhiteBack") && !Active("Canvas/MainScreen"));
        Click("Canvas/Back");
        Assert.True(Active("Canvas/MainScreen") && !Active("Canvas/LevelsScreen") && !Active("Canvas/Back") && !Active("Main Camera/WhiteBack"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void BuyingALevelAsksTakesCoinsAndUnlocks(bool affordable)
    {
        Menu();
        Click(Main + "Buttons/Play");
        // By precedence this is p > 0 && ((p <= 100) == affordable), so i is the first paid level
        // whose affordability matches.
        int i = App.LevelPrices.FindIndex(p => p > 0 && p <= 100 == affordable);
        Click("Canvas/LevelsScreen/LevelSelectPanel/Content/Level(Clone)#" + (i + 1));
        // An unaffordable level opens no dialog at all.
        Assert.Equal(affordable ? string.Format(Sl.GetValue("BuyDialog"), Sl.GetValue(App.LevelNames[i]).ToUpper()) : null, Dialog);
        if (affordable) Click(Box + "Ok", 1.5f);
        Assert.Equal(!affordable, Engine.Live<LevelScrollElement>().ElementAt(i).IsLocked);
        Assert.Equal((100 - (affordable ? App.LevelPrices[i] : 0)).ToString(), TestHost.Find("Canvas/LevelsScreen/Coins").GetComponent<Text>().text);
        // After a restart, the coins and the unlock are read back from the saved data.
        TestHost.Restart();
        Assert.Equal(100 - (affordable ? App.LevelPrices[i] : 0), App.UserData.Coins.Value);
        Assert.Equal(affordable, App.UserData.GetItemBuyStatus(App.LevelNames[i]));
    }

    // Saves replays named as given (in that order), restarts the game and opens the Replays screen.
    static ReplayScrollElement[] Replays(params string[] names)
    {
        TestHost.Fresh();
        foreach (var name in names)
        {
            // Every save uses the first doll and level, the last vehicle, no props and a score of
            // 1234, and each save must succeed.
            Assert.True(ReplayManager.SaveReplay(name, new Replay(), new DismountData(App.DollNames[0], App.LevelNames[0], 0, App.VehicleNames.Last(), new string[0], 1234)));
            // The pause between saves keeps their times apart; the screen lists them in save
            // order, not by name.
            System.Threading.Thread.Sleep(50);
        }
        return OpenReplays();
    }

    // Restarts the game and opens the Replays screen.
    static ReplayScrollElement[] OpenReplays()
    {
        // The restart makes the screen read the replays back from disk.
        TestHost.Restart();
        TestHost.Load("Menu", 1f);
        Click(Main + "Buttons/Replays");
        return Engine.Live<ReplayScrollElement>().ToArray();
    }

    [Fact]
    public void ReplaysScreenListsReplaysSavedOnDisk()
    {
        Replays("Max", "Amy", "Zed");
        // A save that failed before its data file leaves a replay without it: the game starts and leaves it out.
        File.Copy(Path.Combine(Engine.DataPath, "Max.rpl"), Path.Combine(Engine.DataPath, "Half.rpl"));
        var elements = OpenReplays();
        Assert.Equal(new[] { "Max", "Amy", "Zed" }, elements.Select(e => e.ReplayName));
        // Row #2 is the second replay saved, Amy.
        Assert.Equal("Amy", TestHost.Find("Canvas/ReplaysScreen/ReplaySelectPanel/Content/Replay(Clone)#2/Content/Name").GetComponent<Text>().text);
        Assert.EndsWith(Sl.GetValue("Score") + ": 1234", TestHost.Field<Text>(elements[1], "_descText").text);
    }

    [Fact]
    public void DeletingAReplayAsksRemovesItsFilesAndHidesIt()
    {
        Replays("Mine");
        Click("Canvas/ReplaysScreen/ReplaySelectPanel/Content/Replay(Clone)/Content/Remove");
        Assert.Equal(string.Format(Sl.GetValue("ReplayDeleteDialog"), "Mine"), Dialog);
        Click(Box + "Ok");
        // Deleting removes both the .rpl and the .add file.
        Assert.False(File.Exists(Path.Combine(Engine.DataPath, "Mine.rpl")) || File.Exists(Path.Combine(Engine.DataPath, "Mine.add")));
        Assert.False(Active("Canvas/ReplaysScreen/ReplaySelectPanel/Content/Replay(Clone)"));
        // A fresh load of the menu confirms that the deleted replay stays gone.
        TestHost.Load("Menu", 1f);
        Click(Main + "Buttons/Replays");
        Assert.Empty(Engine.Live<ReplayScrollElement>());
    }

    [Fact]
    public void VideoCommunityButtonOpensIt()
    {
        // No names gives an empty Replays screen; only the button's log line is checked.
        Replays();
        Assert.Contains("[Everyplay] Show the video community", Output(() => Click("Canvas/ReplaysScreen/Everyplay")));
    }

    // Serves the notifications text from the stand-in server (stubs/NotificationServer) while the body runs. Mono reads
    // http_proxy once per process, so the proxy is set here through WebRequest.DefaultWebProxy instead.
    static void WithNotifications(string text, Action body)
    {
        var file = Path.Combine(Engine.DataPath, "notifications.txt");
        File.WriteAllText(file, text);
        var dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "stubs/NotificationServer/server.py"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        // The script is given the file and 0; the first line it prints is read as the port.
        var server = Process.Start(new ProcessStartInfo("python3", $"\"{dir}/stubs/NotificationServer/server.py\" \"{file}\" 0") { UseShellExecute = false, RedirectStandardOutput = true });
        var proxy = WebRequest.DefaultWebProxy;
        try
        {
            // Web requests go through the local process as their proxy. The finally puts back the
            // old proxy and kills the process even if body fails.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", int.Parse(server.StandardOutput.ReadLine()));
            body();
        }
        finally { WebRequest.DefaultWebProxy = proxy; server.Kill(); }
    }

    // A start of the game: notifications are fetched on the first menu start of a run.
    static void FirstMenuStart()
    {
        // _firstTime is set back to true, so this load counts as the first menu start and fetches
        // notifications.
        typeof(MainMenu).GetField("_firstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        TestHost.Load("Menu", 1f);
    }

    [Fact]
    public void NotificationsShowOneAtATimeAndAreRemembered()
    {
        TestHost.Fresh();
        // Three entries: "a" has a header, text, URL and a reward of 500; "empty" has only a
        // header and is skipped; "c" has a URL and shows 2.
        WithNotifications("[{\"name\":\"a\",\"header_en\":\"Hi\",\"text_en\":\"A\",\"url\":\"http://a.test/\",\"reward\":\"500\"},\n" +
            "{\"name\":\"empty\",\"header_en\":\"No text\"},{\"name\":\"c\",\"text_en\":\"C\",\"url\":\"http://c.test/\",\"shows\":\"2\"}]", () =>
        {
            FirstMenuStart();
            // The header and the text are joined with a blank line between them.
            Assert.Equal("Hi\n\nA", Dialog);
            // Ok opens the URL and moves on to the next notification.
            Assert.Contains("[OpenURL] http://a.test/", Output(() => Click(Box + "Ok")));
            Assert.Equal("C", Dialog);
            Click(Box + "Cancel");
            Assert.Null(Dialog);
            TestHost.Restart();
            // The reward of 500 is added to the starting 100.
            Assert.Equal(600, App.UserData.Coins.Value);
            FirstMenuStart();
            // "a" is remembered and not shown again, while "c", with shows 2, appears on the
            // second start and not on the third.
            Assert.Equal("C", Dialog);
            Click(Box + "Cancel");
            TestHost.Restart();
            FirstMenuStart();
            Assert.Null(Dialog);
        });
    }

    [Theory]
    [InlineData("0", true)]
    [InlineData("2", false)]
    [InlineData("99", false)]
    public void NotificationNeedsTheLevelOfItsGameProgress(string progress, bool shown)
    {
        TestHost.Fresh();
        WithNotifications("{\"name\":\"p\",\"gameProgress\":\"" + progress + "\",\"text_en\":\"P\"}{\"name\":\"q\",\"text_en\":\"Q\"}", () =>
        {
            FirstMenuStart();
            // gameProgress "0" lets P show; with "2" or "99", P is passed over for Q on a new
            // install.
            Assert.Equal(shown ? "P" : "Q", Dialog);
            // Here neither entry has a URL, and the box shows Ok without Cancel.
            Assert.True(Active(Box + "Ok") && !Active(Box + "Cancel"));
        });
    }

    [Fact]
    public void DialogIgnoresASecondShowAndFallsBackToItsOwnTexts()
    {
        Menu();
        MessageBox.Show("one", new MessageBoxConfig().SetOkButtonText("Yes").SetCancelButton());
        // A second Show while a box is open is ignored, so "one" stays up with its own texts.
        MessageBox.Show("two");
        Func<string> ok = () => TestHost.Find(Box + "Ok/Text").GetComponent<Text>().text;
        Assert.Equal(("one", "Yes", true), (Dialog, ok(), Active(Box + "Cancel")));
        Click(Box + "Ok");
        MessageBox.Show("three");
        // Without a config, the next box falls back to the localized OK text and no Cancel.
        Assert.Equal(("three", Sl.GetValue("OK"), false), (Dialog, ok(), Active(Box + "Cancel")));
        Click(Box + "Ok");
        int oks = 0;
        MessageBox.Show("four", new MessageBoxConfig().SetOkAction(text => oks++));
        Click(Box + "Ok", 0.1f);
        // The Ok action runs once: the second click does not run it again, and the box ends
        // closed.
        Click(Box + "Ok");
        Assert.Equal((1, false), (oks, MessageBox.IsShowing));
    }
}
