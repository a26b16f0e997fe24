/*
 * Drives the hero's sprite skeleton from logical animation requests. Callers give a UnitAnimType
 * plus a direction vector, an int angle or neither, and every overload narrows down to
 * PlayAnimForced or UpdateAnim. Those two map the type and angle to a concrete UnitAnim clip
 * through GetUnitAnim and hand it to skeleton. activeAnim and activeAngle remember the last clip
 * started, which lets PlayAnim and UpdateAnim skip repeats. Completion and trigger events from the
 * skeleton come back through OnAnimComplete and OnAnimTrigger and are passed on to hero, and a
 * finished Minion_Attack also drops back to Idle at the same angle.
 */
using UnityEngine;
using myNameSpace;

public class UnitAnimation_Hero : UnitAnimation_Base
{
    /// <summary>
    /// Type of the clip last started by PlayAnimForced; PlayAnim and UpdateAnim compare each
    /// request against it.
    /// </summary>
    UnitAnimType activeAnim;
    /// <summary>
    /// Angle the last clip was started at or turned to. Overloads that take no angle or direction
    /// reuse it, so the unit keeps facing the same way when only the type changes.
    /// </summary>
    int activeAngle;

    /// <summary>
    /// Both event handlers call into it directly, so it has to be set before the skeleton raises
    /// any event.
    /// </summary>
    public Hero hero;
    /// <summary>
    /// Multiplies frameRateMod only for Hero_Walk. It starts at 1 until SetWalkFrameRateModModifier
    /// is called.
    /// </summary>
    private float walkFrameRateModModifier = 1f;
    

    static Vector3 vector3Zero = new Vector3(0,0);
    static Vector3 vector3Down = new Vector3(0,-1);


    //**************************************************************************************************************************
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Stores the multiplier used the next time a Hero_Walk clip is started or turned. A walk
    /// already playing keeps its rate, and because PlayAnim skips a repeat of the same type and
    /// angle, a new value only shows after a direction change or a PlayAnimForced call.
    /// </summary>
    public void SetWalkFrameRateModModifier(float f)
    {
        walkFrameRateModModifier = f;
    }
    

    /// <summary>
    /// Passes the setting straight to skeleton; this class keeps no copy of it.
    /// </summary>
    public void SetUseUnscaledTime(bool useUnscaledTime)
    {
        skeleton.SetUseUnscaledTime(useUnscaledTime);
    }


    //**************************************************************************************************************************
    public override void OnAnimComplete(UnitAnim unitAnim)
    {
        // Maps the finished clip back to its type, so hero and the switch below work with types
        // rather than per-direction clips.
        UnitAnimType animType = UnitAnimation_Base.ConvertUnitAnimToUnitAnimType(unitAnim);

        // hero is told first, while activeAnim still holds the finished type; the switch below may
        // then replace it.
        hero.OnAnimComplete(animType);

        switch(animType)
        {
            // A finished Minion_Attack returns to Idle facing the same way; for every other type
            // nothing new is started here.
            case UnitAnimType.Minion_Attack:
                PlayAnim(UnitAnimType.Idle, activeAngle);
            break;
        }
    }


    //**************************************************************************************************************************
    public override void OnAnimTrigger(string trigger)
    {
        // The trigger string is passed on unchanged; this class reacts to none of them itself.
        hero.OnAnimTrigger(trigger);
    }


    //**************************************************************************************************************************
    public override void MovementDir(Vector3 dir, UnitAnimType animType)
    {
        // Works like PlayAnim with the direction converted to an angle, so it starts nothing when
        // type and angle match the active clip.
        int angle = UnitAnimation_Base.GetAngleFromVector(dir);
        PlayAnim(animType, angle);
    }

    public override void PlayAnim(UnitAnimType animType, Vector3 dir)
    {
        int angle = UnitAnimation_Base.GetAngleFromVector(dir);
        
        // The rate defaults to 1f here; for Hero_Walk the walk multiplier is still applied later
        // in PlayAnimForced.
        PlayAnim(animType, angle, 1f);
    }

    public override void PlayAnim(UnitAnimType animType, Vector3 dir, float frameRateMod)
    {
        int angle = UnitAnimation_Base.GetAngleFromVector(dir);
        PlayAnim(animType, angle, frameRateMod);        
    }

    public override void PlayAnim(UnitAnimType animType, float frameRateMod)
    {
        // Keeps the current facing; only the type and rate come from the caller.
        PlayAnim(animType, activeAngle, frameRateMod);
    }

    public override void PlayAnim(UnitAnimType animType)
    {
        PlayAnim(animType, activeAngle);
    }

    public override void PlayAnim(UnitAnimType animType, int angle)
    {
        PlayAnim(animType, angle, 1f);
    }

    public override void PlayAnim(UnitAnimType animType, int angle, float frameRateMod)
    {
        // Repeat requests are ignored. Only type and angle are compared, so a call with the same
        // type and angle but a new frameRateMod leaves the running rate unchanged; PlayAnimForced
        // is the way to change it.
        if(animType == activeAnim && activeAngle == angle)
        {
            return;
        }

        PlayAnimForced(animType, angle, frameRateMod);
    }

    public override void PlayAnimForced(UnitAnimType animType, Vector3 dir)
    {
        PlayAnimForced(animType, dir, 1f);
    }

    public override void PlayAnimForced(UnitAnimType animType, Vector3 dir, float frameRateMod)
    {
        int angle = UnitAnimation_Base.GetAngleFromVector(dir);
        
        PlayAnimForced(animType, angle, frameRateMod);
    }

    public override void PlayAnimForced(UnitAnimType animType, int angle)
    {
        PlayAnimForced(animType, angle, 1f);
    }

    public override void PlayAnimForced(UnitAnimType animType, int angle, float frameRateMod)
    {
        // State is updated before the clip is chosen, so the repeat checks in PlayAnim and
        // UpdateAnim see this clip from now on, even when the same type and angle were already
        // playing.
        activeAnim = animType;
        activeAngle = angle;

        // Type and angle pairs that have no line of their own resolve to an idle clip; see
        // GetUnitAnim.
        UnitAnim unitAnim = GetUnitAnim(animType, angle);
        
        switch(animType)
        {
            case UnitAnimType.Hero_Walk:
                // Only walking is scaled by walkFrameRateModModifier. For example, frameRateMod
                // 1.5 with a modifier of 0.5 gives the skeleton 0.75.
                skeleton.PlayAnim(unitAnim, false, frameRateMod * walkFrameRateModModifier);
                break;

            // These seven types pass true as the second argument to skeleton.PlayAnim; every other
            // type, walking included, passes false.
            case UnitAnimType.Hero_Defend:
            case UnitAnimType.Hero_Countered:
            case UnitAnimType.Hero_Intro:
            case UnitAnimType.Hero_Shield_Bash:
            case UnitAnimType.Hero_Sword:
            case UnitAnimType.Hero_Sword_Fast:
            case UnitAnimType.Hero_Stunned:
                skeleton.PlayAnim(unitAnim, true, frameRateMod);
                break;

            default:
                skeleton.PlayAnim(unitAnim, false, frameRateMod);
                break;
        }
    }

    public override void UpdateAnimDir(Vector3 dir, UnitAnimType animType)
    {
        int angle = UnitAnimation_Base.GetAngleFromVector(dir);
        // Goes through UpdateAnimAngle, so the clip is always continued or started at rate 1f.
        UpdateAnimAngle(animType, angle);
    }

    public override void UpdateAnimDir(UnitAnimType animType, Vector3 dir, float frameRateMod)
    {
        int angle = UnitAnimation_Base.GetAngleFromVector(dir);
        // Unlike the overload above, this one keeps the caller's rate.
        UpdateAnim(animType, angle, frameRateMod);
    }

    public override void UpdateAnimAngle(UnitAnimType animType, int angle)
    {
        UpdateAnim(animType, angle, 1f);
    }

    public override void UpdateAnim(UnitAnimType animType, int angle, float frameRateMod)
    {
        // With the same type, only the facing may change, and the clip is swapped without
        // restarting it. With a different type, it falls back to PlayAnim, which starts the new
        // clip from the beginning.
        if(animType == activeAnim)
        {
            if(activeAngle == angle)
            {
                // Nothing changes, including the rate, when both type and angle already match.
                return;
            }

            activeAngle = angle;
            UnitAnim unitAnim = GetUnitAnim(activeAnim, activeAngle);

            // Continues from the current frame at the rate PlayAnimForced gives the type.
            skeleton.PlayAnimContinueFrames(unitAnim, activeAnim == UnitAnimType.Hero_Walk ? frameRateMod * walkFrameRateModModifier : frameRateMod);
        }
        else
        {
            // activeAnim differs from animType here, so PlayAnim does not skip and always reaches
            // PlayAnimForced.
            PlayAnim(animType, angle, frameRateMod);
        }
    }

    /// <summary>
    /// Maps a type and an angle to a clip, first by angle and then by type. Angles 0 and 8 both use
    /// the right-facing set, and 2 or any value outside 0 to 8 uses the up set. A type without its
    /// own line falls to the inner default, which is a hero idle clip at angles 0, 1, 2, 6 and 7
    /// but the plain Idle clip at 3, 4 and 5. For example, Hero_Intro gives HeroIntro at angle 6,
    /// HeroIdleRight at angle 0 and IdleLeft at angle 4.
    /// </summary>
    public UnitAnim GetUnitAnim(UnitAnimType animType, int angle)
    {
        switch(angle)
        {
            case 0: case 8:
            switch(animType)
            {
                // Hero_Idle has no line of its own at angles 0, 1 and 2 and reaches the hero idle
                // clip through this default.
                default: return UnitAnim.HeroIdleRight;
                case UnitAnimType.Hero_Walk: return UnitAnim.HeroWalkRight;
                case UnitAnimType.Hero_Sword: return UnitAnim.HeroSwordRight;
                
                case UnitAnimType.Idle: return UnitAnim.IdleRight;
                case UnitAnimType.Walk: return UnitAnim.WalkRight;


                case UnitAnimType.Arrow_Attack: return UnitAnim.ArrowAttackRight;
                case UnitAnimType.Minion_Attack: return UnitAnim.MinionAttackRight;


                case UnitAnimType.Shielder_Attack: return UnitAnim.ShielderAttackRight;
                case UnitAnimType.Shielder_Idle: return UnitAnim.ShielderIdleRight;
                case UnitAnimType.Shielder_Walk: return UnitAnim.ShielderWalkRight;

                case UnitAnimType.Trapper_Idle: return UnitAnim.TrapperIdleRight;
                case UnitAnimType.Trapper_Trap: return UnitAnim.TrapperTrapRight;
                case UnitAnimType.Trapper_Walk: return UnitAnim.TrapperWalkRight;

                case UnitAnimType.Stunner_Idle: return UnitAnim.StunnerIdleRight;
                case UnitAnimType.Stunner_Walk: return UnitAnim.StunnerWalkRight;
                case UnitAnimType.Stunner_Attack: return UnitAnim.StunnerAttackRight;

                case UnitAnimType.Arrow_Idle: return UnitAnim.ArrowIdleRight;
                case UnitAnimType.Arrow_Walk: return UnitAnim.ArrowWalkRight;
            }
            // At diagonal angles, only walk clips and the Arrow, Minion, Shielder and Stunner
            // attacks get diagonal clips. Idle types, Hero_Sword and Trapper_Trap use the straight
            // clip instead: up here and at 3, down at 5 and 7.
            case 1: switch(animType)
            {
                default: return UnitAnim.HeroIdleUp;
                case UnitAnimType.Hero_Walk: return UnitAnim.HeroWalkUpRight;
                case UnitAnimType.Hero_Sword: return UnitAnim.HeroSwordUp;
                
                case UnitAnimType.Idle: return UnitAnim.IdleUp;
                case UnitAnimType.Walk: return UnitAnim.WalkRightUp;


                case UnitAnimType.Arrow_Attack: return UnitAnim.ArrowAttackUpRight;
                case UnitAnimType.Minion_Attack: return UnitAnim.MinionAttackUpRight;


                case UnitAnimType.Shielder_Attack: return UnitAnim.ShielderAttackUpRight;
                case UnitAnimType.Shielder_Idle: return UnitAnim.ShielderIdleUp;
                case UnitAnimType.Shielder_Walk: return UnitAnim.ShielderWalkUpRight;

                case UnitAnimType.Trapper_Idle: return UnitAnim.TrapperIdleUp;
                case UnitAnimType.Trapper_Trap: return UnitAnim.TrapperTrapUp;
                case UnitAnimType.Trapper_Walk: return UnitAnim.TrapperWalkUpRight;

                case UnitAnimType.Stunner_Idle: return UnitAnim.StunnerIdleUp;
                case UnitAnimType.Stunner_Walk: return UnitAnim.StunnerWalkUpRight;
                case UnitAnimType.Stunner_Attack: return UnitAnim.StunnerAttackUpRight;

                case UnitAnimType.Arrow_Idle: return UnitAnim.ArrowIdleUp;
                case UnitAnimType.Arrow_Walk: return UnitAnim.ArrowWalkUpRight;
            }
            // case 2 and default share this set, so an angle the other cases do not list, such as
            // 9 or -1, faces up.
            case 2: default: switch(animType)
            {
                default: return UnitAnim.HeroIdleUp;
                case UnitAnimType.Hero_Walk: return UnitAnim.HeroWalkUp;
                case UnitAnimType.Hero_Sword: return UnitAnim.HeroSwordUp;
                
                case UnitAnimType.Idle: return UnitAnim.IdleUp;
                case UnitAnimType.Walk: return UnitAnim.WalkUp;


                case UnitAnimType.Arrow_Attack: return UnitAnim.ArrowAttackUp;
                case UnitAnimType.Minion_Attack: return UnitAnim.MinionAttackUp;


                case UnitAnimType.Shielder_Attack: return UnitAnim.ShielderAttackUp;
                case UnitAnimType.Shielder_Idle: return UnitAnim.ShielderIdleUp;
                case UnitAnimType.Shielder_Walk: return UnitAnim.ShielderWalkUp;

                case UnitAnimType.Trapper_Idle: return UnitAnim.TrapperIdleUp;
                case UnitAnimType.Trapper_Trap: return UnitAnim.TrapperTrapUp;
                case UnitAnimType.Trapper_Walk: return UnitAnim.TrapperWalkUp;

                case UnitAnimType.Stunner_Idle: return UnitAnim.StunnerIdleUp;
                case UnitAnimType.Stunner_Walk: return UnitAnim.StunnerWalkUp;
                case UnitAnimType.Stunner_Attack: return UnitAnim.StunnerAttackUp;

                case UnitAnimType.Arrow_Idle: return UnitAnim.ArrowIdleUp;
                case UnitAnimType.Arrow_Walk: return UnitAnim.ArrowWalkUp;
            }
            case 3: switch(animType)
            {
                // At angles 3 to 5 the default is the generic Idle clip rather than a hero clip,
                // so Hero_Idle needs its own line.
                case UnitAnimType.Idle: default: return UnitAnim.IdleUp;

                case UnitAnimType.Hero_Idle: return UnitAnim.HeroIdleUp;
                case UnitAnimType.Hero_Walk: return UnitAnim.HeroWalkUpLeft;
                case UnitAnimType.Hero_Sword: return UnitAnim.HeroSwordUp;
                
                case UnitAnimType.Walk: return UnitAnim.WalkLeftUp;


                case UnitAnimType.Arrow_Attack: return UnitAnim.ArrowAttackUpLeft;
                case UnitAnimType.Minion_Attack: return UnitAnim.MinionAttackUpLeft;


                case UnitAnimType.Shielder_Attack: return UnitAnim.ShielderAttackUpLeft;
                case UnitAnimType.Shielder_Idle: return UnitAnim.ShielderIdleUp;
                case UnitAnimType.Shielder_Walk: return UnitAnim.ShielderWalkUpLeft;

                case UnitAnimType.Trapper_Idle: return UnitAnim.TrapperIdleUp;
                case UnitAnimType.Trapper_Trap: return UnitAnim.TrapperTrapUp;
                case UnitAnimType.Trapper_Walk: return UnitAnim.TrapperWalkUpLeft;

                case UnitAnimType.Stunner_Idle: return UnitAnim.StunnerIdleUp;
                case UnitAnimType.Stunner_Walk: return UnitAnim.StunnerWalkUpLeft;
                case UnitAnimType.Stunner_Attack: return UnitAnim.StunnerAttackUpLeft;

                case UnitAnimType.Arrow_Idle: return UnitAnim.ArrowIdleUp;
                case UnitAnimType.Arrow_Walk: return UnitAnim.ArrowWalkUpLeft;
            }
            case 4: switch(animType)
            {
                case UnitAnimType.Idle: default: return UnitAnim.IdleLeft;

                case UnitAnimType.Hero_Idle: return UnitAnim.HeroIdleLeft;
                case UnitAnimType.Hero_Walk: return UnitAnim.HeroWalkLeft;
                case UnitAnimType.Hero_Sword: return UnitAnim.HeroSwordLeft;
                
                case UnitAnimType.Walk: return UnitAnim.WalkLeft;


                case UnitAnimType.Arrow_Attack: return UnitAnim.ArrowAttackLeft;
                case UnitAnimType.Minion_Attack: return UnitAnim.MinionAttackLeft;


                case UnitAnimType.Shielder_Attack: return UnitAnim.ShielderAttackLeft;
                case UnitAnimType.Shielder_Idle: return UnitAnim.ShielderIdleLeft;
                case UnitAnimType.Shielder_Walk: return UnitAnim.ShielderWalkLeft;

                case UnitAnimType.Trapper_Idle: return UnitAnim.TrapperIdleLeft;
                case UnitAnimType.Trapper_Trap: return UnitAnim.TrapperTrapLeft;
                case UnitAnimType.Trapper_Walk: return UnitAnim.TrapperWalkLeft;

                case UnitAnimType.Stunner_Idle: return UnitAnim.StunnerIdleLeft;
                case UnitAnimType.Stunner_Walk: return UnitAnim.StunnerWalkLeft;
                case UnitAnimType.Stunner_Attack: return UnitAnim.StunnerAttackLeft;

                case UnitAnimType.Arrow_Idle: return UnitAnim.ArrowIdleLeft;
                case UnitAnimType.Arrow_Walk: return UnitAnim.ArrowWalkLeft;
            }
            case 5: switch(animType)
            {
                case UnitAnimType.Idle: default: return UnitAnim.IdleDown;

                case UnitAnimType.Hero_Idle: return UnitAnim.HeroIdleDown;
                case UnitAnimType.Hero_Walk: return UnitAnim.HeroWalkDownLeft;                
                case UnitAnimType.Hero_Sword: return UnitAnim.HeroSwordDown;
                
                case UnitAnimType.Walk: return UnitAnim.WalkLeftDown;


                case UnitAnimType.Arrow_Attack: return UnitAnim.ArrowAttackDownLeft;
                case UnitAnimType.Minion_Attack: return UnitAnim.MinionAttackDownLeft;


                case UnitAnimType.Shielder_Attack: return UnitAnim.ShielderAttackDownLeft;
                case UnitAnimType.Shielder_Idle: return UnitAnim.ShielderIdleDown;
                case UnitAnimType.Shielder_Walk: return UnitAnim.ShielderWalkDownLeft;

                case UnitAnimType.Trapper_Idle: return UnitAnim.TrapperIdleDown;
                case UnitAnimType.Trapper_Trap: return UnitAnim.TrapperTrapDown;
                case UnitAnimType.Trapper_Walk: return UnitAnim.TrapperWalkDownLeft;

                case UnitAnimType.Stunner_Idle: return UnitAnim.StunnerIdleDown;
                case UnitAnimType.Stunner_Walk: return UnitAnim.StunnerWalkDownLeft;
                case UnitAnimType.Stunner_Attack: return UnitAnim.StunnerAttackDownLeft;

                case UnitAnimType.Arrow_Idle: return UnitAnim.ArrowIdleDown;
                case UnitAnimType.Arrow_Walk: return UnitAnim.ArrowWalkDownLeft;
            }
            case 6: switch(animType)
            {
                // Only this angle has clips for Hero_Intro, Hero_Countered, Hero_Stunned,
                // Hero_Defend, Hero_Sword_Fast and Hero_Wake_Up. At any other angle they resolve
                // to an idle clip, yet PlayAnimForced still passes true for most of them.
                default: return UnitAnim.HeroIdleDown;
                case UnitAnimType.Hero_Walk: return UnitAnim.HeroWalkDown;
                case UnitAnimType.Hero_Intro: return UnitAnim.HeroIntro;
                case UnitAnimType.Hero_Shield_Bash: return UnitAnim.HeroShieldBashDown;
                case UnitAnimType.Hero_Sword: return UnitAnim.HeroSwordDown;
                case UnitAnimType.Hero_Countered: return UnitAnim.HeroCounteredDown;
                case UnitAnimType.Hero_Stunned: return UnitAnim.HeroStunnedDown;
                case UnitAnimType.Hero_Defend: return UnitAnim.HeroDefendDown;
                case UnitAnimType.Hero_Sword_Fast: return UnitAnim.HeroSwordFastDown;
                case UnitAnimType.Hero_Wake_Up: return UnitAnim.HeroWakeUpDown;
                
                case UnitAnimType.Idle: return UnitAnim.IdleDown;
                case UnitAnimType.Walk: return UnitAnim.WalkDown;


                case UnitAnimType.Arrow_Attack: return UnitAnim.ArrowAttackDown;
                case UnitAnimType.Minion_Attack: return UnitAnim.MinionAttackDown;


                case UnitAnimType.Shielder_Attack: return UnitAnim.ShielderAttackDown;
                case UnitAnimType.Shielder_Idle: return UnitAnim.ShielderIdleDown;
                case UnitAnimType.Shielder_Walk: return UnitAnim.ShielderWalkDown;

                case UnitAnimType.Trapper_Idle: return UnitAnim.TrapperIdleDown;
                case UnitAnimType.Trapper_Trap: return UnitAnim.TrapperTrapDown;
                case UnitAnimType.Trapper_Walk: return UnitAnim.TrapperWalkDown;

                case UnitAnimType.Stunner_Idle: return UnitAnim.StunnerIdleDown;
                case UnitAnimType.Stunner_Walk: return UnitAnim.StunnerWalkDown;
                case UnitAnimType.Stunner_Attack: return UnitAnim.StunnerAttackDown;

                case UnitAnimType.Arrow_Idle: return UnitAnim.ArrowIdleDown;
                case UnitAnimType.Arrow_Walk: return UnitAnim.ArrowWalkDown;
            }
            case 7: switch(animType)
            {
                default: return UnitAnim.HeroIdleDown;
                // Listed because this set's default is the hero idle clip, not the plain one.
                case UnitAnimType.Idle: return UnitAnim.IdleDown;

                case UnitAnimType.Hero_Walk: return UnitAnim.HeroWalkDownRight;
                // Angle 7 shares the down shield-bash clip with angle 6; the other hero action
                // types listed at 6 fall to the default here.
                case UnitAnimType.Hero_Shield_Bash: return UnitAnim.HeroShieldBashDown;
                case UnitAnimType.Hero_Sword: return UnitAnim.HeroSwordDown;

                case UnitAnimType.Walk: return UnitAnim.WalkRightDown;


                case UnitAnimType.Arrow_Attack: return UnitAnim.ArrowAttackDownRight;
                case UnitAnimType.Minion_Attack: return UnitAnim.MinionAttackDownRight;


                case UnitAnimType.Shielder_Attack: return UnitAnim.ShielderAttackDownRight;
                case UnitAnimType.Shielder_Idle: return UnitAnim.ShielderIdleDown;
                case UnitAnimType.Shielder_Walk: return UnitAnim.ShielderWalkDownRight;

                case UnitAnimType.Trapper_Idle: return UnitAnim.TrapperIdleDown;
                case UnitAnimType.Trapper_Trap: return UnitAnim.TrapperTrapDown;
                case UnitAnimType.Trapper_Walk: return UnitAnim.TrapperWalkDownRight;

                case UnitAnimType.Stunner_Idle: return UnitAnim.StunnerIdleDown;
                case UnitAnimType.Stunner_Walk: return UnitAnim.StunnerWalkDownRight;
                case UnitAnimType.Stunner_Attack: return UnitAnim.StunnerAttackDownRight;

                case UnitAnimType.Arrow_Idle: return UnitAnim.ArrowIdleDown;
                case UnitAnimType.Arrow_Walk: return UnitAnim.ArrowWalkDownRight;
            }
        }
    }
}
