/*
 * Holds the settings for one overmap node and converts them to a single delimited string and back.
 * Values that change with upgrades live in nested structs with one slot per upgrade level from 0
 * to 3, or one slot per step between levels for costs, and each struct's GetUpgradeLevel turns a
 * level number into a slot. Save joins the fields with a marker string, and the string constructor
 * splits on the same marker and reads the parts back by position. Each nested struct writes its
 * own marker-joined string into one slot. GetHideoutNodeInfo builds a preset that fills only the
 * level-3 slots.
 */
using System.Collections.Generic;

[System.Serializable]
public class OvermapNode_Info {

    public OvermapNode.Type type;
    public OvermapNode.NodeMap nodeMap;
    public int goldAmount;
    public int goldAmountMin;
    public int armySoldierAmountMin;
    public bool isEnemy;
    public int maxRoamerAmount;

    /// <summary>
    /// Per-level values; which slot applies depends on the level the caller passes to
    /// GetUpgradeLevel.
    /// </summary>
    public UpgradeInfoInt goldAmountMax;
    public UpgradeInfoInt armySoldierAmountMax;
    public UpgradeInfoInt difficulty;
    public UpgradeInfoFloat goldGenerateTimerMax;
    public UpgradeInfoFloat soldierSpawnTimerMax;

    // Hideout Preset
    public int presetUpgradeLevel;
    public UpgradeInfoHeroes nodeHeroes;

    // Node Properties
    public UpgradeLevelCost upgradeLevelCost;
    public HeroRecruitInfoData heroRecruitInfoData;

    public OvermapNode_Info() { }

    /// <summary>
    /// Reads sixteen slots by fixed position, so the order here must match the array in Save. A
    /// string with fewer slots throws IndexOutOfRangeException, and a non-numeric slot makes
    /// int.Parse throw FormatException.
    /// </summary>
    public OvermapNode_Info(string save) {
        string[] content = MyUtils.SplitString(save, "#OVERMAPNODEINFO#");
        type = MyUtils.GetEnumFromString<OvermapNode.Type>(content[0]);
        nodeMap = MyUtils.GetEnumFromString<OvermapNode.NodeMap>(content[1]);
        goldAmount = int.Parse(content[2]);
        goldAmountMin = int.Parse(content[3]);
        armySoldierAmountMin = int.Parse(content[4]);
        // Any text other than "1" reads as false, which matches the "1"/"0" written by Save.
        isEnemy = content[5] == "1";
        maxRoamerAmount = int.Parse(content[6]);

        // Each nested value arrives as its own marker-joined string and is parsed by that struct's
        // Load, which uses a different marker from the outer one.
        goldAmountMax = UpgradeInfoInt.Load(content[7]);
        armySoldierAmountMax = UpgradeInfoInt.Load(content[8]);
        difficulty = UpgradeInfoInt.Load(content[9]);
        goldGenerateTimerMax = UpgradeInfoFloat.Load(content[10]);
        soldierSpawnTimerMax = UpgradeInfoFloat.Load(content[11]);

        presetUpgradeLevel = int.Parse(content[12]);
        nodeHeroes = UpgradeInfoHeroes.Load(content[13]);

        upgradeLevelCost = UpgradeLevelCost.Load(content[14]);
        heroRecruitInfoData = HeroRecruitInfoData.Load(content[15]);

    }

    /// <summary>
    /// Writes fields in the order the string constructor reads them, so a new field must go at the
    /// same index in both places. Enum fields are written by name through string concatenation.
    /// </summary>
    public string Save() {
        string[] content = {
            "" +type,
            "" +nodeMap,
            "" +goldAmount,
            "" +goldAmountMin,
            "" +armySoldierAmountMin,
            isEnemy ? "1" : "0",
            "" +maxRoamerAmount,
            goldAmountMax.Save(),
            armySoldierAmountMax.Save(),
            difficulty.Save(),
            goldGenerateTimerMax.Save(),
            soldierSpawnTimerMax.Save(),
            ""+presetUpgradeLevel,
            nodeHeroes.Save(),
            upgradeLevelCost.Save(),
            heroRecruitInfoData.Save()
        };
        return string.Join("#OVERMAPNODEINFO#", content);
    }

    public static OvermapNode_Info Load(string save) {
        return new OvermapNode_Info(save);
    }

    /// <summary>
    /// Levels 0 to 2 can still be raised and level 3 cannot. Any other value, such as 4 or -1,
    /// falls to the default label and returns true.
    /// </summary>
    public static bool CanUpgradeLevel(int upgradeLevel) {
        switch (upgradeLevel) {
            default:
            case 0:
            case 1:
            case 2:
                return true;
            case 3:
                return false;
        }
    }


    // Create Presets
    public static OvermapNode_Info GetHideoutNodeInfo() {
        // Only the level-3 slot of each per-level value is set, so levels 0 to 2 read as 0, or as
        // null for the hero lists. nodeMap, maxRoamerAmount, upgradeLevelCost and
        // heroRecruitInfoData keep their default values.
        OvermapNode_Info overmapNodeInfo = new OvermapNode_Info();
        overmapNodeInfo.type = OvermapNode.Type.Hideout;
        overmapNodeInfo.goldAmount = 0;
        overmapNodeInfo.goldAmountMin = 0;
        overmapNodeInfo.armySoldierAmountMin = 0;
        overmapNodeInfo.isEnemy = false;
        overmapNodeInfo.goldAmountMax = new UpgradeInfoInt { _3 = 100000 };
        overmapNodeInfo.armySoldierAmountMax = new UpgradeInfoInt { _3 = 50 };
        overmapNodeInfo.difficulty = new UpgradeInfoInt { _3 = 4 };
        overmapNodeInfo.goldGenerateTimerMax = new UpgradeInfoFloat { _3 = 1.5f };
        overmapNodeInfo.soldierSpawnTimerMax = new UpgradeInfoFloat { _3 = 0.3f };
        // Matches the level-3 slots filled above, so GetUpgradeLevel(presetUpgradeLevel) reads
        // them; for example, goldAmountMax gives 100000.
        overmapNodeInfo.presetUpgradeLevel = 3;
        overmapNodeInfo.nodeHeroes = new UpgradeInfoHeroes { _3 = new List<Hero_Info.Preset_Hero>() };
        return overmapNodeInfo;
    }

    /// <summary>
    /// One integer per upgrade level. Because it is a struct, assigning it copies all four slots.
    /// </summary>
    [System.Serializable]
    public struct UpgradeInfoInt {
        public int _0;
        public int _1;
        public int _2;
        public int _3;

        /// <summary>
        /// Expects exactly the four values Save writes, in order from _0 to _3.
        /// </summary>
        public UpgradeInfoInt(string save) {
            string[] content = MyUtils.SplitString(save, "#UPGRADEINFOINT#");
            _0 = int.Parse(content[0]);
            _1 = int.Parse(content[1]);
            _2 = int.Parse(content[2]);
            _3 = int.Parse(content[3]);
        }

        /// <summary>
        /// Maps levels 0 to 3 to their slots. Any other level falls to the default label and
        /// returns _0, so GetUpgradeLevel(5) gives the level-0 value.
        /// </summary>
        public int GetUpgradeLevel(int upgradeLevel) {
            switch (upgradeLevel) {
                default:
                case 0: return _0;
                case 1: return _1;
                case 2: return _2;
                case 3: return _3;
            }
        }

        public string Save() {
            string[] content = {
                ""+_0,
                ""+_1,
                ""+_2,
                ""+_3,
            };
            return string.Join("#UPGRADEINFOINT#", content);
        }

        public static UpgradeInfoInt Load(string save) { return new UpgradeInfoInt(save); }
    }

    [System.Serializable]
    public struct UpgradeInfoFloat {
        public float _0;
        public float _1;
        public float _2;
        public float _3;

        /// <summary>
        /// float.Parse reads with the current culture, and the string concatenation in Save formats
        /// with it too, so a value such as 1.5 round-trips when both run under the same culture.
        /// </summary>
        public UpgradeInfoFloat(string save) {
            string[] content = MyUtils.SplitString(save, "#UPGRADEINFOFLOAT#");
            _0 = float.Parse(content[0]);
            _1 = float.Parse(content[1]);
            _2 = float.Parse(content[2]);
            _3 = float.Parse(content[3]);
        }

        /// <summary>
        /// Uses the same mapping as the integer version, so out-of-range levels return _0.
        /// </summary>
        public float GetUpgradeLevel(int upgradeLevel) {
            switch (upgradeLevel) {
                default:
                case 0: return _0;
                case 1: return _1;
                case 2: return _2;
                case 3: return _3;
            }
        }

        public string Save() {
            string[] content = {
                ""+_0,
                ""+_1,
                ""+_2,
                ""+_3,
            };
            return string.Join("#UPGRADEINFOFLOAT#", content);
        }
        public static UpgradeInfoFloat Load(string save) { return new UpgradeInfoFloat(save); }
    }

    [System.Serializable]
    public struct UpgradeInfoHeroes {
        public List<Hero_Info.Preset_Hero> _0;
        public List<Hero_Info.Preset_Hero> _1;
        public List<Hero_Info.Preset_Hero> _2;
        public List<Hero_Info.Preset_Hero> _3;

        /// <summary>
        /// Each slot is itself a list joined with its own marker, and its elements are loaded one
        /// by one as enum values by name.
        /// </summary>
        public UpgradeInfoHeroes(string save) {
            string[] content = MyUtils.SplitString(save, "#UPGRADEINFOHEROES#");
            _0 = MyUtils.Load_List<Hero_Info.Preset_Hero>(content[0], s => MyUtils.GetEnumFromString<Hero_Info.Preset_Hero>(s), "#PRESETHEROLIST#");
            _1 = MyUtils.Load_List<Hero_Info.Preset_Hero>(content[1], s => MyUtils.GetEnumFromString<Hero_Info.Preset_Hero>(s), "#PRESETHEROLIST#");
            _2 = MyUtils.Load_List<Hero_Info.Preset_Hero>(content[2], s => MyUtils.GetEnumFromString<Hero_Info.Preset_Hero>(s), "#PRESETHEROLIST#");
            _3 = MyUtils.Load_List<Hero_Info.Preset_Hero>(content[3], s => MyUtils.GetEnumFromString<Hero_Info.Preset_Hero>(s), "#PRESETHEROLIST#");
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes made by the caller show up in
        /// this struct's slot.
        /// </summary>
        public List<Hero_Info.Preset_Hero> GetUpgradeLevel(int upgradeLevel) {
            switch (upgradeLevel) {
                default:
                case 0: return _0;
                case 1: return _1;
                case 2: return _2;
                case 3: return _3;
            }
        }
        /// <summary>
        /// Writes each preset hero by its enum name, the form the constructor reads back.
        /// </summary>
        public string Save() {
            string[] content = {
             MyUtils.Save_List<Hero_Info.Preset_Hero>(_0, presetHero=>""+presetHero, "#PRESETHEROLIST#"),
             MyUtils.Save_List<Hero_Info.Preset_Hero>(_1, presetHero=>""+presetHero, "#PRESETHEROLIST#"),
             MyUtils.Save_List<Hero_Info.Preset_Hero>(_2, presetHero=>""+presetHero, "#PRESETHEROLIST#"),
             MyUtils.Save_List<Hero_Info.Preset_Hero>(_3, presetHero=>""+presetHero, "#PRESETHEROLIST#"),
            };
            return string.Join("#UPGRADEINFOHEROES#", content);
        }
        public static UpgradeInfoHeroes Load(string save) {
            return new UpgradeInfoHeroes(save);
        }
    }

    // Lvl 0 to 1, 1 to 2 and 2 to 3
    [System.Serializable]
    public struct UpgradeLevelCost {
        public int _0_1;
        public int _1_2;
        public int _2_3;
        public UpgradeLevelCost(string save) {
            string[] content = MyUtils.SplitString(save, "#UPGRADELEVELCOST#");
            _0_1 = int.Parse(content[0]);
            _1_2 = int.Parse(content[1]);
            _2_3 = int.Parse(content[2]);
        }
        /// <summary>
        /// Takes the current level and returns the cost of the next step; for example, level 1
        /// returns _1_2. Level 3 or any other value falls to the default label and returns _0_1,
        /// and CanUpgradeLevel is the check that returns false for level 3.
        /// </summary>
        public int GetUpgradeLevel(int upgradeLevel) {
            switch (upgradeLevel) {
                default:
                case 0: return _0_1;
                case 1: return _1_2;
                case 2: return _2_3;
            }
        }
        public string Save() {
            string[] content = {
                ""+_0_1, ""+_1_2, ""+_2_3
            };
            return string.Join("#UPGRADELEVELCOST#", content);
        }
        public static UpgradeLevelCost Load(string save) { return new UpgradeLevelCost(save); }
    }


    [System.Serializable]
    public struct HeroRecruitInfoData {
        /// <summary>
        /// Ranges are kept as min/max pairs. This struct only stores and serializes them and never
        /// checks that min is at most max.
        /// </summary>
        public int amountMin, amountMax;
        public int levelMin, levelMax;
        public int healthMin, healthMax;
        public int defenseMin, defenseMax;
        public int speedMin, speedMax;
        public int attackMin, attackMax;
        public float costModifierMin, costModifierMax;

        public int soldierAmountMin, soldierAmountMax;

        /// <summary>
        /// Reads sixteen slots in the order Save writes them, two per pair, min before max.
        /// </summary>
        public HeroRecruitInfoData(string save) {
            string[] content = MyUtils.SplitString(save, "#HERORECRUITINFODATA#");
            amountMin = int.Parse(content[0]);
            amountMax = int.Parse(content[1]);
            levelMin = int.Parse(content[2]);
            levelMax = int.Parse(content[3]);
            healthMin = int.Parse(content[4]);
            healthMax = int.Parse(content[5]);
            defenseMin = int.Parse(content[6]);
            defenseMax = int.Parse(content[7]);
            speedMin = int.Parse(content[8]);
            speedMax = int.Parse(content[9]);
            attackMin = int.Parse(content[10]);
            attackMax = int.Parse(content[11]);
            costModifierMin = float.Parse(content[12]);
            costModifierMax = float.Parse(content[13]);
            soldierAmountMin = int.Parse(content[14]);
            soldierAmountMax = int.Parse(content[15]);
        }

        public string Save() {
            string[] content = {
                ""+amountMin, ""+amountMax,
                ""+levelMin, ""+levelMax,
                ""+healthMin, ""+healthMax,
                ""+defenseMin, ""+defenseMax,
                ""+speedMin, ""+speedMax,
                ""+attackMin, ""+attackMax,
                ""+costModifierMin, ""+costModifierMax,
                ""+soldierAmountMin, ""+soldierAmountMax
            };
            return string.Join("#HERORECRUITINFODATA#", content);
        }
        public static HeroRecruitInfoData Load(string save) { return new HeroRecruitInfoData(save); }
    }
}
