/*
 * Contract for an overmap side with an Army that can join or end an Overmap_Battle and defend an
 * OvermapNode.
 */
using UnityEngine;

public interface IOvermapBattleable {
    Vector3 GetPosition();

    bool IsPlayer();

    bool IsEnemy();

    void BeginOvermapBattle(Overmap_Battle battle);

    void EndOvermapBattle();

    Army GetArmy();

    OvermapNode GetDefendingOvermapNode();

    bool CanBeAttacked();
}
