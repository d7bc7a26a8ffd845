/*
 * Attaches the timer driver and the kill-announcement logic to every mission as it initializes.
 */
using TaleWorlds.MountAndBlade;

namespace KillEffect
{
    class KillEffectSub : MBSubModuleBase
    {
        public override void OnMissionBehaviourInitialize(Mission mission)
        {
            base.OnMissionBehaviourInitialize(mission);
            mission.AddMissionBehaviour(new DelayLogic());
            mission.AddMissionBehaviour(new MissionKillLogic());
        }
    }
}
