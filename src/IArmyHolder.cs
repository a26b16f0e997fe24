/*
 * Contract for anything with a position, an Army, and enemy or player flags.
 */
using UnityEngine;
using UnityEngine.Events;


public interface IArmyHolder
{
    Vector3 GetPosition();

    bool IsEnemy();

    bool IsPlayer();

    Army GetArmy();
}
