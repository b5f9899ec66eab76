/// <summary>
/// Indices into Player.playerAbilities; the order of that list in Player.Start must match.
/// </summary>
public enum PlayerIndex
{
    Solo = 0,
    Swarm = 1,
    SoloDash = 2,
    SwarmDash = 3
}
