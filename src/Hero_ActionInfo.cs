/// <summary>
/// Describes one special action a knight can perform in battle (Hero_Info.SpawnHeroAction).
/// </summary>
public class Hero_ActionInfo {

    public enum Type {
        FovAttack,
    }

    public Type type;

    public Hero_ActionInfo(Type type) {
        this.type = type;
    }
}
