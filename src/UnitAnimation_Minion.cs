/*
 * Drives a minion enemy's skeleton. Requests given as a UnitAnimType plus an angle or direction
 * are turned into clips by the shared UnitAnimation_Base.GetUnitAnim table and always played at
 * rate 1f. activeAnim and activeAngle hold the last clip so repeats are skipped. Skeleton events
 * go to enemy, and a finished Minion_Attack falls back to Idle at the same angle.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;


public class UnitAnimation_Minion : UnitAnimation_Base
{
    UnitAnimType activeAnim;
    int activeAngle;
    
    /// <summary>
    /// Both event handlers call it directly, so it must be set before the skeleton raises an event.
    /// </summary>
    public Enemy_Minion enemy;

    static Dictionary<string, int> og;
    
    static Vector3 vector3Zero = new Vector3(0,0);
    static Vector3 vector3Down = new Vector3(0,-1);


    //****************************************************************
    protected override void Awake()
    {
        base.Awake();
    }

    //****************************************************************
    public override void OnAnimComplete(UnitAnim unitAnim)
    {
        UnitAnimType animType = UnitAnimation_Base.ConvertUnitAnimToUnitAnimType(unitAnim);

        // enemy hears of the completion before the switch below may start Idle.
        enemy.OnAnimComplete(animType);

        switch(animType)
        {
            case UnitAnimType.Minion_Attack:
                PlayAnim(UnitAnimType.Idle, activeAngle);
            break;
        }
    }
    
    //****************************************************************
    public override void OnAnimTrigger(string trigger)
    {
        // Only these two trigger names reach enemy; any other trigger is ignored.
        switch(trigger)
        {
            case "ATTACK_HIT": enemy.Attack_Hit(); break;
            case "ATTACK_IMMINENT": enemy.Attack_Imminent(); break;
        }
    }

    //****************************************************************
    public override void MovementDir(Vector3 dir, UnitAnimType animType)
    {
        int angle = UnitAnimation_Base.GetAngleFromVector(dir);
        PlayAnim(animType, angle);
    }

    public override void PlayAnim(UnitAnimType animType)
    {
        PlayAnim(animType, activeAngle);
    }

    public override void PlayAnim(UnitAnimType animType, int angle)
    {
        // A matching type and angle starts nothing, even if the clip has stopped.
        if(animType == activeAnim && activeAngle == angle)
        {
            return;
        }

        activeAnim = animType;
        activeAngle = angle;

        UnitAnim unitAnim = UnitAnimation_Base.GetUnitAnim(animType, angle);
        
        switch(animType)
        {
            // Minion_Attack is the only type that passes true to skeleton.PlayAnim.
            case UnitAnimType.Minion_Attack:
                skeleton.PlayAnim(unitAnim, true, 1f);
                break;

            default:
                skeleton.PlayAnim(unitAnim, false, 1f);
                break;
        }
    }

    /// <summary>
    /// Same body as PlayAnim but without the repeat check, so it restarts even the clip that is
    /// already playing.
    /// </summary>
    public override void PlayAnimForced(UnitAnimType animType, int angle)
    {
        activeAnim = animType;
        activeAngle = angle;

        UnitAnim unitAnim = UnitAnimation_Base.GetUnitAnim(animType, angle);
        
        switch(animType)
        {
            case UnitAnimType.Minion_Attack:
                skeleton.PlayAnim(unitAnim, true, 1f);
                break;

            default:
                skeleton.PlayAnim(unitAnim, false, 1f);
                break;
        }
    }

    //****************************************************************
    public override void UpdateAnimDir(Vector3 dir, UnitAnimType animType)
    {
        int angle = UnitAnimation_Base.GetAngleFromVector(dir);
        
        UpdateAnimAngle(animType, angle);
    }

    public override void UpdateAnimAngle(UnitAnimType animType, int angle)
    {
        // With the same type and a new angle, the clip is swapped and keeps its current frame; a
        // new type starts from the beginning through PlayAnim.
        if(animType == activeAnim)
        {
            if(activeAngle == angle)
            {
                return;
            }

            activeAngle = angle;
            UnitAnim unitAnim = UnitAnimation_Base.GetUnitAnim(activeAnim, activeAngle);

            skeleton.PlayAnimContinueFrames(unitAnim, 1f);
        }
        else
        {
            PlayAnim(animType, angle);
        }
    }
}
