using UnityEngine;
using myNameSpace;


/// <summary>
/// Drives the allied stunner's directional animations, like UnitAnimation_Minion, through the base
/// class play and update forms, and forwards the clip events to the unit.
/// </summary>
public class UnitAnimation_FStunner : UnitAnimation_Base
{
    public Friendly_Stunner friendly;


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

        friendly.OnAnimComplete(animType);

        PlayIdleAfterAttack(animType);
    }

    //****************************************************************
    public override void OnAnimTrigger(string trigger)
    {
        // The stunner's blow lands when its attack starts, so its clips carry no events.
    }
}
