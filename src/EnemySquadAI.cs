/*
 * Runs the decisions of one enemy squad. Each instance adds itself to a shared static list and
 * listens for broadcast events. On each ten-tick event it waits until at least 80% of the squad's
 * units have reached their position. It then asks the EnemyAI for a fresh order when the current
 * behaviour's condition calls for one. When the capture point it targets is taken, it requests a
 * new order at once. Activating an order copies its behaviour and moves the squad toward that
 * point.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySquadAI {

    public static List<EnemySquadAI> instanceList;
    /// <summary>
    /// Must run before any squad is built, because the constructor adds to this list and would
    /// throw if it were still null.
    /// </summary>
    public static void Init_Static() {
        instanceList = new List<EnemySquadAI>();
    }

    public enum Behaviour {
        Patrol,
        Defend,
        Attack,
        Follow_Hero,
    }

    private EnemyAI enemyAI;
    public Squad squad;
    private EnemySquadAI.Behaviour behaviour;
    private EnemyAI.SquadAIOrder activeSquadAIOrder;

    public EnemySquadAI(EnemyAI enemyAI, Squad squad, EnemySquadAI.Behaviour behaviour = Behaviour.Patrol) {
        instanceList.Add(this);

        this.enemyAI = enemyAI;
        this.squad = squad;
        this.behaviour = behaviour;

        Event_Speaker.Add_Listener(Event_Callback, "EnemySquadAI");
    }
	
	private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        switch (trigger) {
            case myNameSpace.Event_Trigger.Time_Tick_10:
                float unitRatioAtPosition = squad.GetUnitRatioAtPosition();
                // A ratio of 0.8 passes and 0.79 waits for the next tick. Follow_Hero has no case,
                // so a squad in that behaviour keeps its current order.
                if (unitRatioAtPosition >= .80f) {
                    switch (behaviour) {
                        case Behaviour.Patrol:
                            EnemyAI.SquadAIOrder squadAIOrder = enemyAI.SquadRequestOrder(this);
                            ActivateSquadAIOrder(squadAIOrder);
                            break;
                        case Behaviour.Defend:
                            //Check if capture point still needs defending
                            if (activeSquadAIOrder.capturePoint == null || !activeSquadAIOrder.capturePoint.NeedsDefending()) { //No order yet, or things changed?
                                ActivateSquadAIOrder(enemyAI.SquadRequestOrder(this));
                            }
                            break;
                        case Behaviour.Attack:
                            //Check if capture point is not our color
                            if (activeSquadAIOrder.capturePoint == null || activeSquadAIOrder.capturePoint.IsEnemy() == IsEnemy()) { //No order yet, or things changed?
                                ActivateSquadAIOrder(enemyAI.SquadRequestOrder(this));
                            }
                            break;
                    }
                }
                break;
            case myNameSpace.Event_Trigger.CapturePointTaken:
                CapturePoint capturePoint = (CapturePoint)obj;
                // This is a reference comparison, so only the exact point this squad is heading
                // for triggers a new order.
                if (capturePoint == activeSquadAIOrder.capturePoint) {
                    //Our target has changed
                    ActivateSquadAIOrder(enemyAI.SquadRequestOrder(this));
                }
                break;
        }
    }

    public bool IsEnemy() {
        return squad.IsEnemy();
    }

	public Vector3 GetMoveTo() {
		return squad.GetMoveTo();
	}

    /// <summary>
    /// The order must carry a non-null capturePoint, because its pos is read to set the squad's
    /// destination.
    /// </summary>
    private void ActivateSquadAIOrder(EnemyAI.SquadAIOrder squadAIOrder) {
        this.activeSquadAIOrder = squadAIOrder;
        this.behaviour = squadAIOrder.behaviour;
        squad.SetMoveTo(squadAIOrder.capturePoint.pos);

    }

}
