using UnityEngine;
using myNameSpace;


/// <summary>
/// Drives the allied archer's directional animations, like UnitAnimation_Minion, through the base
/// class play and update forms, and forwards the clip events to the unit.
/// </summary>
public class UnitAnimation_FArrow : UnitAnimation_Base
{
    public Friendly_Arrow friendly;


    //****************************************************************
    protected override void Awake()
    {
        base.Awake();
        attackAnimType = UnitAnimType.Arrow_Attack;
        idleAfterAttackAnimType = UnitAnimType.Arrow_Idle;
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
        // ATTACK_HIT is the event at the frame where the arrow leaves the bow. The name must match
        // the event string in the clips exactly. Unknown triggers are ignored.
        switch(trigger)
        {
            case "ATTACK_HIT": friendly.FireArrow(); break;
        }
    }
}
