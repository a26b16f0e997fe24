/*
 * Contract for an overmap unit that can be raided, fight Overmap_Battle rounds and report its
 * Army.
 */
using UnityEngine;
using Pathfinding;

public interface IOvermapUnit {

    void NodeRaided();

    Vector3 GetPosition();

    bool IsPlayer();

    bool IsEnemy();

    void BeginOvermapBattle(Overmap_Battle battle);

    void EndOvermapBattle();

    Army GetArmy();
}
