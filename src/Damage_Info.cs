/// <summary>
/// Damage an attacker deals, one amount per kind of target. Each receiver reads the field of its
/// own kind, for example a shielder reads shielder and a building reads building. The first
/// amount is the damage to the player's knight: 20 for a minion or a turret, 15 for an archer, 10
/// for a guided drone.
/// </summary>
public class Damage_Info {

    public int player;
    public int minion;
    public int shielder;
    public int arrow;
    public int hero;
    public int building;

    /// <summary>
    /// Only the damage to the player is given; every other kind takes 1.
    /// </summary>
    public Damage_Info(int player) : this(player, 1, 1, 1, 1, 1) {
    }

    public Damage_Info(int player, int minion, int shielder, int arrow, int hero, int building) {
        this.player = player;
        this.minion = minion;
        this.shielder = shielder;
        this.arrow = arrow;
        this.hero = hero;
        this.building = building;
    }
}
