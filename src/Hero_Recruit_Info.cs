using UnityEngine;

/// <summary>
/// A knight a node offers for hire: a generated Hero_Info, the soldiers that come with it and
/// the gold it costs.
/// </summary>
public class Hero_Recruit_Info {

    public bool isEnemy;
    public Hero_Info heroInfo;
    public int soldierAmount;
    public int cost;

    /// <summary>
    /// The cost is 100 gold a level and 20 a stat level above the first, plus 2 a soldier, times
    /// costModifier.
    /// </summary>
    public Hero_Recruit_Info(bool isEnemy, int level, int health, int defense, int speed, int attack, int soldierAmount, float costModifier) {
        this.isEnemy = isEnemy;
        this.soldierAmount = soldierAmount;
        heroInfo = new Hero_Info(null, isEnemy);
        heroInfo.Setup(level, health, defense, speed, attack);
        cost = Mathf.RoundToInt(((level + 1) * 100 + (health + defense + speed + attack) * 20 + soldierAmount * 2) * costModifier);
    }

    private Hero_Recruit_Info() {
    }

    public static string Save_Static(Hero_Recruit_Info heroRecruitInfo) {
        string[] content = new string[] {
            heroRecruitInfo.isEnemy ? "1" : "0",
            heroRecruitInfo.heroInfo.Save(),
            "" + heroRecruitInfo.soldierAmount,
            "" + heroRecruitInfo.cost,
        };
        return string.Join("#HERORECRUITINFO#", content);
    }

    public static Hero_Recruit_Info Load(string save) {
        string[] content = MyUtils.SplitString(save, "#HERORECRUITINFO#");
        Hero_Recruit_Info heroRecruitInfo = new Hero_Recruit_Info();
        heroRecruitInfo.isEnemy = content[0] == "1";
        heroRecruitInfo.heroInfo = Hero_Info.Load(content[1]);
        heroRecruitInfo.soldierAmount = int.Parse(content[2]);
        heroRecruitInfo.cost = int.Parse(content[3]);
        return heroRecruitInfo;
    }
}
