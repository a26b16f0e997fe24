using UnityEngine;
using myNameSpace;


/// <summary>
/// Drives the enemy stunner's directional animations, like UnitAnimation_Minion, through the base
/// class play and update forms, and forwards the clip events to the unit.
/// </summary>
public class UnitAnimation_Stunner : UnitAnimation_Base
{
    public Enemy_Stunner enemy;


    //****************************************************************
    protected override void Awake()
    {
        base.Awake();
        attackAnimType = UnitAnimType.Stunner_Attack;
        idleAfterAttackAnimType = UnitAnimType.Stunner_Idle;
    }

    //****************************************************************
    public override void OnAnimComplete(UnitAnim unitAnim)
    {
        UnitAnimType animType = UnitAnimation_Base.ConvertUnitAnimToUnitAnimType(unitAnim);

        enemy.OnAnimComplete(animType);

        PlayIdleAfterAttack(animType);
    }

    //****************************************************************
    public override void OnAnimTrigger(string trigger)
    {
        // The stunner's blow lands when its attack starts, so its clips carry no events.
    }
}
