// Tests of the Game scene's jobs (9, 15-26 of PLAN.md) through the example's scenes, and the shared helper
// that starts a dismount behind the integrity check as Game's START handler does before it.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public static class GamePlay
{
    /// <summary>A new install (Game's static choices cleared too, as in a new process) playing the level.</summary>
    public static Game Load(int level = 0, string lang = "en_US.UTF-8")
    {
        TestHost.Fresh(lang);
        foreach (var f in new[] { "_poseIndex", "_propNames", "_vehicleName", "_dollName", "_dismountsToVideo" })
        {
            var field = typeof(Game).GetField(f, BindingFlags.Static | BindingFlags.NonPublic);
            field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }
        App.CurrentLevelName = App.LevelNames[level];
        TestHost.Load("Game", 1.5f);
        return Game.Instanse;
    }

    /// <summary>What the START handler does before the integrity check: record, throw the doll (and vehicle), spawn.</summary>
    public static void StartDismount(Game game, float power = 1)
    {
        game.ReplayManager.StartRecord();
        var vehicle = App.IsNullOrDisabled(game.Vehicle) ? null : game.Vehicle;
        if (vehicle != null) game.Doll.HoldersBreakForce += vehicle.AddDollHoldersBreakForce;
        game.Doll.StartSimulate(power);
        game.Level.Spawn();
        if (vehicle != null) vehicle.StartSimulate(power);
        ((Action)typeof(Game).GetField("StartDismount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game))?.Invoke();
    }

    /// <summary>Runs until the end screen shows (or the time is up).</summary>
    public static bool RunToEnd(Game game, float seconds = 40)
    {
        var end = TestHost.Field<EndScreen>(game, "_endScreen");
        for (float t = 0; t < seconds && !end.gameObject.activeSelf; t += 0.25f) Engine.RunSeconds(0.25f);
        return end.gameObject.activeSelf;
    }
}

public class GameTests
{
    [Fact]
    public void Dismount_Experiment()
    {
        var game = GamePlay.Load();
        Engine.RunSeconds(1);
        TestHost.Do("click Canvas/Vehicle"); Engine.RunSeconds(0.5f);
        TestHost.Do("click Canvas/Window/Scroll/Content/Item(Clone)#" + Environment.GetEnvironmentVariable("VEH")); Engine.RunSeconds(0.5f);
        try { TestHost.Do("click MessageBox(Clone)/Window/Ok"); } catch { } Engine.RunSeconds(0.5f);
        Console.WriteLine("vehicle " + game.Vehicle + " coins " + game.Coins);
        GamePlay.StartDismount(game);
        for (int i = 0; i < 30; i++)
        {
            Engine.RunSeconds(0.5f);
            var spine = game.Doll.TransformToFollow;
            Console.WriteLine($"t={i * 0.5f + 0.5f} spine={spine.position} v={spine.GetComponent<Rigidbody>().velocity.magnitude:F2} score={game.ScorePanel.Score} " +
                string.Join(",", game.ScorePanel.Scores.Select(p => p.Key + "=" + p.Value)) + $" g={game.Doll.IsGrounded} " + string.Join(" ", game.Doll.GetComponentsInChildren<DollPart>(true).Select(d => d.name + (TestHost.Field<bool>(d, "_touchGround") ? "T" : "") + (TestHost.Field<GroundDedector>(d, "_collided") != null ? "C" + TestHost.Field<GroundDedector>(d, "_collided").name : ""))) + $" ts={Time.timeScale} end={TestHost.Field<EndScreen>(game, "_endScreen").gameObject.activeSelf} count={TestHost.Field<Text>(game, "_endCountText").text}");
        }
    }
}
