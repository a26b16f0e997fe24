using System;

/// <summary>
/// A knight a node offers for hire: a generated Hero_Info, the soldiers that come with it and
/// the gold it costs.
/// </summary>
public class Hero_Recruit_Info {

    public bool isEnemy;
    public Hero_Info heroInfo;
    public int soldierAmount;
    public int cost;

    public Hero_Recruit_Info(bool isEnemy, int level, int health, int defense, int speed, int attack, int soldierAmount, float costModifier) {
        throw new NotImplementedException();
    }

    public static string Save_Static(Hero_Recruit_Info heroRecruitInfo) {
        throw new NotImplementedException();
    }

    public static Hero_Recruit_Info Load(string save) {
        throw new NotImplementedException();
    }
}
