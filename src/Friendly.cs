/// <summary>
/// Base of the player-side soldiers (Friendly_*). Unit.IsEnemy is false for them.
/// </summary>
public abstract class Friendly : Unit {
}
