/*
 * Plays announcer sounds for the player's kills: each non-mount agent removed by the main agent
 * goes to PlayKillSound, which counts both total kills and kills in the current streak. A streak
 * lasts while kills come within 15 of accumulated tick time of each other, tracked by a delay
 * timer that each kill restarts. Streak kills of two or more play a multi-kill sound and postpone
 * the total-kill milestone sound by 3, so the two do not overlap; a lone kill checks milestones at
 * once. All timers go through CallDelayFun.Instance, which DelayLogic sets.
 */
using LanriRen;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.MountAndBlade;

namespace KillEffect
{
    public class MissionKillLogic : MissionLogic
    {
        private readonly int[] KillLevel = {
            SoundEvent.GetEventIdFromString("Killing_Spree"),
            SoundEvent.GetEventIdFromString("Dominating"),
            SoundEvent.GetEventIdFromString("MegaKill"),
            SoundEvent.GetEventIdFromString("Unstoppable"),
            SoundEvent.GetEventIdFromString("WhickedSick"),
            SoundEvent.GetEventIdFromString("monster_kill"),
            SoundEvent.GetEventIdFromString("GodLike"),
            SoundEvent.GetEventIdFromString("HolyShit"),
        };
        /// <summary>
        /// Index 0 plays for the second kill in a streak; the streak count is clamped, so kills
        /// past the last entry keep replaying it.
        /// </summary>
        private readonly int[] ContinuousLevel = {
            SoundEvent.GetEventIdFromString("Double_Kill"),
            SoundEvent.GetEventIdFromString("triple_kill"),
            SoundEvent.GetEventIdFromString("UltraKill"),
            SoundEvent.GetEventIdFromString("Rampage"),
        };
        private readonly int Ownage = SoundEvent.GetEventIdFromString("Ownage");
        private readonly int FirstBlood = SoundEvent.GetEventIdFromString("firstblood");
        public int KillCount = 0;
        public int KillContinuous = 0; //连续击杀0不计入
        public DelayTimer KillDelayTimer;
        public DelayTimer WaitPlayKillLevelDelayTimer;
        public bool IsFirstBlood = false;
        public override void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow killingBlow)
        {
            base.OnAgentRemoved(affectedAgent, affectorAgent, agentState, killingBlow);
            // Mount deaths and removals with no attacker are ignored; the agent state is not
            // checked, so any removal by the main agent counts, not only death.
            if (!affectedAgent.IsMount && affectorAgent != null && affectorAgent.IsMainAgent)
            {
                PlayKillSound();
            }
        }
        public void PlayKillSound()
        {
            KillDelayTimer?.Stop();
            // Each kill cancels the pending reset and starts a new one, so the streak ends only
            // after 15 with no kill.
            KillDelayTimer = CallDelayFun.Call(15, () =>
              {
                  KillContinuous = 0;
              }) /*连续击杀计时器*/ ;

            KillContinuous++;
            KillCount++;
            if (!IsFirstBlood)
            {
                IsFirstBlood = true;
                Mission.MakeSound(FirstBlood, Mission.MainAgent.Position, false, true, -1, -1);
            }
            if (KillContinuous > 1)
            {
                // With four entries, a sixth streak kill gives 6 - 2 = 4, which is out of range,
                // so the count becomes 5 and index 3 plays again.
                if (KillContinuous - 2 >= ContinuousLevel.Length)
                {
                    KillContinuous = ContinuousLevel.Length + 1;
                }
                Mission.MakeSound(ContinuousLevel[KillContinuous - 2], Mission.MainAgent.Position, false, true, -1, -1);
                WaitPlayKillLevelDelayTimer?.Stop();
                // Restarting this wait means a quick run of kills announces a milestone only 3
                // after the last kill.
                WaitPlayKillLevelDelayTimer = CallDelayFun.Call(3, PlayKillLevel);
            }
            else
            {
                PlayKillLevel();
            }
        }
        private void PlayKillLevel()
        {
            // The first three kills never reach a milestone; this early exit also leaves any
            // pending wait untouched.
            if (KillCount > 3 && Mission.MainAgent != null)
            {
                // Cancels a pending delayed call, so a direct call after a lone kill supersedes
                // it.
                WaitPlayKillLevelDelayTimer?.Stop();
                WaitPlayKillLevelDelayTimer = null;
                for (var i = 0; i < KillLevel.Length; i++)
                {
                    // Milestones fall at every fourth kill: 4 kills gives index 0, and 32 kills
                    // gives index 7.
                    if (KillCount == 4 * (i + 1))
                    {
                        // Returning here stops a milestone kill that is also a multiple of ten,
                        // such as 20, from playing Ownage as well; 10, 30 and 40 can still reach
                        // it.
                        Mission.MakeSound(KillLevel[i], Mission.MainAgent.Position, false, true, -1, -1);
                        return;
                    }
                }
                //每杀死十个敌人且玩家队伍人数大于敌人
                if (KillCount % 10 == 0 && Mission.MainAgent.Team.ActiveAgents.Count > Mission.Teams.PlayerEnemy.ActiveAgents.Count)
                {
                    Mission.MakeSound(Ownage, Mission.MainAgent.Position, false, true, -1, -1);
                }
            }
        }
    }
}
