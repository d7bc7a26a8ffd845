// Plays the game's part: loads Module/ through the stand-in, opens a mission of two teams of 30 and
// replays the battle given as arguments (SECONDS or SECONDS:WHAT, WHAT being enemy, mount, ally or
// death), printing each sound with the mission time.
using System.Globalization;
using TaleWorlds.MountAndBlade;

var events = args.Select(arg => arg.Split(':'))
    .Select(parts => (Seconds: float.Parse(parts[0], CultureInfo.InvariantCulture), What: parts.Length > 1 ? parts[1] : "enemy"))
    .OrderBy(battleEvent => battleEvent.Seconds).ToList();
var mission = new Mission(30, 30);
foreach (var subModule in MBSubModuleBase.Load(Path.Combine(AppContext.BaseDirectory, "Module")))
{
    subModule.OnMissionBehaviourInitialize(mission);
}
mission.Start();
var player = mission.MainAgent;
var enemies = mission.Teams.PlayerEnemy.ActiveAgents;
var end = (events.Count > 0 ? events[^1].Seconds : 0) + 5;
var next = 0;
var printed = 0;
while (mission.Time < end)
{
    for (; next < events.Count && events[next].Seconds <= mission.Time + 0.05f; next++)
    {
        switch (events[next].What)
        {
            case "mount":
                mission.KillAgent(new Agent { IsMount = true }, mission.MainAgent);
                break;
            case "ally":
                mission.KillAgent(enemies[0], player.Team.ActiveAgents.Last());
                break;
            case "death":
                mission.KillAgent(player, enemies[0]);
                break;
            default:
                mission.KillAgent(enemies[0], mission.MainAgent);
                break;
        }
        Print();
    }
    mission.Tick(0.1f);
    Print();
}
mission.End();

void Print()
{
    for (; printed < mission.SoundsMade.Count; printed++)
    {
        Console.WriteLine($"{mission.Time,5:F1} s  {mission.SoundsMade[printed]}");
    }
}
