/*
 * Gives an overmap node its own garrison army so the node can take part in overmap battles like a
 * hero can. Its team flag can be switched when the node changes hands. Save and the string
 * constructor store the node as an index, which is resolved into the node reference only during
 * SaveLoad.LinkReferences.
 */
using UnityEngine;

public class Overmap_NodeArmyHolder : IArmyHolder, IOvermapBattleable {

    public OvermapNode overmapNode;
    public Army army;
    public bool isEnemy; // Who owns the node
    public Overmap_Battle overmapBattle;

    public Overmap_NodeArmyHolder(OvermapNode overmapNode, bool isEnemy, int soldierAmount = -1) {
        this.isEnemy = isEnemy;
        this.overmapNode = overmapNode;
        // A value of -1 means a full garrison, taken from the node's armySoldierAmountMax.
        if (soldierAmount == -1) {
            soldierAmount = overmapNode.armySoldierAmountMax;
        }
        army = new Army(this, Army.Type.Building, soldierAmount);
    }

    /// <summary>
    /// Adopts an existing army, and the holder's team follows that army's team.
    /// </summary>
    public Overmap_NodeArmyHolder(OvermapNode overmapNode, Army army) {
        this.isEnemy = army.IsEnemy();
        this.overmapNode = overmapNode;
        this.army = army;
    }

    public Overmap_NodeArmyHolder(string save) {
        string[] content = MyUtils.SplitString(save, "#OVERMAPNODEARMYHOLDER#");
        int soldierAmount = int.Parse(content[1]);
        army = new Army(this, Army.Type.Building, soldierAmount);
        this.isEnemy = content[2] == "1";

        // Until this runs, overmapNode is null, so GetPosition and CanBeAttacked cannot be used
        // before references are linked.
        SaveLoad.LinkReferences += () => {
            overmapNode = MyUtils.Load_Index(Overmap.nodeList, content[0]);
        };
    }

    public void ChangeTeamIsEnemy(bool teamIsEnemy) {
        isEnemy = teamIsEnemy;
    }

    public void BeginOvermapBattle(Overmap_Battle overmapBattle) {
        this.overmapBattle = overmapBattle;
    }
    public void EndOvermapBattle() {
        overmapBattle = null;
    }

    public OvermapNode GetDefendingOvermapNode() {
        return overmapNode;
    }

    public void Update() {
    }


    public Vector3 GetPosition() {
        return overmapNode.GetPosition();
    }
    public bool IsEnemy() {
        return isEnemy;
    }
    public bool IsPlayer() {
        return false;
    }
    public bool IsDead() {
        return army.IsDepleted();
    }
    public Army GetArmy() {
        return army;
    }
    public bool CanBeAttacked() {
        // Nodes of type None are never valid targets; FindTarget skips any unit for which this
        // returns false.
        if (overmapNode.type == OvermapNode.Type.None) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// SaveLoad
    /// </summary>
    public static string Save_Static(Overmap_NodeArmyHolder single) {
        return single.Save();
    }

    public string Save() {
        string[] content = {
            "" + MyUtils.Save_Index(Overmap.nodeList, overmapNode),

            "" + army.soldierAmount,

            isEnemy ? "1" : "0"
        };
        return string.Join("#OVERMAPNODEARMYHOLDER#", content);
    }

    public static Overmap_NodeArmyHolder Load(string save) {
        // An empty string loads as no holder at all instead of a parsed object.
        if (save == "") {
            return null;
        }
        return new Overmap_NodeArmyHolder(save);
    }

}
