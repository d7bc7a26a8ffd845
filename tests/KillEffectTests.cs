using KillEffect;
using LanriRen;
using TaleWorlds.MountAndBlade;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class KillEffectTests
{
    private static Mission Start(int enemies = 30)
    {
        var mission = new Mission(30, enemies);
        foreach (var subModule in MBSubModuleBase.Load(Path.Combine(AppContext.BaseDirectory, "Module")))
        {
            subModule.OnMissionBehaviourInitialize(mission);
        }
        mission.Start();
        return mission;
    }

    private static void Tick(Mission mission, float seconds)
    {
        // Rounding makes 2.9f give 29 steps despite float error. A gap of 0 gives no steps, so
        // kills with the default gap happen at the same mission time.
        for (var i = 0; i < Math.Round(seconds * 10); i++) mission.Tick(0.1f);
    }

    private static void Kill(Mission mission, int count = 1, float gap = 0)
    {
        for (var i = 0; i < count; i++)
        {
            // KillAgent removes the enemy from ActiveAgents, so index 0 is a new enemy each time;
            // once the team is empty this throws.
            mission.KillAgent(mission.Teams.PlayerEnemy.ActiveAgents[0], mission.MainAgent);
            Tick(mission, gap);
        }
    }

    [Fact]
    public void LoadedSubModuleAddsDelayLogicThenKillLogic()
    {
        // Cleared first because an earlier test may have left an instance, so the NotNull check
        // proves that this Start set it.
        CallDelayFun.Instance = null;
        var mission = Start();
        Assert.Collection(mission.MissionBehaviours, b => Assert.IsType<DelayLogic>(b), b => Assert.IsType<MissionKillLogic>(b));
        Assert.NotNull(CallDelayFun.Instance);
    }

    [Fact]
    public void OnlyTheFirstKillPlaysFirstBlood()
    {
        var mission = Start();
        // The 16 s gap puts the second kill outside the 15 s streak window, so it plays nothing.
        Kill(mission, 1, 16);
        Assert.Equal(new[] { "firstblood" }, mission.SoundsMade);
        Kill(mission);
        Assert.Equal(new[] { "firstblood" }, mission.SoundsMade);
    }

    [Fact]
    public void KillsWithinFifteenSecondsPlayStreakSounds()
    {
        var mission = Start();
        // Six kills 1 s apart stay inside the window, so the sounds rise and the sixth repeats
        // Rampage.
        Kill(mission, 6, 1);
        Assert.Equal(new[] { "firstblood", "Double_Kill", "triple_kill", "UltraKill", "Rampage", "Rampage" }, mission.SoundsMade);
        // This makes 16 s after the sixth kill, so the streak has lapsed and a seventh kill adds
        // no sound.
        Tick(mission, 15);
        Kill(mission);
        Assert.Equal(6, mission.SoundsMade.Count);
    }

    [Fact]
    public void FourthKillAlonePlaysItsMilestoneAtOnce()
    {
        var mission = Start();
        // With 16 s between kills there is no streak: kills two and three are silent, and the
        // fourth plays Killing_Spree at once.
        Kill(mission, 3, 16);
        Kill(mission);
        Assert.Equal(new[] { "firstblood", "Killing_Spree" }, mission.SoundsMade);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MilestoneInAStreakWaitsThreeSecondsForALivingPlayer(bool playerDies)
    {
        var mission = Start();
        // A streak of four plays UltraKill and holds Killing_Spree back. Since 2.9 s have already
        // passed after the fourth kill, 0.3 s more crosses the 3 s wait.
        Kill(mission, 4, 2.9f);
        Assert.Equal("UltraKill", mission.SoundsMade.Last());
        if (playerDies) mission.KillAgent(mission.MainAgent, mission.Teams.PlayerEnemy.ActiveAgents[0]);
        Tick(mission, 0.3f);
        Assert.Equal(playerDies ? "UltraKill" : "Killing_Spree", mission.SoundsMade.Last());
    }

    [Theory]
    [InlineData(30, true)]
    [InlineData(40, false)]
    public void TenthKillPlaysOwnageWhileThePlayersTeamIsLarger(int enemies, bool ownage)
    {
        var mission = Start(enemies);
        // After ten kills 20 or 30 enemies remain against the player's 30, so only the 30-enemy
        // case has the larger player team.
        Kill(mission, 10, 16);
        Assert.Equal(ownage, mission.SoundsMade.Last() == "Ownage");
    }

    [Fact]
    public void NoSoundForAHorseAnAllysKillOrNoKiller()
    {
        var mission = Start();
        // Three kills that must stay silent: a mount with no team, an enemy killed by the second
        // member of the player's team, and an enemy with no killer. The 4 s tick leaves time for
        // any held sound.
        mission.KillAgent(new Agent { IsMount = true }, mission.MainAgent);
        mission.KillAgent(mission.Teams.PlayerEnemy.ActiveAgents[0], mission.MainAgent.Team.ActiveAgents[1]);
        mission.KillAgent(mission.Teams.PlayerEnemy.ActiveAgents[0], null);
        Tick(mission, 4);
        Assert.Empty(mission.SoundsMade);
    }

    [Fact]
    public void CountDecidesHowOftenATimerRuns()
    {
        var timers = new CallDelayFun();
        var twice = 0;
        var loops = 0;
        timers.DelayCall(1, () => twice++, 2);
        var forever = timers.DelayCall(1, () => loops++, -1);
        // Each 1.5 s update passes the 1 s delay, so the count-2 timer runs twice and leaves the
        // list, while the count -1 timer runs on all five updates and stays.
        for (var i = 0; i < 5; i++) timers.Update(1.5f);
        Assert.Equal(2, twice);
        Assert.Equal(5, loops);
        Assert.Equal(new[] { forever }, timers.DelayTimerList);
    }

    [Fact]
    public void ResetStartsTheCountAgain()
    {
        var runs = 0;
        var timer = new DelayTimer(1, () => runs++, 2);
        timer.Update(1.5f);
        // Reset after one run restores the full count, so two more runs follow, three in all.
        timer.Reset();
        timer.Update(1.5f);
        Assert.False(timer.IsEnd);
        timer.Update(1.5f);
        Assert.True(timer.IsEnd);
        Assert.Equal(3, runs);
    }

    [Fact]
    public void ThrowingOrClearingCallbackEndsThePassSafely()
    {
        var timers = new CallDelayFun();
        var runs = 0;
        timers.DelayCall(1, () => runs++);
        timers.DelayCall(1, timers.Clear);
        timers.DelayCall(1, () => throw new InvalidOperationException());
        // All three timers fall due in this one Update. The counter, added first, is expected
        // never to run, the list must end empty and the exception must not leave Update.
        timers.Update(2);
        Assert.Equal(0, runs);
        Assert.Empty(timers.DelayTimerList);
    }

    [Fact]
    public void StoppedTimerRunsItsCallbackOnlyWhenAsked()
    {
        var timers = new CallDelayFun();
        var stopped = 0;
        var asked = 0;
        // Stop() alone drops the callback, while Stop(true) is expected to run it exactly once.
        timers.DelayCall(1, () => stopped++).Stop();
        timers.DelayCall(1, () => asked++).Stop(true);
        timers.Update(2);
        Assert.Equal(0, stopped);
        Assert.Equal(1, asked);
    }

    [Fact]
    public void TimerSetInAMissionNeverRunsAfterItsEnd()
    {
        var runs = 0;
        var mission = Start();
        // Call goes through the static Instance that Start set. After End it must be null, and a
        // fresh mission ticked for 2 s must not run the old callback.
        CallDelayFun.Call(1, () => runs++);
        mission.End();
        Assert.Null(CallDelayFun.Instance);
        Tick(Start(), 2);
        Assert.Equal(0, runs);
    }
}
