/*
 * A shot fired from a Building_MiniTurret that flies straight at 90 units per second. Spawn
 * instantiates the prefab and calls Setup, which aims it, adds it to the static instanceList (so
 * Init_Static must run first) and, for enemy shots, to GameHandler.counterList. Each Update then
 * either moves it and checks for hits or, once GetCountered has run, plays a one-second backwards
 * spin before removing it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Object_MiniTurretProjectile : MonoBehaviour, ICounterable, ITargetableObject {
    public static List<Object_MiniTurretProjectile> instanceList;
    private Vector3 aimVector;
    private Building_MiniTurret from;
    private ITargetable target;
    private float distanceTravelled;
    private float counteredTimer;
    private Vector3 counteredEuler;
    private Vector3 counteredScale;
    private State state;
    private float speed = 90f;

    private enum State {
        Flying,
        Countered,
    }

    public static void Init_Static() {
        instanceList = new List<Object_MiniTurretProjectile>();
    }

    public void Setup(Building_MiniTurret from, ITargetable target, bool leadTarget) {
        this.from = from;
        this.target = target;
        state = State.Flying;

        Vector3 aimVector;
        if (leadTarget) {
            // Leading: flight time is distance / 90, and the aim point is the target moved along
            // its move vector at its move speed for that time, e.g. 0.5 s for a target 45 units
            // away.
            float timeToHit = Vector3.Distance(target.GetPosition(), from.GetPosition()) / speed;
            Vector3 aimPosition = target.GetPosition() + target.GetMoveVector() * target.GetMoveSpeed() * timeToHit;
            aimVector = aimPosition - from.transform.position;
        } else {
            aimVector = target.GetPosition() - from.transform.position;
        }
        aimVector = aimVector.normalized;

        transform.position = from.transform.position + aimVector * 5f;

        this.aimVector = aimVector;

        // Atan2 gives the aim's heading in radians from +X; converted to degrees and applied about
        // Z, it points the sprite along the flight path.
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
                    // 300 units at 90 units per second is about 3.3 seconds of flight. DestroySelf
                    // does not touch counterList, so each removal path drops the shot from it
                    // separately.
                    if (distanceTravelled >= 300f) {
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                    } else {
                        if (from.IsEnemy()) {
                            float playerDistance = Vector3.Distance(transform.position, Player.instance.GetPosition());
                            if (playerDistance < 5f) {
                                Player.instance.Damage(this, from.damageInfo);
                                Player.instance.GetStunned();
                                DestroySelf();
                                GameHandler.counterList.Remove(this);
                                return;
                            }
                            // The Counterable marker shows only while the player is within the
                            // 40-unit counter range.
                            transform.Find("Counterable").gameObject.SetActive(playerDistance < GetMaxCounterDistance());
                        }

                        // Enemy shots test friendly units, other shots test enemy units; the first
                        // within 5 units takes the turret's damage and ends the loop.
                        List<Unit> unitList = from.IsEnemy() ? Unit.friendlyList : Unit.enemyList;
                        foreach (Unit target in unitList) {
                            if (Vector3.Distance(transform.position, target.GetPosition()) < 5f) {
                                target.Damage(this, from.damageInfo);
                                DestroySelf();
                                GameHandler.counterList.Remove(this);
                                break;
                            }
                        }
                    }
                }
                break;
            case State.Countered:
                // Countered flight: backwards at 20 units per second, spinning 1080 degrees (three
                // turns) per second and losing deltaTime's share of its scale each frame, so
                // roughly a third of the size remains when the one-second timer ends it.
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
        // Reversing aimVector and saving rotation and scale give the countered animation its
        // start; leaving counterList here is why the countered branch of Update needs no removal,
        // and CanBeCountered now returns false.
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

    public static void Spawn(Building_MiniTurret from, ITargetable target, bool leadTarget) {
        Transform bulletTransform = Instantiate(GameHandler.pfObject_MiniTurretProjectile).transform;
        bulletTransform.GetComponent<Object_MiniTurretProjectile>().Setup(from, target, leadTarget);
    }
}
