/*
 * A straight-flying turret shot, faster than the mini-turret one (120 units/s) and with more hit
 * checks. Each Flying frame it moves, expires after 300 units (2.5 s), then tests the player
 * (enemy shots only), units of the other side, heroes of the other side, and finally raycasts the
 * frame's travel segment for obstacles and shields. A Combo_Shield reflects it into the Countered
 * state; Init_Static must run before Setup, which adds the shot to instanceList.
 */
using UnityEngine;
using System.Collections.Generic;

public class Object_TurretProjectile : MonoBehaviour, ICounterable, ITargetableObject {

    public static List<Object_TurretProjectile> instanceList;

    private Vector3 aimVector;
    private Building from;
    private ITargetable target;
    private float distanceTravelled;
    private float counteredTimer;
    private Vector3 counteredEuler;
    private Vector3 counteredScale;
    private State state;
    private float speed = 120f;

    private enum State {
        Flying,
        Countered,
    }

    public static void Init_Static() {
        instanceList = new List<Object_TurretProjectile>();
    }

    public void Setup(Building from, ITargetable target, bool leadTarget) {
        this.from = from;
        this.target = target;
        state = State.Flying;

        Vector3 aimVector;
        if (leadTarget) {
            // Aim lead: at 120 units/s a target 60 units away is reached in 0.5 s, so the aim
            // point is its position plus move vector × move speed × 0.5.
            float timeToHit = Vector3.Distance(target.GetPosition(), from.GetPosition()) / speed;
            Vector3 aimPosition = target.GetPosition() + target.GetMoveVector() * target.GetMoveSpeed() * timeToHit;
            aimVector = aimPosition - from.transform.position;
        } else {
            aimVector = target.GetPosition() - from.transform.position;
        }
        aimVector = aimVector.normalized;

        transform.position = from.transform.position + aimVector * 5f;

        this.aimVector = aimVector;

        float angle = Mathf.Atan2(aimVector.y, aimVector.x) * 180 / Mathf.PI;
        transform.localEulerAngles = new Vector3(0, 0, angle);

        transform.Find("Counterable").gameObject.SetActive(false);

        instanceList.Add(this);

        if (from.IsEnemy()) {
            GameHandler.counterList.Add(this);
        }
    }

    private void Update() {
        switch (state) {
            case State.Flying:
                {
                    float moveAmount = speed * Time.deltaTime;
                    transform.position += aimVector * moveAmount;
                    distanceTravelled += moveAmount;
                    // DestroySelf leaves counterList alone, so each removal path drops the shot
                    // from it separately.
                    if (distanceTravelled >= 300f) {
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                    } else {
                        // An untargetable player is neither hit nor shown the Counterable marker,
                        // which appears within 40 units.
                        if (from.IsEnemy() && Player.instance.CanBeTargeted()) {
                            float playerDistance = Vector3.Distance(transform.position, Player.instance.GetPosition());
                            if (playerDistance < 5f) {
                                Player.instance.Damage(this, from.damageInfo);
                                Player.instance.GetStunned();
                                DestroySelf();
                                GameHandler.counterList.Remove(this);
                                return;
                            }
                            transform.Find("Counterable").gameObject.SetActive(playerDistance < GetMaxCounterDistance());
                        }


                        List<Unit> unitList = from.IsEnemy() ? Unit.friendlyList : Unit.enemyList;
                        foreach (Unit target in unitList) {
                            if (Vector3.Distance(transform.position, target.GetPosition()) < 5f) {
                                target.Damage(this, from.damageInfo);
                                DestroySelf();
                                GameHandler.counterList.Remove(this);
                                // Returning here skips the hero and raycast checks once a unit is
                                // hit.
                                return;
                            }
                        }

                        // Heroes that cannot be targeted or share the turret's side are skipped; a
                        // hit deals a fixed 1 rather than the turret's damageInfo.
                        foreach (Hero hero in Hero.instanceList) {
                            if (!hero.CanBeTargeted()) continue;
                            if (hero.IsEnemy() == from.IsEnemy()) continue;
                            if (Vector3.Distance(transform.position, hero.GetPosition()) < 5f) {
                                hero.Damage(this, 1);
                                DestroySelf();
                                GameHandler.counterList.Remove(this);
                                break;
                            }
                        }
                    }

                    // The ray starts at last frame's position and spans this frame's move, so
                    // colliders passed between frames are still found; at 60 fps that segment is 2
                    // units.
                    RaycastHit2D raycastHit2Dobstacles = Physics2D.Raycast(GetPosition() - aimVector * moveAmount, aimVector, moveAmount, GameHandler.layerMaskObstacles);
                    // Hits on a Building are ignored, so shots pass through buildings on the
                    // obstacle layer.
                    if (raycastHit2Dobstacles.collider != null && raycastHit2Dobstacles.transform.GetComponent<Building>() == null) {
                        // Hit an obstacle
                        Sound_Manager.PlaySound(myNameSpace.Sound.Arrow_Hit, GetPosition());
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                    } else {
                        RaycastHit2D raycastHit2Dobjects = Physics2D.Raycast(GetPosition() - aimVector * moveAmount, aimVector, moveAmount, GameHandler.layerMaskObjects);
                        // An object-layer hit counts only when the collider's parent carries
                        // Combo_Shield; that reflects the shot through GetCountered whichever side
                        // fired it.
                        if (raycastHit2Dobjects.collider != null && raycastHit2Dobjects.transform.parent != null) {
                            Combo_Shield shield = raycastHit2Dobjects.transform.parent.GetComponent<Combo_Shield>();
                            if (shield != null) {
                                GetCountered();
                            }
                        }
                    }
                }
                break;
            case State.Countered:
                // Countered flight: backwards at 20 units/s, three turns per second, shrinking
                // until the one-second timer removes it.
                transform.position += aimVector * 20f * Time.deltaTime;
                counteredEuler.z += 1080 * Time.deltaTime;
                transform.localEulerAngles = counteredEuler;
                counteredScale -= counteredScale * Time.deltaTime;
                transform.localScale = counteredScale;
                counteredTimer += Time.deltaTime;
                if (counteredTimer >= 1f) {
                    DestroySelf();
                }
                break;
        }
    }

    private void DestroySelf() {
        instanceList.Remove(this);
        Destroy(gameObject);
    }

    public bool IsDead() {
        return false;
    }

    public bool CanBeCountered() {
        return state != State.Countered;
    }

    public void GetCountered() {
        // Flipping aimVector and saving rotation and scale seed the countered animation;
        // counterList removal and CanBeCountered returning false block a second counter.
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

    public int GetCounterPriority() {
        return 25;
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

    public static void Spawn(Building from, ITargetable target, bool leadTarget) {
        Transform bulletTransform = Instantiate(GameHandler.pfObject_TurretProjectile).transform;
        bulletTransform.GetComponent<Object_TurretProjectile>().Setup(from, target, leadTarget);
    }
}
