/*
 * Contract for an object reporting its own side, its origin side, and its position.
 */
using UnityEngine;

public interface ITargetableObject {

    bool IsEnemy();

    bool IsFromEnemy();

    bool IsFromPlayer();


    Vector3 GetPosition();
}
