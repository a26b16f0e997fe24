using UnityEngine;
using myNameSpace;


/// <summary>
/// Drives the enemy shielder's directional animations, like UnitAnimation_Minion, through the base
/// class play and update forms, and forwards the clip events to the unit.
/// </summary>
public class UnitAnimation_Shielder : UnitAnimation_Base
{
    public Enemy_Shielder enemy;


    //****************************************************************
    protected override void Awake()
    {
        base.Awake();
        attackAnimType = UnitAnimType.Shielder_Attack;
        idleAfterAttackAnimType = UnitAnimType.Shielder_Idle;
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
        // ATTACK_HIT is the event at the frame where the blow lands. The name must match the event
        // string in the clips exactly. Unknown triggers are ignored.
        switch(trigger)
        {
            case "ATTACK_HIT": enemy.Attack_Hit(); break;
        }
    }
}
