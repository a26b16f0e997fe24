using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// A special action a knight is performing. Hero runs Update every frame until it returns true,
/// and forwards its animation events. The knight turns to its target and swings its sword; the
/// blow lands on the swing's SWORD_HIT and the action ends with the swing. A FovAttack shows the
/// attack wedge and also strikes every opponent inside it.
/// </summary>
public class Hero_Action {

    private const int FOV_ATTACK_ANGLE = 90;
    private const float FOV_ATTACK_DISTANCE = 40f;

    private Hero hero;
    private UnitAnimation_Hero unitAnimation;
    private ITargetable target;
    private Vector3 aimDir;
    private bool fovAttack;
    private bool complete;

    public Hero_Action(Hero hero, UnitAnimation_Hero unitAnimation, ITargetable target, Hero_ActionInfo actionInfo) {
        this.hero = hero;
        this.unitAnimation = unitAnimation;
        this.target = target;
        fovAttack = actionInfo != null && actionInfo.type == Hero_ActionInfo.Type.FovAttack;
        aimDir = (target.GetPosition() - hero.GetPosition()).normalized;
        unitAnimation.PlayAnimForced(UnitAnimType.Hero_Sword, aimDir);
        if (fovAttack) {
            hero.SetAttackAngle(FOV_ATTACK_ANGLE, aimDir, FOV_ATTACK_DISTANCE);
        }
    }

    public bool Update() {
        return complete;
    }

    public void OnAnimComplete(UnitAnimType unitAnimType) {
        if (unitAnimType == UnitAnimType.Hero_Sword) {
            complete = true;
            hero.HideAttackAngle();
            unitAnimation.PlayAnim(UnitAnimType.Hero_Idle);
        }
    }

    public void OnAnimTrigger(string trigger) {
        if (trigger != "SWORD_HIT" || complete) return;
        hero.Attack_Hit();
        if (fovAttack) {
            foreach (ITargetable opponent in GetOpponentsInsideWedge()) {
                if (opponent != target) opponent.Damage(hero, hero.heroInfo.damageInfo);
            }
        }
    }

    /// <summary>
    /// The living opposing units, knights and, for an enemy knight, the player inside the wedge.
    /// </summary>
    private List<ITargetable> GetOpponentsInsideWedge() {
        Vector3 pos = hero.GetPosition();
        List<ITargetable> list = Hero.GetHeroesInsideFovArea(pos, aimDir, FOV_ATTACK_ANGLE, FOV_ATTACK_DISTANCE, !hero.IsEnemy());
        List<ITargetable> candidateList = new List<ITargetable>(hero.IsEnemy() ? Unit.friendlyList : Unit.enemyList);
        if (hero.IsEnemy()) candidateList.Add(Player.instance);
        foreach (ITargetable candidate in candidateList) {
            if (Vector3.Distance(pos, candidate.GetPosition()) <= FOV_ATTACK_DISTANCE && MyUtils.IsPosInsideFov(pos, aimDir, candidate.GetPosition(), FOV_ATTACK_ANGLE)) {
                list.Add(candidate);
            }
        }
        list.RemoveAll(opponent => opponent.IsDead());
        return list;
    }
}
