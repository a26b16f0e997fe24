/*
 * Hands out orders to enemy squads. Each request returns a Patrol order aimed at one capture
 * point, picked at random from the headquarters' current list.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyAI {

    public Headquarters headquarters;

    public EnemyAI(Headquarters headquarters) {
        this.headquarters = headquarters;
        Event_Speaker.Add_Listener(Event_Callback, "EnemyAI");
    }

    private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        switch (trigger) {
            case myNameSpace.Event_Trigger.Time_Tick_10:
                break;
        }
    }

    public struct SquadAIOrder {
        public EnemySquadAI.Behaviour behaviour;
        public CapturePoint capturePoint;
    }

    /// <summary>
    /// With int arguments, Random.Range leaves out the upper bound, so 4 capture points give an
    /// index from 0 to 3. The list must hold at least one point: an empty list yields index 0, and
    /// the lookup throws.
    /// </summary>
    public SquadAIOrder SquadRequestOrder(EnemySquadAI enemySquadAI) {
        SquadAIOrder squadAIOrder = new SquadAIOrder();

        List<CapturePoint> capturePointList = headquarters.GetCapturePointList();

        squadAIOrder.behaviour = EnemySquadAI.Behaviour.Patrol;
        squadAIOrder.capturePoint = capturePointList[Random.Range(0, capturePointList.Count)];

        return squadAIOrder;
    }

}
