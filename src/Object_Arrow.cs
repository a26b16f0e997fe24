/*
 * A straight-flying projectile fired by a Unit. Spawn instantiates the prefab, and Setup aims it
 * at the target's current position, starting 5 units out from the shooter. While Flying it moves
 * 120 units per second and expires after 300 units. Each frame it checks for a hit within 5 units:
 * first the player (enemy arrows only), then opposing units, then targetable opposing heroes, then
 * living, non-neutral opposing buildings. After that it raycasts the frame's path for obstacles
 * and shields. Enemy arrows join GameHandler.counterList, and a shield hit or GetCountered turns
 * the arrow into a one-second spinning, shrinking fade. Init_Static must create instanceList
 * before any Setup.
 */
using System.Collections.Generic;
using UnityEngine;

public class Object_Arrow : MonoBehaviour, ICounterable, ITargetableObject {

    public static List<Object_Arrow> instanceList;

    /// <summary>
    /// In units per second.
    /// </summary>
    private float speed = 120f;

    private Vector3 aimVector;
    private Unit from;
    private ITargetable target;

    /// <summary>
    /// Summed from each frame's movement. At 300 units, which is 2.5 seconds at 120 units per
    /// second, the arrow is destroyed.
    /// </summary>
    private float distanceTravelled;

    private enum State {
        Flying,
        Countered,
    }
    private State state;
    private float counteredTimer;
    private Vector3 counteredEuler;
    private Vector3 counteredScale;

    /// <summary>
    /// Only logs. The deflection itself comes from the raycast against the objects layer in Update.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other) {
        if(other.transform.parent != null && other.transform.parent.GetComponent<Combo_Shield>() != null) {
            Debug.Log("Hit Shield!");
        }
    }

    public static void Init_Static() {
        instanceList = new List<Object_Arrow>();
    }

    public void Setup(Unit from, ITargetable target, bool leadTarget) {
        this.from = from;
        this.target = target;

        state = State.Flying;

        leadTarget = false;

        Vector3 aimVector;
        if(leadTarget) {
            float timeToTarget = Vector3.Distance(target.GetPosition(), from.GetPosition()) / speed;
            Vector3 targetLeadPosition = target.GetPosition() + target.GetMoveVector() * target.GetMoveSpeed() * timeToTarget;
            aimVector = targetLeadPosition - from.transform.position;
        } else {
            aimVector = target.GetPosition() - from.transform.position;
        }
        aimVector = aimVector.normalized;
        // Starts 5 units out along the aim direction from the shooter's position.
        transform.position = from.transform.position + aimVector * 5f;
        this.aimVector = aimVector;
        // The sprite faces the flight direction. For example, an aim of (0,1) gives 90 degrees.
        float angle = Mathf.Atan2(aimVector.y, aimVector.x) * Mathf.Rad2Deg;
        transform.localEulerAngles = new Vector3(0, 0, angle);
        // The Counterable marker stays hidden until an enemy arrow comes within
        // GetMaxCounterDistance of the player.
        transform.Find("Counterable").gameObject.SetActive(false);
        instanceList.Add(this);

        // Only enemy arrows can be countered, and GetCountered or a removal on destroy takes them
        // off the list again.
        if (from.IsEnemy()) {
            GameHandler.counterList.Add(this);
        }
    }

    private void Update() {
        switch(state) {
        case State.Flying:
            float moveAmount = speed * Time.deltaTime;
            transform.position += aimVector * moveAmount;
            distanceTravelled += moveAmount;
            if (distanceTravelled >= 300f) {
                DestroySelf();
                GameHandler.counterList.Remove(this);
            } else {
                if (from.IsEnemy()) {
                    // When the player cannot be targeted, the marker keeps its last state and the
                    // player is neither hit nor checked.
                    if (Player.instance.CanBeTargeted()) {
                        float distance = Vector3.Distance(transform.position, Player.instance.GetPosition());
                        if (distance < 5f) {
                            Sound_Manager.PlaySound(myNameSpace.Sound.Arrow_Hit, GetPosition());
                            Player.instance.Damage(this, from.damageInfo);
                            
                            DestroySelf();
                            GameHandler.counterList.Remove(this);
                            return;
                        }
                        transform.Find("Counterable").gameObject.SetActive(distance < GetMaxCounterDistance());
                    }
                }

                // Destroy is not immediate, so each hit returns at once; one arrow damages one thing.
                List<Unit> unitList = from.IsEnemy() ? Unit.friendlyList : Unit.enemyList;
                foreach (ITargetable unit in unitList) {
                    if (Vector3.Distance(transform.position, unit.GetPosition()) < 5f) {
                        Sound_Manager.PlaySound(myNameSpace.Sound.Arrow_Hit, GetPosition());
                        unit.Damage(this, from.damageInfo);
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                        return;
                    }
                }

                // Check Heroes
                foreach (Hero hero in Hero.instanceList) {
                    if (hero.CanBeTargeted()) {
                        if (hero.IsEnemy() != from.IsEnemy()) {
                            if (Vector3.Distance(transform.position, hero.GetPosition()) < 5f) {
                                Sound_Manager.PlaySound(myNameSpace.Sound.Arrow_Hit, GetPosition());
                                // Heroes take a fixed 1 rather than the shooter's damageInfo.
                                hero.Damage(this, 1);
                                DestroySelf();
                                GameHandler.counterList.Remove(this);
                                return;
                            }
                        }
                    }
                }

                // Check Buildings
                List<Building> buildingList = Building.instanceList;
                foreach (Building building in buildingList) {
                    if(!building.IsNeutral()) {
                        if(!building.IsDead() && building.IsEnemy() != from.IsEnemy()) {
                            if(Vector3.Distance(transform.position, building.GetPosition()) < 5f) {
                                Sound_Manager.PlaySound(myNameSpace.Sound.Arrow_Hit, GetPosition());
                                building.Damage(this, from.damageInfo);
                                DestroySelf();
                                GameHandler.counterList.Remove(this);
                                // This leaves the loop but not the method, so the obstacle raycast
                                // below still runs this frame. The same holds after the expiry
                                // branch.
                                break;
                            }
                        }
                    }
                }
            }

            // Check Obstacles
            RaycastHit2D raycastHit2D = Physics2D.Raycast(GetPosition() - aimVector * moveAmount, aimVector, moveAmount, GameHandler.layerMaskObstacles);
            if(raycastHit2D.collider != null && raycastHit2D.transform.GetComponent<Building>() == null) {
                Sound_Manager.PlaySound(myNameSpace.Sound.Arrow_Hit, GetPosition());
                DestroySelf();
                GameHandler.counterList.Remove(this);
            } else {
                // Tested only when no obstacle was hit. A collider on the objects layer whose
                // parent has a Combo_Shield counters the arrow.
                raycastHit2D = Physics2D.Raycast(GetPosition() - aimVector * moveAmount, aimVector, moveAmount, GameHandler.layerMaskObjects);
                if (raycastHit2D.collider != null) {
                    if (raycastHit2D.transform.parent != null) {
                        Combo_Shield comboShield = raycastHit2D.transform.parent.GetComponent<Combo_Shield>();
                        if (comboShield != null) {
                            GetCountered();
                        }
                    }
                }
            }
            break;
        case State.Countered:
            // Moves backwards at 20 units per second and spins at 1080 degrees per second, which
            // is three turns. Each frame the scale loses scale × deltaTime, leaving about 37%
            // after the one second before destruction.
            transform.position += aimVector * 20f * Time.deltaTime;
            counteredEuler.z += 1080f * Time.deltaTime;
            transform.localEulerAngles = counteredEuler;
            counteredScale -= counteredScale * Time.deltaTime;
            transform.localScale = counteredScale;

            counteredTimer += Time.deltaTime;
            if(counteredTimer >= 1f) {
                DestroySelf();
            }
            break;
        }
    }

    /// <summary>
    /// Removes the arrow only from instanceList. Removal from counterList is left to the callers.
    /// </summary>
    private void DestroySelf() {
        instanceList.Remove(this);
        Object.Destroy(gameObject);
    }

    public bool IsDead() {
        return false;
    }

    public bool CanBeCountered() {
        return state != State.Countered;
    }

    /// <summary>
    /// The current rotation and scale become the starting values of the countered fade. The
    /// reversed aimVector drives the backwards drift.
    /// </summary>
    public void GetCountered() {
        Sound_Manager.PlaySound(myNameSpace.Sound.Arrow_Deflect, GetPosition());
        state = State.Countered;
        aimVector *= -1f;
        counteredEuler = transform.localEulerAngles;
        counteredScale = transform.localScale;
        GameHandler.counterList.Remove(this);
        transform.Find("Counterable").gameObject.SetActive(false);
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public float GetMaxCounterDistance() {
        return 40f;
    }

    /// <summary>
    /// Guided drones return 50.
    /// </summary>
    public int GetCounterPriority() {
        return 20;
    }

    public bool IsEnemy() {
        return from.IsEnemy();
    }

    public bool IsFromEnemy() {
        return from.IsEnemy();
    }

    public bool IsFromPlayer() {
        return false;
    }

    public static void Spawn(Unit from, ITargetable target, bool leadTarget = false) {
        Transform arrowTransform = Object.Instantiate(GameHandler.pfObject_Arrow).transform;
        arrowTransform.GetComponent<Object_Arrow>().Setup(from, target, leadTarget);
    }

}
