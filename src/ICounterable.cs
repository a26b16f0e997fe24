/*
 * Contract for something counterable within a maximum distance, ranked by priority.
 */
using UnityEngine;

public interface ICounterable {

    Vector3 GetPosition();

    float GetMaxCounterDistance();

    int GetCounterPriority();

    void GetCountered();

    bool CanBeCountered();

    bool IsDead();
}
