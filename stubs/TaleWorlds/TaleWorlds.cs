// A plain stand-in for the game's TaleWorlds assemblies, not the game: only the types and members
// that KillEffect calls, plus the few calls with which the game loads a module and runs a mission.
// Sounds are recorded by name in Mission.SoundsMade instead of being played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;

namespace TaleWorlds.Library
{
    public struct Vec3
    {
    }
}

namespace TaleWorlds.Core
{
    /// <summary>
    /// Only Killed exists in this stub, while the game's AgentState also has states such as Active,
    /// Routed, Unconscious and Deleted, so KillAgent here can report nothing but a death.
    /// </summary>
    public enum AgentState
    {
        Killed
    }

    /// <summary>
    /// Empty in this stub, unlike the game's KillingBlow, which carries details of the blow such as
    /// its damage type.
    /// </summary>
    public struct KillingBlow
    {
    }
}

namespace TaleWorlds.Engine
{
    public static class SoundEvent
    {
        internal static readonly List<string> Names = new List<string>();

        public static int GetEventIdFromString(string eventName)
        {
            if (!Names.Contains(eventName)) Names.Add(eventName);
            return Names.IndexOf(eventName);
        }
    }
}

namespace TaleWorlds.MountAndBlade
{
    public class MBSubModuleBase
    {
        /// <summary>
        /// Reads folder/SubModule.xml and creates each SubModuleClassType from the assembly that its
        /// DLLName names, resolved by name from the running program.
        /// </summary>
        public static List<MBSubModuleBase> Load(string folder)
        {
            var subModules = new List<MBSubModuleBase>();
            foreach (var node in XDocument.Load(Path.Combine(folder, "SubModule.xml")).Descendants("SubModule"))
            {
                var dllName = node.Element("DLLName").Attribute("value").Value;
                var type = Assembly.Load(Path.GetFileNameWithoutExtension(dllName))
                    .GetType(node.Element("SubModuleClassType").Attribute("value").Value, true);
                subModules.Add((MBSubModuleBase)Activator.CreateInstance(type, true));
            }
            return subModules;
        }

        public virtual void OnMissionBehaviourInitialize(Mission mission)
        {
        }
    }

    public class MissionBehaviour
    {
        public Mission Mission { get; internal set; }

        public virtual void EarlyStart()
        {
        }

        public virtual void OnMissionTick(float dt)
        {
        }

        public virtual void OnClearScene()
        {
        }

        public virtual void OnAgentRemoved(Agent affectedAgent, Agent affectorAgent, AgentState agentState, KillingBlow killingBlow)
        {
        }
    }

    public class MissionLogic : MissionBehaviour
    {
    }

    public class Agent
    {
        public bool IsMount;
        public bool IsMainAgent;
        public Vec3 Position;
        public Team Team;
    }

    public class Team
    {
        public List<Agent> ActiveAgents = new List<Agent>();
    }

    public class MissionTeams
    {
        public Team PlayerEnemy;
    }

    public class Mission
    {
        public List<MissionBehaviour> MissionBehaviours = new List<MissionBehaviour>();
        public List<string> SoundsMade = new List<string>();
        public MissionTeams Teams = new MissionTeams();
        public Agent MainAgent;
        public float Time;

        /// <summary>
        /// Spawns the player's team, whose first agent is the player, and the enemy team.
        /// </summary>
        public Mission(int playerTeamSize, int enemyTeamSize)
        {
            var playerTeam = new Team();
            Teams.PlayerEnemy = new Team();
            for (var i = 0; i < playerTeamSize; i++)
            {
                playerTeam.ActiveAgents.Add(new Agent { Team = playerTeam, IsMainAgent = i == 0 });
            }
            for (var i = 0; i < enemyTeamSize; i++)
            {
                Teams.PlayerEnemy.ActiveAgents.Add(new Agent { Team = Teams.PlayerEnemy });
            }
            MainAgent = playerTeam.ActiveAgents[0];
        }

        public void AddMissionBehaviour(MissionBehaviour behaviour)
        {
            behaviour.Mission = this;
            MissionBehaviours.Add(behaviour);
        }

        public void MakeSound(int soundIndex, Vec3 position, bool soundCanBePredicted, bool isReliable, int relatedAgent1, int relatedAgent2)
        {
            SoundsMade.Add(SoundEvent.Names[soundIndex]);
        }

        public void Start()
        {
            MissionBehaviours.ForEach(behaviour => behaviour.EarlyStart());
        }

        public void Tick(float dt)
        {
            Time += dt;
            MissionBehaviours.ForEach(behaviour => behaviour.OnMissionTick(dt));
        }

        public void KillAgent(Agent affected, Agent affector)
        {
            affected.Team?.ActiveAgents.Remove(affected);
            if (affected.IsMainAgent) MainAgent = null;
            MissionBehaviours.ForEach(behaviour => behaviour.OnAgentRemoved(affected, affector, AgentState.Killed, new KillingBlow()));
        }

        public void End()
        {
            MissionBehaviours.ForEach(behaviour => behaviour.OnClearScene());
        }
    }
}
