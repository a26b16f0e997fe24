using UnityEngine;
using myNameSpace;


/// <summary>
/// Drives the allied minion's directional animations, like UnitAnimation_Minion, through the base
/// class play and update forms, and forwards the clip events to the unit.
/// </summary>
public class UnitAnimation_FMinion : UnitAnimation_Base
{
    public Friendly_Minion friendly;


    //****************************************************************
    protected override void Awake()
    {
        base.Awake();
        attackAnimType = UnitAnimType.Minion_Attack;
        idleAfterAttackAnimType = UnitAnimType.Idle;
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
        // ATTACK_HIT is the event at the frame where the blow lands. The name must match the event
        // string in the clips exactly. Unknown triggers are ignored.
        switch(trigger)
        {
            case "ATTACK_HIT": friendly.Attack_Hit(); break;
        }
    }
}
