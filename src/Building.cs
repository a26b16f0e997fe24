/*
 * Buildings register themselves in a shared static list on Awake, which the static GetTarget and
 * GetTargetsInsideAoeArea scan to find targets by team, range and distance. Setup loads health
 * from healthMax, so subclasses set healthMax before calling the base. Damage lowers health and
 * calls DamagedToDeath once when it reaches zero. By default that disables the building in place:
 * it stays in the list, greyed out, and Rebuild can restore it. Demolish instead removes it from
 * the list and destroys its GameObject. Subclasses change size, priority, attacker limits and what
 * death does.
 */
using System.Collections.Generic;
using myNameSpace;
using UnityEngine;

public class Building : MonoBehaviour, ITargetable {
    /// <summary>
    /// Holds every Building that has run Awake, whether dead, neutral or either side, until
    /// Demolish removes it.
    /// </summary>
    public static List<Building> instanceList;

    protected int health;
    protected int healthMax;
    protected bool dead;
    protected bool m_isEnemy;
    protected bool m_isNeutral;
    protected CapturePoint capturePoint;
    public Damage_Info damageInfo;
    protected int attackerCount = 0;




    /// <summary>
    /// Must run before any Building wakes, because Awake adds to this list and would fail on a null
    /// list.
    /// </summary>
    public static void Init_Static() {
        instanceList = new List<Building>();
    }

    /// <summary>
    /// Takes a side and refills health; it also runs again on Rebuild, so a captured building can
    /// change side.
    /// </summary>
    public virtual void Setup(bool m_isEnemy) {
        this.m_isEnemy = m_isEnemy;
        SetMaxHealth();

        // Allies and Enemies with different sprites for minimap
        transform.Find("Minimap").GetComponent<SpriteRenderer>().material = SpriteHolder.GetMaterial(IsEnemy() ? "MinimapOrange" : "MinimapBlue");
    }

    /// <summary>
    /// Prefers a child named "Sprite" and falls back to a renderer on the building itself, so both
    /// prefab layouts work.
    /// </summary>
    public SpriteRenderer GetSpriteRenderer() {
        Transform spriteTransform = transform.Find("Sprite");
        if (spriteTransform != null) {
            return spriteTransform.GetComponent<SpriteRenderer>();
        } else {
            return transform.GetComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// Example: 30 health of 200 gives 0.15.
    /// </summary>
    public float GetHealthRatio() {
        return health * 1.0f / healthMax;
    }

    public void SetCapturePoint(CapturePoint capturePoint) {
        this.capturePoint = capturePoint;
    }

    /// <summary>
    /// Copies healthMax into health, so a subclass must set healthMax before this runs; if
    /// healthMax is 0, health ends at 0.
    /// </summary>
    protected virtual void SetMaxHealth() {
        health = healthMax;
        UpdateVisualHealth();
    }

    /// <summary>
    /// Replaces damageInfo with all ones; subclasses that deal more damage overwrite it after
    /// calling base.Awake.
    /// </summary>
    protected virtual void Awake() {
        instanceList.Add(this);
        damageInfo = new Damage_Info(1, 1, 1, 1, 1, 1);
    }

    protected virtual void Update() {
    }

    /// <summary>
    /// Marks the building dead but keeps it in instanceList and in the scene, grey on the minimap
    /// at 30% alpha, so Rebuild can bring it back.
    /// </summary>
    private void DestroySelf() {
        dead = true;
        transform.Find("Minimap").GetComponent<SpriteRenderer>().material = SpriteHolder.GetMaterial("MinimapGrey");
        GetSpriteRenderer().color = new Color(1, 1, 1, .3f);
        if (capturePoint != null) {
            // This Building is enslaved to a CapturePoint object
            capturePoint.BuildingDisabled(this);
        }
    }

    /// <summary>
    /// Setup runs first so health and the minimap colour are reset before dead is cleared and full
    /// opacity is restored.
    /// </summary>
    public virtual void Rebuild(bool m_isEnemy) {
        Setup(m_isEnemy);
        dead = false;
        GetSpriteRenderer().color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// Temporarily Disable a Building
    /// </summary>
    public void Disable() {
        DestroySelf();
    }

    /// <summary>
    /// The capture point is told before the object goes. Removal from instanceList keeps target
    /// searches from returning a destroyed building.
    /// </summary>
    public virtual void Demolish() {
        if (capturePoint != null) {
            // This Building is enslaved to a CapturePoint object
            capturePoint.BuildingDemolished(this);
        }
        dead = true;
        instanceList.Remove(this);
        Event_Speaker.Broadcast(Event_Trigger.Building_Demolished, this);
        Destroy(gameObject);
    }

    /// <summary>
    /// Subclasses override this to Demolish outright instead of only disabling.
    /// </summary>
    protected virtual void DamagedToDeath() {
        DestroySelf();
        Event_Speaker.Broadcast(Event_Trigger.Building_DamagedToDeath, this);
    }

    /// <summary>
    /// Example: 150 of 200 shows the bar with the inner part at 0.75 width; at full health the bar
    /// is hidden.
    /// </summary>
    protected void UpdateVisualHealth() {
        float healthRatio = (float)health / healthMax;
        if (healthRatio < 1f) {
            transform.Find("HPBar").gameObject.SetActive(true);
            transform.Find("HPBar").Find("HPBarIn").localScale = new Vector3(healthRatio, 1);
        } else {
            transform.Find("HPBar").gameObject.SetActive(false);
        }
    }

    public bool IsEnemy() {
        return m_isEnemy;
    }

    public bool IsPlayer() {
        return false;
    }

    public bool IsNeutral() {
        return m_isNeutral;
    }

    public bool IsDead() {
        return dead;
    }

    /// <summary>
    /// Relies on Unity's overloaded null check on this component, which reports true once it has
    /// been destroyed (its gameObject would throw then).
    /// </summary>
    public bool IsDemolished() {
        return this == null;
    }

    public bool CanBeTargeted() {
        return true;
    }


    #region ITargetable Interactions
    public Vector3 GetPosition() {
        // Returns the origin when the component is already destroyed, so stale references held by
        // attackers don't throw.
        if (this == null) {
            return Vector3.zero;
        }
        return transform.position;
    }

    public bool Damage(Player.GamepadButton gamepadButton) {
        Debug.LogError("BUILDING DAMAGED BY PLAYER!");
        return false;
    }

    public virtual void DamagePlayerCombo(Player.Combo combo) {
        Debug.LogError("BUILDING DAMAGED BY DamagePlayerCombo!");
    }

    /// <summary>
    /// Receives Damage
    /// </summary>
    public void Damage(ITargetable target, Damage_Info damageInfo) {
        // Health is clamped at 0, and the dead flag lets DamagedToDeath fire only once. Example:
        // 10 health hit by 25 becomes 0 and triggers it.
        health -= damageInfo.building;
        if (health <= 0) { health = 0; if (!dead) DamagedToDeath(); }
        UpdateVisualHealth();
    }

    public void Damage(ITargetableObject targetObject, Damage_Info damageInfo) {
        health -= damageInfo.building;
        if (health <= 0) { health = 0; if (!dead) DamagedToDeath(); }
        UpdateVisualHealth();
    }

    public void Knockback(Vector3 from, float distance) {
        // Can't be knocked back!
    }

    public void GetStunned() {
        // Can't be stunned!
    }

    public virtual float GetSize() {
        return 8f;
    }

    public virtual int GetPriority() {
        return 100;
    }

    /// <summary>
    /// AddAttacker and RemAttacker are expected to be called in pairs, so attackerCount tracks how
    /// many units are currently targeting this building.
    /// </summary>
    public virtual void AddAttacker() {
        attackerCount++;
    }

    public virtual void RemAttacker() {
        attackerCount--;
    }

    /// <summary>
    /// Allows at most 14 attackers by default; Gate and Turret raise this.
    /// </summary>
    public virtual bool CanAddAttacker() {
        return attackerCount < 14;
    }

    public float GetMoveSpeed() { return 0; }

    public Vector3 GetMoveVector() { return Vector3.zero; }

    public Transform GetTransform() {
        return transform;
    }
    #endregion


    /// <summary>
    /// Find a Building that is Not dead, Not Neutral, on the same side as isEnemy, open to attackers, within range and closest, if any.
    /// </summary>
    public static ITargetable GetTarget(Vector3 pos, float maxTargetDistance, bool isEnemy, ITargetable ignore = null) {
        ITargetable targetableBuilding = null;
        // Skips dead, neutral, wrong-side and full buildings, plus any beyond maxTargetDistance,
        // and keeps the closest of the rest. Returns null if none match.
        foreach (ITargetable building in instanceList) {
            if (building.IsDead()) continue;
            if (building.IsNeutral()) continue;
            if (building.IsEnemy() != isEnemy) continue;
            if (!building.CanAddAttacker()) continue;

            if (Vector3.Distance(pos, building.GetPosition()) > maxTargetDistance)
                continue;

            if (targetableBuilding == null) {
                targetableBuilding = building;
            } else {
                // Ties keep the building found first, because the test is strictly less than.
                if (Vector3.Distance(pos, building.GetPosition()) < Vector3.Distance(pos, targetableBuilding.GetPosition())) {
                    targetableBuilding = building;
                }
            }
        }
        return targetableBuilding;
    }

    public static List<ITargetable> GetTargetsInsideAoeArea(Vector3 pos, float distance, bool teamIsEnemy) {
        List<ITargetable> targetList = new List<ITargetable>();
        // Unlike GetTarget, this does not filter out dead, neutral or full buildings; it checks
        // only the side and the radius.
        foreach (ITargetable target in instanceList) {
            if (target.IsEnemy() != teamIsEnemy || Vector3.Distance(pos, target.GetPosition()) > distance) {

            } else {
                targetList.Add(target);
            }
        }
        return targetList;
    }

}
