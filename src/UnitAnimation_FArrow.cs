using UnityEngine;
using myNameSpace;


/// <summary>
/// Drives the allied archer's directional animations, like UnitAnimation_Minion: it uses the base
/// class angle-to-clip mapping, always plays at rate 1, and forwards the clip events to the unit.
/// </summary>
public class UnitAnimation_FArrow : UnitAnimation_Base
{
    UnitAnimType activeAnim;
    int activeAngle;

    public Friendly_Arrow enemy;


    //****************************************************************
    protected override void Awake()
    {
        base.Awake();
    }

    //****************************************************************
    public override void OnAnimComplete(UnitAnim unitAnim)
    {
        UnitAnimType animType = UnitAnimation_Base.ConvertUnitAnimToUnitAnimType(unitAnim);

        enemy.OnAnimComplete(animType);

        switch(animType)
        {
            case UnitAnimType.Arrow_Attack:
                // PlayAnim, so an idle already active at this angle is not restarted.
                PlayAnim(UnitAnimType.Arrow_Idle, activeAngle);
            break;
        }
    }

    //****************************************************************
    public override void OnAnimTrigger(string trigger)
    {
        // ATTACK_HIT is the event at the frame where the arrow leaves the bow. The name must
        // match the event string in the clips exactly. Unknown triggers are ignored.
        switch(trigger)
        {
            case "ATTACK_HIT": enemy.FireArrow(); break;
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

    /// <summary>
    /// Skips when both type and angle are unchanged, so it can be called every frame without
    /// restarting the clip.
    /// </summary>
    public override void PlayAnim(UnitAnimType animType, int angle)
    {
        if(animType == activeAnim && activeAngle == angle)
        {
            return;
        }

        PlayAnimForced(animType, angle);
    }

    /// <summary>
    /// Same as PlayAnim without the unchanged check. It always restarts from the first frame.
    /// </summary>
    public override void PlayAnimForced(UnitAnimType animType, int angle)
    {
        activeAnim = animType;
        activeAngle = angle;

        UnitAnim unitAnim = UnitAnimation_Base.GetUnitAnim(animType, angle);

        switch(animType)
        {
            case UnitAnimType.Arrow_Attack:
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

    /// <summary>
    /// When only the angle changes, the clip swaps while the frame position is kept. A new type
    /// starts through PlayAnim.
    /// </summary>
    public override void UpdateAnimAngle(UnitAnimType animType, int angle)
    {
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
