/*
 * Creates the shared delay-timer registry at mission start, advances its timers every tick, and
 * drops it when the scene clears.
 */
using LanriRen;
using TaleWorlds.MountAndBlade;

public class DelayLogic : MissionLogic
{
    public override void EarlyStart()
    {
        base.EarlyStart();
        CallDelayFun.Instance = new CallDelayFun();
    }
    public override void OnMissionTick(float dt)
    {
        CallDelayFun.Instance.Update(dt);
    }
    public override void OnClearScene()
    {
        base.OnClearScene();
        CallDelayFun.Instance.Clear();
        CallDelayFun.Instance = null;
    }
}
