/*
 * Maps a unit's animation type plus a facing to a skeleton clip, and a finished clip back to its
 * type. Each unit keeps the last type and angle it played, so a repeat request for the same pair
 * does not reach the skeleton again. The play forms go through the skeleton's PlayAnim. The update
 * forms instead call PlayAnimContinueFrames when only the facing of the active type changes.
 * Subclasses set their attack and follow-up idle in Awake and receive clip callbacks, where
 * PlayIdleAfterAttack switches to that idle once the attack clip completes. The two lookup tables
 * are static, so all units share them, and they are built together on the first lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// Turns an animation type and a facing into a skeleton clip. Facings are angles 0 to 8 in steps
/// of 45 degrees, counter-clockwise from right: 0 right, 2 up, 4 left, 6 down, and 8 right again.
/// The int-angle forms here keep the active type and angle and play at rate 1; the other overloads
/// convert a direction to an angle and hand on to them, dropping any frameRateMod.
/// </summary>
public abstract class UnitAnimation_Base : MonoBehaviour {

    /// <summary>
    /// Found in Awake, so a subclass overriding Awake has to call base.Awake before anything plays.
    /// </summary>
    protected UnitSkeleton skeleton;

    /// <summary>
    /// The last type played, compared by PlayAnim and UpdateAnimAngle to decide whether to skip or
    /// continue.
    /// </summary>
    protected UnitAnimType activeAnim;
    /// <summary>
    /// Stored raw, not normalized, so 0 and 8 compare unequal here even though both select the
    /// right-facing clip.
    /// </summary>
    protected int activeAngle;
    /// <summary>
    /// The one-shot attack, restarted on every play, and the idle played once it completes; set by
    /// each subclass in Awake.
    /// </summary>
    protected UnitAnimType attackAnimType;
    protected UnitAnimType idleAfterAttackAnimType;

    /// <summary>
    /// Clips per type, indexed by angle 0 to 7.
    /// </summary>
    private static Dictionary<UnitAnimType, UnitAnim[]> unitAnimTable;
    /// <summary>
    /// Reverse of unitAnimTable, filled from it plus the extra clips added at the end of
    /// BuildTables.
    /// </summary>
    private static Dictionary<UnitAnim, UnitAnimType> unitAnimTypeTable;

    protected virtual void Awake() {
        // Transform.Find with a plain name searches only direct children, so the object needs a
        // child named Body that carries a UnitSkeleton.
        skeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
    }

    /// <summary>
    /// Receives the clip just finished. The archer subclass converts it to a type, reports it to
    /// its unit, then calls PlayIdleAfterAttack.
    /// </summary>
    public abstract void OnAnimComplete(UnitAnim unitAnim);

    /// <summary>
    /// Receives a clip event string. Subclasses switch on exact names and ignore the rest.
    /// </summary>
    public abstract void OnAnimTrigger(string trigger);

    /// <summary>
    /// Call from OnAnimComplete. PlayAnim, so an idle already active at this angle is not
    /// restarted.
    /// </summary>
    protected void PlayIdleAfterAttack(UnitAnimType animType) {
        // Other completed types leave the animation as it is. The idle uses the attack's stored
        // angle: attack at 3 (up-left) gives the Dir4 entry at index 3, the up idle.
        if (animType == attackAnimType) {
            PlayAnim(idleAfterAttackAnimType, activeAngle);
        }
    }

    /// <summary>
    /// Walking in dir, with the plain walk clips.
    /// </summary>
    public virtual void MovementDir(Vector3 dir) {
        // Plays the generic Walk table. Unit-specific walks such as Arrow_Walk need the
        // two-argument form.
        MovementDir(dir, UnitAnimType.Walk);
    }

    public virtual void MovementDir(Vector3 dir, UnitAnimType animType) {
        // Uses PlayAnim, so calling every frame with an unchanged facing does nothing, while a new
        // facing starts the new clip through PlayAnimForced rather than continuing frames.
        PlayAnim(animType, GetAngleFromVector(dir));
    }

    public virtual void PlayAnim(UnitAnimType animType) {
        // Keeps the current facing, so only a type change starts a clip.
        PlayAnim(animType, activeAngle);
    }

    public virtual void PlayAnim(UnitAnimType animType, int angle) {
        // A same-type, same-angle request returns early even for the attack, so replaying an
        // attack at the same facing needs PlayAnimForced or a different type in between.
        if (animType == activeAnim && activeAngle == angle) {
            return;
        }

        PlayAnimForced(animType, angle);
    }

    public virtual void PlayAnim(UnitAnimType animType, int angle, float frameRateMod) {
        PlayAnim(animType, angle);
    }

    public virtual void PlayAnim(UnitAnimType animType, float frameRateMod) {
        PlayAnim(animType);
    }

    public virtual void PlayAnim(UnitAnimType animType, Vector3 dir) {
        PlayAnim(animType, GetAngleFromVector(dir));
    }

    public virtual void PlayAnim(UnitAnimType animType, Vector3 dir, float frameRateMod) {
        PlayAnim(animType, GetAngleFromVector(dir), frameRateMod);
    }

    public virtual void PlayAnimForced(UnitAnimType animType, int angle) {
        // State is updated before the lookup so later PlayAnim and UpdateAnimAngle calls compare
        // against this request, including its raw angle.
        activeAnim = animType;
        activeAngle = angle;

        UnitAnim unitAnim = GetUnitAnim(animType, angle);

        // The flag is true only when the requested type is this unit's attack type; every other
        // type passes false.
        skeleton.PlayAnim(unitAnim, animType == attackAnimType, 1f);
    }

    public virtual void PlayAnimForced(UnitAnimType animType, int angle, float frameRateMod) {
        PlayAnimForced(animType, angle);
    }

    public virtual void PlayAnimForced(UnitAnimType animType, Vector3 dir) {
        PlayAnimForced(animType, GetAngleFromVector(dir));
    }

    public virtual void PlayAnimForced(UnitAnimType animType, Vector3 dir, float frameRateMod) {
        PlayAnimForced(animType, GetAngleFromVector(dir), frameRateMod);
    }

    /// <summary>
    /// The direction comes before the type here, the reverse of the three-argument overload below.
    /// </summary>
    public virtual void UpdateAnimDir(Vector3 dir, UnitAnimType animType) {
        UpdateAnimAngle(animType, GetAngleFromVector(dir));
    }

    public virtual void UpdateAnimDir(UnitAnimType animType, Vector3 dir, float frameRateMod) {
        UpdateAnim(animType, GetAngleFromVector(dir), frameRateMod);
    }

    public virtual void UpdateAnimAngle(UnitAnimType animType, int angle) {
        // Only a facing change within the active type continues frames. A different type always
        // starts fresh, since PlayAnim's early return cannot fire when the types differ.
        if (animType == activeAnim) {
            if (activeAngle == angle) {
                return;
            }

            // Example: active Walk at 0, then UpdateAnimAngle(Walk, 1) stores 1 and hands
            // WalkRightUp to PlayAnimContinueFrames, without passing the attack flag.
            activeAngle = angle;
            UnitAnim unitAnim = GetUnitAnim(activeAnim, activeAngle);

            skeleton.PlayAnimContinueFrames(unitAnim, 1f);
        } else {
            PlayAnim(animType, angle);
        }
    }

    public virtual void UpdateAnim(UnitAnimType animType, int angle, float frameRateMod) {
        UpdateAnimAngle(animType, angle);
    }

    /// <summary>
    /// Rounds the direction to the nearest of the 8 facings. Directions just below right give 8, a
    /// zero vector gives 0.
    /// </summary>
    public static int GetAngleFromVector(Vector3 dir) {
        // Atan2 gives degrees in -180 to 180, with y before x.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // Shifts negatives into 180 to 360: (0,-1) gives -90, then 270, then index 6 (down).
        if (angle < 0) angle += 360;
        // Yields 0 to 8. (1,1) gives 45 and index 1. An exact half step such as 22.5 gives 0.5,
        // and Mathf.RoundToInt rounds halves to the even integer, here 0.
        return Mathf.RoundToInt(angle / 45f);
    }

    /// <summary>
    /// Maps a type and a 0 to 8 angle to a clip; both 0 and 8 mean right, any other angle counts as
    /// up. Types with only four facings use up for the upper diagonals and down for the lower
    /// ones. Types with one clip use it at every angle, and unknown types give the plain idle.
    /// </summary>
    public static UnitAnim GetUnitAnim(UnitAnimType animType, int angle) {
        // Either table being null means neither is built, because BuildTables fills both.
        if (unitAnimTable == null) BuildTables();

        if (angle == 8) angle = 0;
        // Example: 9 or -1 becomes 2, so a bad angle shows the up clip rather than throwing.
        if (angle < 0 || angle > 7) angle = 2;

        UnitAnim[] unitAnims;
        if (!unitAnimTable.TryGetValue(animType, out unitAnims)) {
            // Idle must stay in the table, because it is the fallback for every missing type.
            unitAnims = unitAnimTable[UnitAnimType.Idle];
        }
        // Every entry comes from Dir8, Dir4 or Dir1, so each array holds eight clips and the 0 to
        // 7 index is always in range.
        return unitAnims[angle];
    }

    /// <summary>
    /// The type a clip belongs to, so a finished clip can be reported by type. The second sword
    /// swings count as Sword, and the minion idle and walk clips and the website walk as Idle and
    /// Walk. Returns None for a clip of no type.
    /// </summary>
    public static UnitAnimType ConvertUnitAnimToUnitAnimType(UnitAnim unitAnim) {
        if (unitAnimTypeTable == null) BuildTables();

        UnitAnimType animType;
        if (unitAnimTypeTable.TryGetValue(unitAnim, out animType)) {
            return animType;
        }
        // Callers comparing against their attack type see None as no match, so an unmapped clip
        // triggers no idle switch.
        return UnitAnimType.None;
    }

    private static void BuildTables() {
        unitAnimTable = new Dictionary<UnitAnimType, UnitAnim[]>();

        // Besides the player's own idle, this entry serves as the fallback in GetUnitAnim.
        unitAnimTable[UnitAnimType.Idle] = Dir4(UnitAnim.IdleRight, UnitAnim.IdleUp, UnitAnim.IdleLeft, UnitAnim.IdleDown);
        unitAnimTable[UnitAnimType.Walk] = Dir8(UnitAnim.WalkRight, UnitAnim.WalkRightUp, UnitAnim.WalkUp, UnitAnim.WalkLeftUp, UnitAnim.WalkLeft, UnitAnim.WalkLeftDown, UnitAnim.WalkDown, UnitAnim.WalkRightDown);
        // Only the first swing set is here, so GetUnitAnim never returns the second swings added
        // to the reverse table below.
        unitAnimTable[UnitAnimType.Sword] = Dir8(UnitAnim.SwordRight, UnitAnim.SwordUpRight, UnitAnim.SwordUp, UnitAnim.SwordUpLeft, UnitAnim.SwordLeft, UnitAnim.SwordDownLeft, UnitAnim.SwordDown, UnitAnim.SwordDownRight);
        unitAnimTable[UnitAnimType.Counter] = Dir8(UnitAnim.CounterRight, UnitAnim.CounterUpRight, UnitAnim.CounterUp, UnitAnim.CounterUpLeft, UnitAnim.CounterLeft, UnitAnim.CounterDownLeft, UnitAnim.CounterDown, UnitAnim.CounterDownRight);

        unitAnimTable[UnitAnimType.ComboSpike] = Dir4(UnitAnim.ComboSpikeRight, UnitAnim.ComboSpikeUp, UnitAnim.ComboSpikeLeft, UnitAnim.ComboSpikeDown);
        unitAnimTable[UnitAnimType.ComboShield] = Dir4(UnitAnim.ComboShieldRight, UnitAnim.ComboShieldUp, UnitAnim.ComboShieldLeft, UnitAnim.ComboShieldDown);
        unitAnimTable[UnitAnimType.ComboFlurry] = Dir4(UnitAnim.ComboFlurryRight, UnitAnim.ComboFlurryUp, UnitAnim.ComboFlurryLeft, UnitAnim.ComboFlurryDown);
        // Single-clip types ignore the facing entirely.
        unitAnimTable[UnitAnimType.ComboEarthshatter] = Dir1(UnitAnim.ComboEarthshatter);
        unitAnimTable[UnitAnimType.ComboWhirlwind] = Dir1(UnitAnim.ComboWhirlwind);
        unitAnimTable[UnitAnimType.ComboHeal] = Dir1(UnitAnim.ComboHeal);
        unitAnimTable[UnitAnimType.ComboBoostMinions] = Dir1(UnitAnim.ComboBoostMinions);
        unitAnimTable[UnitAnimType.ComboSuperSlashStart] = Dir1(UnitAnim.ComboSuperSlashStart);
        unitAnimTable[UnitAnimType.ComboSuperSlashEnd] = Dir1(UnitAnim.ComboSuperSlashEnd);
        unitAnimTable[UnitAnimType.ComboSuperSlashSlide] = Dir4(UnitAnim.ComboSuperSlashSlideRight, UnitAnim.ComboSuperSlashSlideUp, UnitAnim.ComboSuperSlashSlideLeft, UnitAnim.ComboSuperSlashSlideDown);

        // Minion idle and walk have no types of their own; their clips are only mapped back at the
        // end, so GetUnitAnim never returns them.
        unitAnimTable[UnitAnimType.Minion_Attack] = Dir8(UnitAnim.MinionAttackRight, UnitAnim.MinionAttackUpRight, UnitAnim.MinionAttackUp, UnitAnim.MinionAttackUpLeft, UnitAnim.MinionAttackLeft, UnitAnim.MinionAttackDownLeft, UnitAnim.MinionAttackDown, UnitAnim.MinionAttackDownRight);
        unitAnimTable[UnitAnimType.Minion_Victory] = Dir1(UnitAnim.MinionVictory);

        unitAnimTable[UnitAnimType.Arrow_Idle] = Dir4(UnitAnim.ArrowIdleRight, UnitAnim.ArrowIdleUp, UnitAnim.ArrowIdleLeft, UnitAnim.ArrowIdleDown);
        unitAnimTable[UnitAnimType.Arrow_Walk] = Dir8(UnitAnim.ArrowWalkRight, UnitAnim.ArrowWalkUpRight, UnitAnim.ArrowWalkUp, UnitAnim.ArrowWalkUpLeft, UnitAnim.ArrowWalkLeft, UnitAnim.ArrowWalkDownLeft, UnitAnim.ArrowWalkDown, UnitAnim.ArrowWalkDownRight);
        unitAnimTable[UnitAnimType.Arrow_Attack] = Dir8(UnitAnim.ArrowAttackRight, UnitAnim.ArrowAttackUpRight, UnitAnim.ArrowAttackUp, UnitAnim.ArrowAttackUpLeft, UnitAnim.ArrowAttackLeft, UnitAnim.ArrowAttackDownLeft, UnitAnim.ArrowAttackDown, UnitAnim.ArrowAttackDownRight);
        unitAnimTable[UnitAnimType.Arrow_Victory] = Dir1(UnitAnim.ArrowVictory);

        unitAnimTable[UnitAnimType.Shielder_Idle] = Dir4(UnitAnim.ShielderIdleRight, UnitAnim.ShielderIdleUp, UnitAnim.ShielderIdleLeft, UnitAnim.ShielderIdleDown);
        unitAnimTable[UnitAnimType.Shielder_Walk] = Dir8(UnitAnim.ShielderWalkRight, UnitAnim.ShielderWalkUpRight, UnitAnim.ShielderWalkUp, UnitAnim.ShielderWalkUpLeft, UnitAnim.ShielderWalkLeft, UnitAnim.ShielderWalkDownLeft, UnitAnim.ShielderWalkDown, UnitAnim.ShielderWalkDownRight);
        unitAnimTable[UnitAnimType.Shielder_Attack] = Dir8(UnitAnim.ShielderAttackRight, UnitAnim.ShielderAttackUpRight, UnitAnim.ShielderAttackUp, UnitAnim.ShielderAttackUpLeft, UnitAnim.ShielderAttackLeft, UnitAnim.ShielderAttackDownLeft, UnitAnim.ShielderAttackDown, UnitAnim.ShielderAttackDownRight);
        unitAnimTable[UnitAnimType.Shielder_Victory] = Dir1(UnitAnim.ShielderVictory);

        unitAnimTable[UnitAnimType.Trapper_Idle] = Dir4(UnitAnim.TrapperIdleRight, UnitAnim.TrapperIdleUp, UnitAnim.TrapperIdleLeft, UnitAnim.TrapperIdleDown);
        unitAnimTable[UnitAnimType.Trapper_Walk] = Dir8(UnitAnim.TrapperWalkRight, UnitAnim.TrapperWalkUpRight, UnitAnim.TrapperWalkUp, UnitAnim.TrapperWalkUpLeft, UnitAnim.TrapperWalkLeft, UnitAnim.TrapperWalkDownLeft, UnitAnim.TrapperWalkDown, UnitAnim.TrapperWalkDownRight);
        unitAnimTable[UnitAnimType.Trapper_Trap] = Dir4(UnitAnim.TrapperTrapRight, UnitAnim.TrapperTrapUp, UnitAnim.TrapperTrapLeft, UnitAnim.TrapperTrapDown);

        unitAnimTable[UnitAnimType.Stunner_Idle] = Dir4(UnitAnim.StunnerIdleRight, UnitAnim.StunnerIdleUp, UnitAnim.StunnerIdleLeft, UnitAnim.StunnerIdleDown);
        unitAnimTable[UnitAnimType.Stunner_Walk] = Dir8(UnitAnim.StunnerWalkRight, UnitAnim.StunnerWalkUpRight, UnitAnim.StunnerWalkUp, UnitAnim.StunnerWalkUpLeft, UnitAnim.StunnerWalkLeft, UnitAnim.StunnerWalkDownLeft, UnitAnim.StunnerWalkDown, UnitAnim.StunnerWalkDownRight);
        unitAnimTable[UnitAnimType.Stunner_Attack] = Dir8(UnitAnim.StunnerAttackRight, UnitAnim.StunnerAttackUpRight, UnitAnim.StunnerAttackUp, UnitAnim.StunnerAttackUpLeft, UnitAnim.StunnerAttackLeft, UnitAnim.StunnerAttackDownLeft, UnitAnim.StunnerAttackDown, UnitAnim.StunnerAttackDownRight);

        unitAnimTable[UnitAnimType.Hero_Idle] = Dir4(UnitAnim.HeroIdleRight, UnitAnim.HeroIdleUp, UnitAnim.HeroIdleLeft, UnitAnim.HeroIdleDown);
        unitAnimTable[UnitAnimType.Hero_Walk] = Dir8(UnitAnim.HeroWalkRight, UnitAnim.HeroWalkUpRight, UnitAnim.HeroWalkUp, UnitAnim.HeroWalkUpLeft, UnitAnim.HeroWalkLeft, UnitAnim.HeroWalkDownLeft, UnitAnim.HeroWalkDown, UnitAnim.HeroWalkDownRight);
        unitAnimTable[UnitAnimType.Hero_Sword] = Dir4(UnitAnim.HeroSwordRight, UnitAnim.HeroSwordUp, UnitAnim.HeroSwordLeft, UnitAnim.HeroSwordDown);
        unitAnimTable[UnitAnimType.Hero_Intro] = Dir1(UnitAnim.HeroIntro);
        // These hero types each reuse one down-facing clip at all eight angles.
        unitAnimTable[UnitAnimType.Hero_Shield_Bash] = Dir1(UnitAnim.HeroShieldBashDown);
        unitAnimTable[UnitAnimType.Hero_Countered] = Dir1(UnitAnim.HeroCounteredDown);
        unitAnimTable[UnitAnimType.Hero_Stunned] = Dir1(UnitAnim.HeroStunnedDown);
        unitAnimTable[UnitAnimType.Hero_Defend] = Dir1(UnitAnim.HeroDefendDown);
        unitAnimTable[UnitAnimType.Hero_Sword_Fast] = Dir1(UnitAnim.HeroSwordFastDown);
        unitAnimTable[UnitAnimType.Hero_Wake_Up] = Dir1(UnitAnim.HeroWakeUpDown);

        // The reverse table; no clip belongs to two types.
        unitAnimTypeTable = new Dictionary<UnitAnim, UnitAnimType>();
        foreach (KeyValuePair<UnitAnimType, UnitAnim[]> pair in unitAnimTable) {
            foreach (UnitAnim unitAnim in pair.Value) {
                // Indexer assignment overwrites instead of throwing, which matters because Dir4
                // and Dir1 arrays repeat the same clip.
                unitAnimTypeTable[unitAnim] = pair.Key;
            }
        }
        // Added after the loop so these clips, absent from the forward table, still report as
        // Sword when they finish.
        foreach (UnitAnim unitAnim in new UnitAnim[] { UnitAnim.SwordDown2, UnitAnim.SwordDownRight2, UnitAnim.SwordDownLeft2, UnitAnim.SwordUp2, UnitAnim.SwordUpLeft2, UnitAnim.SwordUpRight2, UnitAnim.SwordLeft2, UnitAnim.SwordRight2 }) {
            unitAnimTypeTable[unitAnim] = UnitAnimType.Sword;
        }
        foreach (UnitAnim unitAnim in new UnitAnim[] { UnitAnim.MinionIdleDown, UnitAnim.MinionIdleUp, UnitAnim.MinionIdleLeft, UnitAnim.MinionIdleRight }) {
            unitAnimTypeTable[unitAnim] = UnitAnimType.Idle;
        }
        // Only the right-facing website walk exists, and it reports as Walk.
        foreach (UnitAnim unitAnim in new UnitAnim[] { UnitAnim.MinionWalkDown, UnitAnim.MinionWalkUp, UnitAnim.MinionWalkLeft, UnitAnim.MinionWalkRight, UnitAnim.MinionWalkDownLeft, UnitAnim.MinionWalkDownRight, UnitAnim.MinionWalkUpLeft, UnitAnim.MinionWalkUpRight, UnitAnim.WebsiteWalkRight }) {
            unitAnimTypeTable[unitAnim] = UnitAnimType.Walk;
        }
    }

    /// <summary>
    /// Parameter order matches the angle index: 0 right, 1 up-right, up to 7 down-right.
    /// </summary>
    private static UnitAnim[] Dir8(UnitAnim right, UnitAnim upRight, UnitAnim up, UnitAnim upLeft, UnitAnim left, UnitAnim downLeft, UnitAnim down, UnitAnim downRight) {
        return new UnitAnim[] { right, upRight, up, upLeft, left, downLeft, down, downRight };
    }

    /// <summary>
    /// Example: angle 7 (down-right) reads index 7 and gets down. Left and right serve only exact
    /// facings 4 and 0.
    /// </summary>
    private static UnitAnim[] Dir4(UnitAnim right, UnitAnim up, UnitAnim left, UnitAnim down) {
        return new UnitAnim[] { right, up, up, up, left, down, down, down };
    }

    private static UnitAnim[] Dir1(UnitAnim unitAnim) {
        return new UnitAnim[] { unitAnim, unitAnim, unitAnim, unitAnim, unitAnim, unitAnim, unitAnim, unitAnim };
    }
}
