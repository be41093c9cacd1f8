// Tests of the rules the Game scene rests on, in the Game scene: Doll's scoring, DollPart's damage
// thresholds, GroundDedector's walk, Vehicle's engine and broken parts, Bomb's chain, Level's spawns,
// ScorePanel's goal feeding and popups, EndScreen's stats and coins, and goals at the end of a dismount.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameRulesTests
{
    /// <summary>The first level with the first goal of the type, the vehicle and (when tnt) the TNT prop as last choices.</summary>
    static Game Load(GoalType type, string vehicle = null, bool tnt = false, Func<Goal, bool> goal = null)
    {
        // The setup delegate runs before the level is built, so the goal index and prop list it
        // writes are the ones the new Game reads.
        return GamePlay.Load(vehicle: vehicle, setup: () =>
        {
            // Picks the first goal of the type whose Additional is null or empty and that passes
            // the optional filter. If none matches, FindIndex gives -1 and -1 is saved.
            App.UserData.GoalIndex.SetAndSave(App.Goals.FindIndex(g => g.Type == type && string.IsNullOrEmpty(g.Additional) && (goal == null || goal(g))));
            // Looks for the first prop whose prefab has a Bomb, inactive children included, with
            // private _isTNT set. This runs even when tnt is false, and First throws if no prop
            // has one.
            var prop = App.PropNames.First(n => Resources.Load<Prop>("Props/" + n).GetComponentsInChildren<Bomb>(true).Any(b => TestHost.Field<bool>(b, "_isTNT")));
            // Writes Game's private static _propNames: with tnt it is the TNT prop name followed
            // by null, and without tnt it is null.
            typeof(Game).GetField("_propNames", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, tnt ? new[] { prop, null } : null);
        });
    }

    /// <summary>
    /// Matches by GameObject name; First throws if the doll has no part of that name.
    /// </summary>
    static DollPart Part(Game game, string name) { return game.Doll.GetComponentsInChildren<DollPart>().First(p => p.name == name); }

    /// <summary>The doll thrown (with the least power) high above everything, so nothing but the test touches it.</summary>
    static Game InTheAir(GoalType goal = GoalType.Score)
    {
        var game = Load(goal);
        game.Doll.transform.position += new Vector3(0, 200, 0);
        game.Doll.StartSimulate(0);
        return game;
    }

    /// <summary>
    /// Builds a Collision and sets its private collider by reflection, so a test can send
    /// OnCollisionEnter or OnCollisionExit as if the part touched the other's collider.
    /// </summary>
    static Collision HitBy(Component other)
    {
        var hit = new Collision();
        typeof(Collision).GetField("m_Collider", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(hit, other.GetComponent<Collider>());
        return hit;
    }

    [Fact]
    public void AirScoresEveryHalfSecondWithAGrowingMultiplierAndFlipsEveryTurn()
    {
        var game = InTheAir();
        // 2.2 s covers four half-second air ticks, each scoring 100 times its tick number: 100 +
        // 200 + 300 + 400 = 1000.
        Engine.RunSeconds(2.2f);
        Assert.Equal(100 + 200 + 300 + 400, game.ScorePanel.Scores[ScoreType.Air]);
        Assert.Equal("air x4 +400", TestHost.Field<Text>(TestHost.Field<ScoreElement>(game.ScorePanel, "_last"), "_text").text);
        Assert.Equal(DollBehaviourType.Fly, game.Doll.Behaviour);
        Assert.InRange(game.Doll.TotalAirTime, 2.1f, 2.3f);
        var spine = game.Doll.TransformToFollow.GetComponent<Rigidbody>();
        // Spins the spine about z at 7 each frame for up to 120 frames, and stops as soon as one
        // flip is counted.
        for (int i = 0; i < 120 && game.Doll.TotalFlipCount == 0; i++) { spine.angularVelocity = new Vector3(0, 0, 7); Engine.Frame(); }
        Assert.Equal(1, game.Doll.TotalFlipCount);
        Assert.Equal(200, game.ScorePanel.Scores[ScoreType.Flip]);
        var arm = game.Doll.GetComponentsInChildren<DollPart>().First(p => p.name == "armLU");
        // A spring of 7 with weight 1; the loop then checks for 60 frames that nothing in the
        // flying doll resets it.
        arm.SetSpring(new[] { new JointSpring { spring = 7 } }, new[] { 1f });
        for (int i = 0; i < 60; i++) { Engine.Frame(); Assert.Equal(7, arm.GetComponent<HingeJoint>().spring.spring); }
    }

    [Theory]
    [InlineData("footL", 9, 0, 0, 1f)]      // under MinDamage: nothing
    [InlineData("spine2", 30, 45, 0, 1f)]   // a hit: damage x multiplier, no bone
    [InlineData("armLU", 60, 60, 120, 1f)]  // over DamageToBrake: a broken bone, scored x (breaks + 1)
    [InlineData("head", 60, 120, 240, 0.2f)] // a broken head: slow motion, dead, off the vehicle
    public void DamageScoresHitsAndBrokenBonesAndSlowsTimeOnHeadAndSpine(string part, int damage, int regular, int bone, float timeScale)
    {
        // Worked numbers from the data: spine2 turns 30 into 45 regular, so its multiplier is 1.5.
        // The head turns 60 into 120, so its multiplier is 2, and one break doubles that to 240
        // bone points.
        var game = InTheAir(GoalType.Bones);
        Part(game, part).Damage(damage, new[] { Vector3.zero });
        Assert.Equal(regular, game.ScorePanel.Scores[ScoreType.Regular]);
        Assert.Equal(bone, game.ScorePanel.Scores[ScoreType.BoneBreak]);
        Assert.Equal(timeScale, Time.timeScale);
        // A Bones goal counts broken bones, so its value is 1 only when the hit broke one.
        Assert.Equal(bone > 0 ? 1 : 0, App.UserData.GoalValue.Value);
        Assert.Equal(part != "head", game.Doll.IsAlive);
        Engine.RunSeconds(0.2f);
        // After 0.2 s a broken head leaves the doll in Relax; any other part leaves it in Fly.
        Assert.Equal(part == "head" ? DollBehaviourType.Relax : DollBehaviourType.Fly, game.Doll.Behaviour);
    }

    [Fact]
    public void ATornPartScoresByItsCountTakesNoMoreDamageAndATornHeadKillsTheDoll()
    {
        var game = InTheAir();
        // Destroying a part's hinge joint tears that part off.
        foreach (var name in new[] { "armLL", "head" }) UnityEngine.Object.Destroy(Part(game, name).GetComponent<HingeJoint>());
        Engine.RunSeconds(0.1f);
        Assert.Equal(new[] { "armLL", "head" }, game.Doll.TearedParts.OrderBy(n => n));
        // Each torn part at index i of TearedParts scores (int)(DamageMultiplier * 75 * (5 + i)).
        // For example, multiplier 1 at index 0 gives 375, and multiplier 2 at index 1 gives 900.
        Assert.Equal(game.Doll.TearedParts.Select((n, i) => (int)(Part(game, n).DamageMultiplier * 75 * (5 + i))).Sum(), game.ScorePanel.Scores[ScoreType.Dismembered]);
        // Damage to a torn part adds nothing to Regular.
        Part(game, "head").Damage(60, new[] { Vector3.zero });
        Assert.Equal(0, game.ScorePanel.Scores[ScoreType.Regular]);
        Assert.Equal(DollBehaviourType.Relax, game.Doll.Behaviour);
    }

    [Fact]
    public void GroundIsFoundThroughUnbrokenJointsAndTheBodyLastBumpedInto()
    {
        var game = Load(GoalType.Score);
        var ground = game.Level.GetComponentInChildren<Ground>();
        var spine = Part(game, "spine1");
        Assert.False(spine.CheckForGrounded());
        // A foot touching the ground grounds every part joined to it, spine and head included.
        Part(game, "footL").SendMessage("OnCollisionEnter", HitBy(ground));
        Assert.True(spine.CheckForGrounded() && Part(game, "head").CheckForGrounded());
        // Removing legLL's joint cuts the foot off from the rest of the chain, so the spine is no
        // longer grounded.
        UnityEngine.Object.Destroy(Part(game, "legLL").GetComponent<HingeJoint>());
        Engine.RunFrames(1);
        Assert.False(spine.CheckForGrounded());
        // armRL bumping into the still-grounded foot counts as ground for armRL's side of the
        // body.
        Part(game, "armRL").SendMessage("OnCollisionEnter", HitBy(Part(game, "footL")));
        Assert.True(spine.CheckForGrounded());
        // Once the foot leaves the ground, the bump into it no longer grounds the spine either.
        Part(game, "footL").SendMessage("OnCollisionExit", HitBy(ground));
        Assert.False(spine.CheckForGrounded());
    }

    [Fact]
    public void TheEngineFollowsTheSlowestMotorWheelAndStopsWhenEveryOneIsBroken()
    {
        var game = Load(GoalType.VehicleParts, "Truck");
        game.Vehicle.StartSimulate(1);
        var wheels = game.Vehicle.GetComponentsInChildren<VehicleWheel>();
        // Each wheel's hinge motor force lies between 36 and 44.
        Assert.All(wheels, w => Assert.InRange(w.HingeJoint.motor.force, 36f, 44f));
        Engine.RunSeconds(0.5f);
        Assert.True(wheels.Min(w => w.AngularSpeed) > 0);
        // The engine sound follows the slowest wheel: an angular speed of 360 gives 360 * 60 / 720
        // = 30.
        Assert.Equal(wheels.Min(w => w.AngularSpeed) * 60 / 720, game.Vehicle.EngineAudioValue, 4);
        int broken = game.Vehicle.GetBrokenPartsCount(), score = game.ScorePanel.Scores[ScoreType.VehicleBreak];
        // A VehicleParts goal tracks the vehicle's broken part count.
        Assert.Equal(broken, App.UserData.GoalValue.Value);
        foreach (var wheel in wheels)
        {
            // Sends the break message with a large force and then removes the joint, as a real
            // joint break would.
            wheel.SendMessage("OnJointBreak", 1.2e9f);
            UnityEngine.Object.Destroy(wheel.HingeJoint);
        }
        Engine.RunFrames(2);
        // With no working motor wheel the engine value is -1 and its audio is muted.
        Assert.Equal(-1, game.Vehicle.EngineAudioValue);
        Assert.True(game.Vehicle.GetComponentInChildren<EngineAudio>().IsMuted);
        Assert.Equal(broken + 2, game.Vehicle.GetBrokenPartsCount());
        // Two more broken parts, each worth round((10 * 2 + 2 * 0.25) * 100) = 2050, add 4100 to
        // VehicleBreak.
        Assert.Equal(score + 2 * Mathf.RoundToInt((10 * 2 + 2 * 0.25f) * 100), game.ScorePanel.Scores[ScoreType.VehicleBreak]);
        Assert.Equal(broken + 2, App.UserData.GoalValue.Value);
    }

    [Fact]
    public void ABlownTntSetsOffTheOneBesideItAndBothCountForTheTntGoal()
    {
        var game = Load(GoalType.TNT, null, true);
        var tnt = TestHost.Find("Game/prop0").GetComponentsInChildren<Bomb>();
        tnt[0].Blow(0);
        Engine.RunSeconds(0.5f);
        // Both bombs are hidden within 0.5 s of blowing only the first, and both count toward the
        // goal.
        Assert.All(tnt, b => Assert.False(b.Renderer.enabled));
        Assert.Equal(2, App.UserData.GoalValue.Value);
        Engine.RunSeconds(2);
        // After 2 more seconds both bombs are destroyed, so the Unity null comparison holds.
        Assert.All(tnt, b => Assert.True(b == null));
    }

    [Fact]
    public void SpawnersDropTheirPicksOverTimeAndAReplayPutsTheSamePicksAtOnce()
    {
        var game = Load(GoalType.Score);
        // Recording starts before Spawn, so the spawned bodies can join the replay elements.
        game.ReplayManager.StartRecord();
        game.Level.Spawn();
        var spawner = game.Level.Spawners[0];
        // Spawn stores one id array per spawner, each as long as that spawner's _amount.
        Assert.Equal(game.Level.Spawners.Length, Level.SpawnIds.Count);
        Assert.Equal(TestHost.Field<int>(spawner, "_amount"), Level.SpawnIds[0].Length);
        int recorded = TestHost.Field<ReplaySystem.BaseReplayElement[]>(game.ReplayManager, "_replayElements").Length;
        var dropped = new System.Collections.Generic.HashSet<string>();
        // Collects the names of every body that appears under the first spawner over 270 frames.
        for (int i = 0; i < 270; i++) { dropped.UnionWith(spawner.GetComponentsInChildren<Rigidbody>().Select(b => b.name)); Engine.Frame(); }
        Assert.Equal(Level.SpawnIds[0].Length, dropped.Count);
        Assert.Equal(recorded + 3, TestHost.Field<ReplaySystem.BaseReplayElement[]>(game.ReplayManager, "_replayElements").Length);
        var replayLevel = UnityEngine.Object.Instantiate(Resources.Load<Level>("Levels/" + game.Level.Name));
        // Replay spawning places every recorded pick at once, named spawned0 upward, kinematic and
        // at the spawner's position.
        replayLevel.SpawnForReplay(Level.SpawnIds);
        var placed = replayLevel.Spawners[0].GetComponentsInChildren<Rigidbody>();
        Assert.Equal(Enumerable.Range(0, dropped.Count).Select(i => "spawned" + i), placed.Select(b => b.name));
        Assert.All(placed, b => Assert.True(b.isKinematic && b.transform.position == replayLevel.Spawners[0].transform.position));
    }

    [Theory]
    [InlineData(GoalType.Score, null, 30)]
    [InlineData(GoalType.ScoreWithoutVehicle, null, 30)]
    [InlineData(GoalType.ScoreWithoutVehicle, "Shop Cart", 0)]
    [InlineData(GoalType.Flips, null, 0)]
    public void ScoreFeedsOnlyScoreGoalsAndScoreWithoutVehicleGoalsWithoutAVehicle(GoalType goal, string vehicle, float fed)
    {
        var game = Load(goal, vehicle);
        // Of these cases, 30 reaches the goal only for Score, and for ScoreWithoutVehicle when no
        // vehicle is loaded.
        game.ScorePanel.AddScore(30, ScoreType.Regular);
        Assert.Equal(fed, App.UserData.GoalValue.Value);
        // A disabled panel ignores the second 30, so both Score and Regular stay at 30.
        game.ScorePanel.IsDisabled = true;
        game.ScorePanel.AddScore(30, ScoreType.Regular);
        Assert.Equal(new[] { 30, 30 }, new[] { game.ScorePanel.Score, game.ScorePanel.Scores[ScoreType.Regular] });
    }

    [Fact]
    public void PopupsSumPointsOfTheSameDescriptionWhileTheLastLivesAndFadeAway()
    {
        var panel = Load(GoalType.Score).ScorePanel;
        Func<string[]> shown = () => TestHost.Find("Canvas/ScorePanel/Popups").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        // Two "air" scores 0.3 s apart share one popup that reads "air +300". The 50 with its last
        // argument false shows no popup but still counts in Score.
        panel.AddScore(100, ScoreType.Air, "air");
        Engine.RunSeconds(0.3f);
        panel.AddScore(200, ScoreType.Air, "air");
        panel.AddScore(50, ScoreType.Regular, null, false);
        Engine.RunFrames(1);
        Assert.Equal(new[] { "air +300" }, shown());
        // A score with no description shows a bare "+40".
        panel.AddScore(40, ScoreType.Regular);
        panel.AddScore(200, ScoreType.Flip, "flip");
        Engine.RunFrames(1);
        Assert.Equal(new[] { "air +300", "+40", "flip +200" }, shown());
        // After 1.5 s every popup has faded, so the next flip starts a new popup rather than
        // summing onto the old one.
        Engine.RunSeconds(1.5f);
        Assert.Empty(shown());
        panel.AddScore(200, ScoreType.Flip, "flip");
        Engine.RunFrames(1);
        Assert.Equal(new[] { "flip +200" }, shown());
        // 100 + 200 + 50 + 40 + 200 + 200 = 790.
        Assert.Equal(790, panel.Score);
    }

    [Theory]
    [InlineData(150, 4, null)]        // 4.5 rounds to even
    [InlineData(50, 2, "Shop Cart")]  // 1.5 rounds to even
    public void TheEndScreenPaysThreePercentAndShowsTheVehicleRowsOnlyWithAVehicle(int score, int coins, string vehicle)
    {
        var game = Load(GoalType.Score, vehicle);
        game.ScorePanel.AddScore(score, ScoreType.Regular);
        TestHost.Field<EndScreen>(game, "_endScreen").Show(game.Doll, game.Vehicle, game.ScorePanel.Scores, game.Goal, false, null);
        Engine.RunSeconds(1.5f);
        // Coins start at 100; the screen pays 3 percent of the score, so 150 gives 4.5 and rounds
        // to 4.
        Assert.Equal(100 + coins, App.UserData.Coins.Value);
        Assert.Equal(coins.ToString(), TestHost.Find("Canvas/EndScreen/Stats/coins").GetComponent<Text>().text);
        Assert.Equal(score + "", TestHost.Find("Canvas/EndScreen/Stats/damage").GetComponent<Text>().text);
        Assert.Equal(vehicle != null, TestHost.Find("Canvas/EndScreen/Stats/vehicleBreaking").activeSelf);
        Assert.Equal(vehicle != null, TestHost.Find("Canvas/EndScreen/Stats/vehicleBreakingLabel").activeSelf);
        Assert.True(TestHost.Find("Canvas/EndScreen/Stats/dismemberment").activeSelf);
        // The New button's indicator shows the number of available levels.
        Assert.Equal(App.GetAvailableLevelsCount(), TestHost.Find("Canvas/EndScreen/Menu/New").GetComponent<Indicator>().Value);
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(false, false)]
    [InlineData(true, false)] // a goal for one dismount starts over
    public void AtTheEndACompletedGoalPaysItsRewardAndTheNextOneShowsElseProgressIsKeptOrCleared(bool once, bool complete)
    {
        // Picks a goal whose InOneDismount equals once. When complete is false, only a goal with
        // Amount 20000 or more is picked.
        var game = Load(GoalType.Score, null, false, g => g.InOneDismount == once && (complete || g.Amount >= 20000));
        var goal = game.Goal;
        int index = App.UserData.GoalIndex.Value;
        if (complete) game.CompleteGoal();
        GamePlay.StartDismount(game);
        Assert.True(GamePlay.RunToEnd(game));
        float progress = App.UserData.GoalValue.Value;
        Engine.RunSeconds(3);
        // Expected pay is 3 percent of the final score, rounded, plus the goal's reward only when
        // the goal was completed.
        int paid = Mathf.RoundToInt(game.ScorePanel.Score * 0.03f) + (complete ? goal.Reward : 0);
        Assert.Equal(100 + paid, App.UserData.Coins.Value);
        Assert.Equal(index + (complete ? 1 : 0), App.UserData.GoalIndex.Value);
        var text = TestHost.Find("Canvas/EndScreen/Goal/Text").GetComponent<Text>().text;
        // A completed goal moves the index on and shows the next goal. Otherwise the same
        // description is shown, followed by a bracketed line.
        if (complete) Assert.Equal(App.Goals[index + 1].Description, text);
        else Assert.StartsWith(goal.Description + "\n(", text);
        // Progress is cleared when the goal was completed or is a one-dismount goal; otherwise it
        // keeps the dismount's score.
        Assert.Equal(complete || goal.InOneDismount ? 0 : game.ScorePanel.Score, progress);
        TestHost.Restart();
        // The saved progress survives a restart.
        Assert.Equal(progress, App.UserData.GoalValue.Value);
    }
}
