/*
 * Contract for a followable entity: side and death flags, position, speed, move direction and
 * targetability.
 */
using UnityEngine;

public interface IFollowable {
    bool IsEnemy();

    bool IsPlayer();

    bool IsDead();

    bool IsNeutral();

    Vector3 GetPosition();

    float GetMoveSpeed();

    Vector3 GetMoveVector();

    Transform GetTransform();

    bool CanBeTargeted();
}
