/*
 * Contract reporting the time until arrival at a reinforce node, and the side.
 */
using UnityEngine;

public interface IGoingToReinforce {
    float GetTimeToArriveAtReinforceNode();

    bool IsEnemy();
}
