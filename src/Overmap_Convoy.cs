/*
 * Moves a convoy carrying gold and an army from one overmap node toward a target node of its own
 * side. Each Update moves it in a straight line unless its army or its target is in a current
 * battle. When the target changes side, the convoy switches to the nearest same-side castle, and
 * it reports arrival to Overmap once within one speed length. It takes part in overmap battles
 * through IOvermapBattleable, and Overmap removes it when its army is depleted. Save stores both
 * nodes as indices into Overmap.nodeList, and loading resolves them later through
 * SaveLoad.LinkReferences.
 */
using UnityEngine;
using UnityEngine.UI;

public class Overmap_Convoy : IArmyHolder, IOvermapBattleable, IOvermapUnit {

    enum State {
        GoingToCastle,
        EngagedInOvermapBattle,
    }

    public OvermapNode from;
    public OvermapNode to;
    public int goldAmount;
    public bool isEnemy;
    public Army army;
    public Vector2 position;

    Overmap_Battle overmapBattle;
    State state;
    /// <summary>
    /// Distance moved per unit of Overmap.deltaTime, which Update also uses as the arrival radius.
    /// </summary>
    float speed = 6f;

    public Overmap_Convoy(OvermapNode from, OvermapNode to, int soldierAmount, int goldAmount) {
        this.from = from;
        this.to = to;
        this.goldAmount = goldAmount;
        position = from.GetPosition();
        isEnemy = from.IsEnemy();
        state = State.GoingToCastle;
        army = new Army(this, Army.Type.Convoy, soldierAmount);
    }

    /// <summary>
    /// State is not saved, so a loaded convoy always starts in GoingToCastle. from and to are
    /// looked up only when LinkReferences fires, because they are stored as indices into
    /// Overmap.nodeList.
    /// </summary>
    public Overmap_Convoy(string save) {
        string[] content = MyUtils.SplitString(save, "#OVERMAPCONVOY#");
        state = State.GoingToCastle;
        isEnemy = content[2]=="1";
        position = MyUtils.Load_Vector2(content[3]);
        goldAmount = int.Parse(content[4]);
        army = new Army(this, Army.Type.Convoy, int.Parse(content[5]));

        SaveLoad.LinkReferences += () => {
            from = MyUtils.Load_Index<OvermapNode>(Overmap.nodeList, content[0]);
            to = MyUtils.Load_Index<OvermapNode>(Overmap.nodeList, content[1]);
        };

    }



    public void Update() {
        if (Overmap.IsCurrentlyEngagedInBattle(GetArmy())) return; // Is already in a battle!
        if (Overmap.IsCurrentlyEngagedInBattle(to)) return; // Is already in a battle at target castle!

        switch (state) {
            case State.GoingToCastle:
                // Moves only while the target still belongs to the convoy's side.
                if (to.IsEnemy() == IsEnemy()) {
                    Vector2 dir = (Vector2)to.GetPosition() - position;
                    dir.Normalize();
                    position += dir * speed * Overmap.deltaTime;

                    // Arrival counts once the convoy is within 6 units rather than exactly on the
                    // node; for example, at 5.9 units away it arrives.
                    if (Vector2.Distance(position, to.GetPosition()) < speed) {
                        Overmap.ConvoyReachedDestination(this);
                    }
                } else {
                    // Castle changed owner, change target
                    OvermapNode newCastle = Overmap.GetClosestCastle(GetPosition(), IsEnemy());
                    // With no same-side castle left, the old target stays and the convoy waits
                    // without moving.
                    if (newCastle != null) {
                        to = newCastle;
                    }
                }
                break;
            case State.EngagedInOvermapBattle:
                break;
        }
    }

    public void NodeRaided() {
    }

    public void BeginOvermapBattle(Overmap_Battle overmapBattle) {
        state = State.EngagedInOvermapBattle;
        this.overmapBattle = overmapBattle;
    }

    public void BattleOver() {
        EndOvermapBattle();
    }

    /// <summary>
    /// A depleted army makes Overmap remove the convoy; otherwise the convoy resumes its route and
    /// drops its battle reference.
    /// </summary>
    public void EndOvermapBattle() {
        if (IsDead()) {
            // Destroy
            Overmap.ConvoyDiedInOvermapBattle(this);
        } else {
            state = State.GoingToCastle;
            overmapBattle = null;
        }
    }

    public OvermapNode GetDefendingOvermapNode() {
        return Overmap.GenerateConvoyNode(this);
    }

    public Vector3 GetPosition() {
        return position;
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
        return true;
    }

    public static string Save_Static(Overmap_Convoy single) {
        return single.Save();
    }

    /// <summary>
    /// Field order matches the string constructor: from index, to index, side flag, position, gold
    /// and soldier count.
    /// </summary>
    public string Save() {
        string[] content = {
            ""+ MyUtils.Save_Index<OvermapNode>(Overmap.nodeList, from),
            ""+MyUtils.Save_Index<OvermapNode>(Overmap.nodeList, to),
            isEnemy ? "1" : "0",
            MyUtils.Save_Vector2(position),
            ""+goldAmount,
            ""+army.soldierAmount
        };
        return string.Join("#OVERMAPCONVOY#", content);
    }

    public static Overmap_Convoy Load(string save) {
        return new Overmap_Convoy(save);
    }
}
