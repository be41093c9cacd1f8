// Tests of the Game scene through the example's scenes, and GamePlay, the shared
// helper that loads a level as a new install and starts a dismount behind the integrity check.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Shared by the game tests: Load gives every test the same starting state, StartDismount repeats
/// the START release steps without reaching the integrity check, and RunToEnd steps frames until
/// the end screen is up.
/// </summary>
public static class GamePlay
{
    /// <summary>
    /// A new install in that language (Game's static last choices cleared too, as in a new process) playing a
    /// level with that vehicle as the last choice; setup runs on the new install before the scene loads.
    /// </summary>
    public static Game Load(int level = 0, string lang = "en_US.UTF-8", string vehicle = null, Action setup = null)
    {
        // Fresh resets the saved data for the language, but Game's statics live on across scene
        // loads, so the loop below resets them separately.
        TestHost.Fresh(lang);
        // Each named static goes back to its type's default, as in a new process: a value-type
        // field gets a new zero instance (0 for an int index), and a reference field gets null.
        foreach (var f in new[] { "_poseIndex", "_propNames", "_vehicleName", "_dollName", "_dismountsToVideo" })
        {
            var field = typeof(Game).GetField(f, BindingFlags.Static | BindingFlags.NonPublic);
            field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }
        // _vehicleName is then set to the requested vehicle; null leaves the doll without one, and
        // the doll then uses the NoVehicle poses, as the pose test checks.
        typeof(Game).GetField("_vehicleName", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, vehicle);
        // setup runs after the statics are reset but before the scene loads, so anything it saves
        // is what Game reads when it starts.
        setup?.Invoke();
        // level indexes App.LevelNames, so an index past its end throws before any scene loads.
        App.CurrentLevelName = App.LevelNames[level];
        // The Game scene is loaded and run for 1.5 seconds, so its start-up has already happened
        // when Game.Instanse is read.
        TestHost.Load("Game", 1.5f);
        return Game.Instanse;
    }

    /// <summary>
    /// What the START handler does before the integrity check: record, throw the doll (held on its vehicle)
    /// with the power, show EJECT, spawn, throw the vehicle, raise StartDismount.
    /// </summary>
    public static void StartDismount(Game game, float power = 1)
    {
        // Recording begins before anything moves, in the same order as the START handler.
        game.ReplayManager.StartRecord();
        // A vehicle that is null or disabled counts as none, so both the holder force hook and the
        // vehicle throw below are skipped.
        var vehicle = App.IsNullOrDisabled(game.Vehicle) ? null : game.Vehicle;
        // The vehicle's handler is subscribed to the doll's HoldersBreakForce event before the
        // doll is thrown, so it is in place for the whole dismount.
        if (vehicle != null) game.Doll.HoldersBreakForce += vehicle.AddDollHoldersBreakForce;
        game.Doll.StartSimulate(power);
        // EJECT slides in only while the doll is still holding its vehicle.
        if (game.Doll.IsHoldVehicle) App.TweenFromLeft(TestHost.Field<MyButton>(game, "_ejectButton").transform, false);
        game.Level.Spawn();
        if (vehicle != null) vehicle.StartSimulate(power);
        ((Action)typeof(Game).GetField("StartDismount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game))?.Invoke();
    }

    /// <summary>Runs until the end screen shows (false when it doesn't within the time).</summary>
    public static bool RunToEnd(Game game, float seconds = 40)
    {
        var end = TestHost.Field<EndScreen>(game, "_endScreen").gameObject;
        // The bound turns seconds into frames: with a frame time of 0.02 s, the default 40 s
        // allows 2000 frames. The loop stops early once the end screen's own object is active.
        for (int i = 0; i < seconds / Engine.FrameTime && !end.activeSelf; i++) Engine.Frame();
        return end.activeSelf;
    }
}

/// <summary>
/// Each test drives the Game scene by clicking paths, then checks what the game computed: poses,
/// shop windows, props mode, scores, the end screen, pause and parallax.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Items + n is the n-th cloned entry of the selection window, counted from 1, so Items + "2"
    /// matches Listed()[1]. Box is the window of the message box.
    /// </summary>
    const string Items = "Canvas/Window/Scroll/Content/Item(Clone)#", Box = "MessageBox(Clone)/Window/";

    /// <summary>
    /// Each command is followed by engine time, so the click's tweens, dialogs and scene loads have
    /// run before the asserts.
    /// </summary>
    static void Do(string command, float wait = 0.6f) { TestHost.Do(command); Engine.RunSeconds(wait); }
    static string Text(string path) { return TestHost.Find(path).GetComponent<Text>().text; }
    /// <summary>
    /// A missing object counts as not shown, and activeInHierarchy is false when any parent is
    /// inactive.
    /// </summary>
    static bool Shown(string path) { var go = TestHost.Find(path); return go != null && go.activeInHierarchy; }
    static object Static(string name) { return typeof(Game).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); }
    /// <summary>
    /// Entries come back in hierarchy order, which the tests compare with the catalogue order in
    /// App.
    /// </summary>
    static ScrollElement[] Listed() { return TestHost.Find("Canvas/Window/Scroll/Content").GetComponentsInChildren<ScrollElement>(); }
    static Vector3 Spine(DollPose pose)
    {
        // "spine1" is looked up in the pose's _names, and that index picks the position from the
        // parallel _positions list. The tests compare this with the doll's TransformToFollow after
        // the pose is applied.
        return TestHost.Field<List<Vector3>>(pose, "_positions")[TestHost.Field<List<string>>(pose, "_names").IndexOf("spine1")];
    }

    [Fact]
    public void AnUnlockedLevelPlayedFromTheLevelsScreenLoadsInTheGameScene()
    {
        GamePlay.Load();
        TestHost.Load("Menu", 1);
        Do("click Canvas/MainScreen/Buttons/Play");
        // Entry #1 is the first level, which a new install already has unlocked; the two seconds
        // cover the load into Game.
        Do("click Canvas/LevelsScreen/LevelSelectPanel/Content/Level(Clone)#1", 2);
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Equal(App.LevelNames[0], Game.Instanse.Level.Name);
        // The level waits at START with the doll still idle.
        Assert.True(Shown("Canvas/Start") && !Game.Instanse.Doll.IsSimulating);
    }

    [Fact]
    public void ALevelStartsWithTheLastChoiceTipGoalBestScoreCoinsAndNewItems()
    {
        GamePlay.Load();
        App.UserData.SetAndSaveLevelRecord(App.LevelNames[0], 1234);
        // Next moves the pose index to 1, and the reload below shows that the record and the pose
        // survive a scene load.
        Do("click Canvas/Next");
        // Only 0.1 s runs here, so the tip is caught before its fade-in ends; the 1.4 s below
        // brings the total to the same 1.5 s as Load.
        TestHost.Load("Game", 0.1f);
        Func<float> tipAlpha = () => TestHost.Find("Canvas/Tip").GetComponent<Text>().color.a;
        Assert.True(tipAlpha() < 1f, "the tip starts faded out");
        Engine.RunSeconds(1.4f);
        var game = Game.Instanse;
        Assert.Equal(new[] { App.LevelNames[0], App.DollNames[0] }, new[] { game.Level.Name, game.Doll.Name });
        Assert.Null(game.Vehicle);
        Assert.Equal(Spine(Resources.LoadAll<DollPose>("Poses/NoVehicle/")[1]), game.Doll.TransformToFollow.position);
        Assert.True(Shown("Canvas/Tip") && tipAlpha() == 1f, "the tip fades in at the start");
        Assert.Equal(game.Goal.Description + "\n" + game.Goal.GetAmountDescription(), Text("Canvas/Goal/Text"));
        Assert.Equal(Sl.GetValue("BEST") + ": 1234", Text("Canvas/ScorePanel/Best"));
        // A new install starts with 100 coins, the base that the purchase tests subtract from.
        Assert.Equal("100", Text("Canvas/Coins"));
        var counts = new[] { App.GetAvailableVehiclesCount(), App.GetAvailablePropsCount(), App.GetAvailableDollsCount() };
        Assert.True(counts.All(c => c > 0));
        // Each button's New badge shows the available count for its catalogue, in the order
        // Vehicle, Props, Char.
        Assert.Equal(counts, new[] { "Vehicle", "Props", "Char" }.Select(b => int.Parse(Text("Canvas/" + b + "/New"))));
    }

    [Theory]
    [InlineData(null, "Poses/NoVehicle/")]
    [InlineData("Shop Cart", "Poses/Shop Cart/")]
    public void PrevAndNextPoseGoRoundTheVehiclesPoses(string vehicle, string folder)
    {
        var game = GamePlay.Load(vehicle: vehicle);
        var poses = Resources.LoadAll<DollPose>(folder);
        // Load resets the pose index, so the doll starts at pose 0 of the vehicle's folder.
        Assert.Equal(Spine(poses[0]), game.Doll.TransformToFollow.position);
        Do("click Canvas/Next");
        Assert.Equal(Spine(poses[1]), game.Doll.TransformToFollow.position);
        Do("click Canvas/Next");
        // Next and then Prev: with two poses, for example, the index runs 0, 1, 0 (Next wraps
        // around), then 1 (Prev wraps back), which is the last pose.
        Do("click Canvas/Prev");
        Assert.Equal(Spine(poses[poses.Length - 1]), game.Doll.TransformToFollow.position);
    }

    [Fact]
    public void TheVehicleWindowListsPricesAndLocksSelectsAndBuysWithAConfirmation()
    {
        var game = GamePlay.Load();
        Do("click Canvas/Vehicle");
        Assert.Equal(Sl.GetValue("VEHICLE SELECT"), Text("Canvas/Window/Header/Title"));
        Assert.Equal(App.VehicleNames, Listed().Select(e => e.Name));
        Assert.Equal(App.VehiclePrices, Listed().Select(e => e.Price));
        // Only the first vehicle is unlocked at the start.
        Assert.Equal(new[] { false, true, true }, Listed().Select(e => e.IsLocked));
        // The second entry is locked but still clickable, so clicking it (Items + "2") brings up
        // the buy dialog with that entry's text.
        Assert.Equal(new[] { true, true, false }, Listed().Select(e => e.Button.interactable));
        Do("click " + Items + "2");
        Assert.Equal(string.Format(Sl.GetValue("BuyDialog"), Listed()[1].Text), Text(Box + "Text"));
        // Ok buys and selects in one step: the vehicle's clone is spawned and its price is taken
        // from the 100 coins.
        Do("click " + Box + "Ok", 1);
        Assert.Equal(App.VehicleNames[1] + "(Clone)", game.Vehicle.name);
        Assert.True(App.UserData.GetItemBuyStatus(App.VehicleNames[1]) && App.UserData.Coins.Value == 100 - App.VehiclePrices[1]);
        // Reloading shows that the choice is kept in _vehicleName across scenes.
        TestHost.Load("Game", 1.5f);
        Assert.Equal(App.VehicleNames[1] + "(Clone)", Game.Instanse.Vehicle.name);
        Do("click Canvas/Vehicle");
        // The first entry of the vehicle list means no vehicle, and making a choice closes the
        // window.
        Do("click " + Items + "1", 1);
        Assert.Null(Game.Instanse.Vehicle);
        Assert.False(Shown("Canvas/Window"));
    }

    [Fact]
    public void TheCharacterWindowBuysAndSelectsADoll()
    {
        var game = GamePlay.Load();
        Do("click Canvas/Char");
        Assert.Equal(App.DollNames, Listed().Select(e => e.Name));
        Do("click " + Items + "2");
        Do("click " + Box + "Ok", 1);
        // The second doll entry is the one named Zombie.
        Assert.Equal("Zombie", game.Doll.Name);
        Assert.Equal(100 - App.DollPrices[1], App.UserData.Coins.Value);
        // The camera is retargeted to the new doll's followed transform.
        Assert.Same(game.Doll.TransformToFollow, TestHost.Field<CameraFollow>(game, "_cameraFollow").Target);
        Do("click Canvas/Char");
        Do("click " + Items + "1", 1);
        Assert.Equal("Simple", game.Doll.Name);
        // After two swaps, only one Doll is still live.
        Assert.Single(Engine.Live<Doll>());
    }

    [Fact]
    public void PropsModeOpensTheWindowForTheClickedPlaceholderAndPlacesTheBoughtProp()
    {
        var game = GamePlay.Load();
        var level = "Game/" + App.LevelNames[0] + "(Clone)/";
        // Props mode turns START into DONE and shows the level's placeholders.
        Do("click Canvas/Props", 1);
        Assert.Equal(Sl.GetValue("DONE"), Text("Canvas/Start/Text"));
        Assert.True(Shown(level + "Placeholder2"));
        Do("click " + level + "Placeholder2");
        Assert.Equal(Sl.GetValue("PROPS SELECT"), Text("Canvas/Window/Header/Title"));
        Assert.Equal(App.PropNames, Listed().Select(e => e.Name));
        Do("click " + Items + "2");
        Do("click " + Box + "Ok", 1);
        // The prop bought for Placeholder2 appears as "prop1" under Game, and index 1 of
        // _propNames holds its name.
        var prop = TestHost.Find("Game/prop1");
        Assert.Equal(App.PropNames[1], ((string[])Static("_propNames"))[1]);
        Assert.True(App.UserData.GetItemBuyStatus(App.PropNames[1]));
        Assert.Equal(TestHost.Find(level + "Placeholder2").transform.position, prop.transform.position);
        // Going from 100 to 40 coins means this prop cost 60.
        Assert.Equal(40, game.Coins);
        // DONE leaves props mode: the label goes back to START, the placeholders hide, and the
        // dismount does not start.
        Do("click Canvas/Start", 1);
        Assert.Equal(Sl.GetValue("START"), Text("Canvas/Start/Text"));
        Assert.False(Shown(level + "Placeholder2"));
        Assert.False(game.Doll.IsSimulating);
    }

    [Fact]
    public void HoldingStartPulsesThePowerBarAndReleasingItStartsTheDismountThenQuitsAtTheIntegrityCheck()
    {
        var game = GamePlay.Load();
        var bar = TestHost.Field<PowerBar>(game, "_powerBar");
        // A hold without a release keeps the bar moving, so two readings taken 0.4 s apart differ.
        TestHost.Do("hold Canvas/Start");
        Engine.RunSeconds(0.3f);
        float first = bar.Value;
        Engine.RunSeconds(0.4f);
        Assert.True(first > 0 && bar.Value > 0 && bar.Value != first, first + " " + bar.Value);
        // Release runs the real START handler, which records and throws the doll, then asks to
        // quit at the integrity check; that is why the other tests use GamePlay.StartDismount.
        TestHost.Do("release Canvas/Start");
        Assert.True(game.Doll.IsSimulating && game.ReplayManager.IsRecording);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void BehindTheCheckTheMovingDollScoresAndFeedsTheGoal()
    {
        var game = GamePlay.Load();
        // With the check skipped, the scene keeps running, so four seconds of movement can score.
        GamePlay.StartDismount(game);
        Engine.RunSeconds(4);
        var scores = game.ScorePanel.Scores;
        Assert.True(scores[ScoreType.Air] > 0 && scores[ScoreType.Regular] > 0 && scores[ScoreType.BoneBreak] > 0, string.Join(",", scores));
        // The total score is the sum over every score type.
        Assert.Equal(scores.Values.Sum(), game.ScorePanel.Score);
        Assert.Equal(Sl.GetValue("SCORE") + ": " + game.ScorePanel.Score, Text("Canvas/ScorePanel/Score"));
        Assert.Equal(GoalType.Score, game.Goal.Type);
        // The level's goal is of Score type, so its progress value equals the score.
        Assert.Equal(game.ScorePanel.Score, App.UserData.GoalValue.Value);
    }

    [Fact]
    public void EjectThrowsTheDollOffItsHolders()
    {
        var game = GamePlay.Load(vehicle: "Shop Cart");
        Do("click Canvas/Char");
        Do("click " + Items + "2");
        Do("click " + Box + "Ok", 1);
        // With power 0, the doll is still holding the cart after 0.1 s, so EJECT is showing.
        GamePlay.StartDismount(game, 0);
        Engine.RunSeconds(0.1f);
        Assert.True(game.Doll.Name == "Zombie" && game.Doll.IsHoldVehicle && Shown("Canvas/Eject"));
        Do("click Canvas/Eject", 0.1f);
        Assert.False(game.Doll.IsHoldVehicle);
        // Eject gives an upward kick: right after it, the followed body's vertical speed is over
        // 3.
        Assert.True(game.Doll.TransformToFollow.GetComponent<Rigidbody>().velocity.y > 3);
        Engine.RunSeconds(1);
        // EJECT hides once the doll no longer holds the vehicle.
        Assert.False(Shown("Canvas/Eject"));
    }

    [Theory]
    [InlineData(0, "LEVEL RECORD")]
    [InlineData(999999, "DISMOUNT COMPLETED")]
    public void TheEndCountsDownThenShowsTheRecordOrCompletionTheStatsCoinsAndReplay(int record, string key)
    {
        var game = GamePlay.Load();
        // Any score beats a record of 0, which gives LEVEL RECORD and fireworks; 999999 is not
        // beaten, which gives DISMOUNT COMPLETED.
        App.UserData.SetAndSaveLevelRecord(game.Level.Name, record);
        GamePlay.StartDismount(game);
        var count = TestHost.Field<Text>(game, "_endCountText");
        bool counted = false;
        // The countdown is given up to 600 frames to reach "3" before the end screen is awaited.
        for (int i = 0; i < 600 && !counted; i++) { Engine.Frame(); counted = count.gameObject.activeSelf && count.text == "3"; }
        Assert.True(counted);
        Assert.True(GamePlay.RunToEnd(game));
        int flips = game.Doll.TotalFlipCount; // the doll goes on moving: the stats hold the count at the end
        Engine.RunSeconds(1.5f);
        // Coins are 3% of the score, rounded: a score of 1234 gives 37.02, so 37.
        int score = game.ScorePanel.Score, coins = Mathf.RoundToInt(score * 0.03f);
        Assert.Equal(Sl.GetValue(key), count.text);
        // The saved record becomes the larger of the old record and the new score.
        Assert.Equal(Math.Max(record, score), App.UserData.GetLevelRecord(game.Level.Name));
        Assert.Equal(record == 0, ParticlesManager.Get("FireWorks").GetComponent<ParticleSystem>().particleCount > 0);
        Assert.Equal(coins.ToString(), Text("Canvas/EndScreen/Stats/coins"));
        Assert.Equal(100 + coins, App.UserData.Coins.Value);
        // The flips stat holds the count after the first "(": the text from there up to the next
        // space is parsed.
        Assert.Equal(flips, int.Parse(Text("Canvas/EndScreen/Stats/flips").Split('(')[1].Split(' ')[0]));
        Assert.True(Shown("Canvas/Replay") && Shown("Canvas/EndScreen/Again"));
        // The replay data keeps the level and the final score.
        Assert.Equal(new object[] { game.Level.Name, score }, new object[] { App.ReplayData.LevelName, App.ReplayData.Score });
        Assert.NotEmpty(App.Replay.Curves);
    }

    [Fact]
    public void PauseResumesOrGoesToTheMenu()
    {
        GamePlay.Load();
        Do("click Canvas/Pause");
        Assert.Equal(Sl.GetValue("PauseDialog"), Text(Box + "Text"));
        // Pause stops time; Ok below resumes it, and Cancel leaves for the Menu.
        Assert.Equal(0, Time.timeScale);
        Do("click " + Box + "Ok", 1);
        Assert.Equal(1, Time.timeScale);
        Do("click Canvas/Pause");
        Do("click " + Box + "Cancel", 1.5f);
        Assert.Equal("Menu", Application.loadedLevelName);
    }

    [Theory]
    [InlineData("Again", "Game", "Shop Cart")]
    [InlineData("Menu", "Menu", null)]
    public void TheEndScreenPlaysAgainOrLeavesForTheMenu(string button, string scene, string vehicleAfter)
    {
        var game = GamePlay.Load(vehicle: "Shop Cart");
        GamePlay.StartDismount(game);
        Assert.True(GamePlay.RunToEnd(game));
        Engine.RunSeconds(2);
        Do("click Canvas/EndScreen/" + button, 1.5f);
        Assert.Equal(scene, Application.loadedLevelName);
        // Again keeps the vehicle choice in _vehicleName, while Menu clears it to null.
        Assert.Equal(vehicleAfter, Static("_vehicleName"));
        // Again loads a new Game instance, with the doll idle again.
        if (scene == "Game") Assert.True(Game.Instanse != game && !Game.Instanse.Doll.IsSimulating);
    }

    [Fact]
    public void AfterFiveDismountsTheFreeCoinsWindowPlaysAnAdAndAddsCoins()
    {
        var game = GamePlay.Load();
        // Five full dismounts, each restarted with Again; the FreeCoins button must stay hidden
        // before each one.
        for (int i = 0; i < 5; i++)
        {
            Assert.False(Shown("Canvas/FreeCoins"));
            GamePlay.StartDismount(game);
            Assert.True(GamePlay.RunToEnd(game));
            Engine.RunSeconds(2);
            Do("click Canvas/EndScreen/Again", 1.5f);
            // Again loads a new scene, so the instance is read again.
            game = Game.Instanse;
        }
        // The reward grows with the goal index: at GoalIndex 2 it is 250 + 20 = 270.
        int coins = game.Coins, reward = 250 + App.UserData.GoalIndex.Value * 10;
        Do("click Canvas/FreeCoins");
        Assert.Equal(reward.ToString(), Text("Canvas/FreeCoinsWindow/Coins"));
        Do("click Canvas/FreeCoinsWindow/Watch", 3.5f);
        Assert.Equal(coins + reward, App.UserData.Coins.Value);
        Assert.False(Shown("Canvas/FreeCoinsWindow") || Shown("Canvas/FreeCoins"));
        // Show(null) opens the window directly, to check that Cancel closes it.
        TestHost.Field<FreeCoinsWindow>(game, "_freeCoinsWindow").Show(null);
        Engine.RunSeconds(0.5f);
        Do("click Canvas/FreeCoinsWindow/Cancel");
        Assert.False(Shown("Canvas/FreeCoinsWindow"));
    }

    [Fact]
    public void ResetDuringADismountReloadsTheScene()
    {
        var game = GamePlay.Load();
        GamePlay.StartDismount(game);
        Engine.RunSeconds(1);
        // During a dismount, Start acts as a reset: the scene reloads with a new instance that is
        // idle, not recording, and at a score of 0.
        Do("click Canvas/Start", 1);
        Assert.NotSame(game, Game.Instanse);
        Assert.False(Game.Instanse.Doll.IsSimulating || Game.Instanse.ReplayManager.IsRecording);
        Assert.Equal(0, Game.Instanse.ScorePanel.Score);
    }

    [Fact]
    public void TheParallaxBackgroundFollowsTheCameraByItsStrength()
    {
        var game = GamePlay.Load();
        var follow = TestHost.Field<CameraFollow>(game, "_cameraFollow");
        // Following is off, so only the manual camera move below shifts the view.
        follow.IsFollowTarget = false;
        follow.SetPositionToTarget();
        Engine.RunFrames(1);
        var far = Engine.Live<Parallax>().ToArray();
        var start = far.Select(p => p.transform.position).ToArray();
        // The camera moves +10 in x and -4 in y. Each layer moves the same way scaled by its
        // Strength, so Strength 0.5 gives +5 and -2, checked to 3 decimals.
        follow.transform.position += new Vector3(10, -4, 0);
        Engine.RunFrames(1);
        for (int i = 0; i < far.Length; i++)
        {
            Assert.Equal(start[i].x + far[i].Strength * 10, far[i].transform.position.x, 3);
            Assert.Equal(start[i].y - far[i].Strength * 4, far[i].transform.position.y, 3);
        }
    }
}
