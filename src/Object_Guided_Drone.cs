/*
 * A homing projectile fired by a Unit. It works like Object_Arrow but re-aims at the target every
 * frame at 80 units per second, turns to face it, and uses its own fixed Damage_Info. It expires
 * after 500 units or once the target can no longer be targeted. Enemy drones damage the player
 * within 5 units and can be countered within 40. Any collider on the frame's path that is not a
 * Building destroys the drone. Countering turns it into the same one-second spin and shrink.
 */
using System.Collections.Generic;
using UnityEngine;

public class Object_Guided_Drone : MonoBehaviour, ICounterable, ITargetableObject {

    public static List<Object_Guided_Drone> instanceList;

    private float speed = 80f;

    private Vector3 aimVector;
    private Unit from;
    private ITargetable target;

    private float distanceTravelled;

    private enum State {
        Flying,
        Countered,
    }
    private State state;
    private float counteredTimer;
    private Vector3 counteredEuler;
    private Vector3 counteredScale;
    private Damage_Info damageInfo;

    public static void Init_Static() {
        instanceList = new List<Object_Guided_Drone>();
    }

    public void Setup(Unit from, ITargetable target) {
        this.from = from;
        this.target = target;
        // Built once per drone. The shooter's damage info is not used.
        damageInfo = new Damage_Info(10, 1, 1, 1, 1, 1);

        state = State.Flying;

        Vector3 aimVector;
        aimVector = target.GetPosition() - from.transform.position;
        aimVector = aimVector.normalized;
        transform.position = from.transform.position + aimVector * 5f;
        this.aimVector = aimVector;
        float angle = Mathf.Atan2(aimVector.y, aimVector.x) * Mathf.Rad2Deg;
        transform.localEulerAngles = new Vector3(0, 0, angle);
        transform.Find("Counterable").gameObject.SetActive(false);
        instanceList.Add(this);


        if (from.IsEnemy()) {
            GameHandler.counterList.Add(this);
        }
    }

    private void Update() {
        switch(state) {
        case State.Flying:
            float moveAmount = speed * Time.deltaTime;
            // Re-aimed at the target's current position each frame before moving, so the drone
            // follows the target's movement.
            aimVector = target.GetPosition() - transform.position;
            aimVector = aimVector.normalized;
            transform.position += aimVector * moveAmount;
            distanceTravelled += moveAmount;

            float angle = Mathf.Atan2(aimVector.y, aimVector.x) * Mathf.Rad2Deg;
            transform.localEulerAngles = new Vector3(0, 0, angle);
            
            // 500 units is 6.25 seconds at 80 units per second. A target that stops being
            // targetable ends the flight at once.
            if(distanceTravelled >= 500f || !target.CanBeTargeted()) {
                DestroySelf();
                GameHandler.counterList.Remove(this);
            } else {
                // Only the player is checked for damage, and only for enemy drones. No unit, hero
                // or building is damaged here. The player's CanBeTargeted is not checked.
                if (from.IsEnemy()) {
                    float distance = Vector3.Distance(transform.position, Player.instance.GetPosition());
                    if(distance < 5f) {
                        // No return follows, so the marker update and the raycast below still run
                        // in the same frame.
                        Player.instance.Damage(this, damageInfo);
                        
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                    }
                    transform.Find("Counterable").gameObject.SetActive(distance < GetMaxCounterDistance());
                }
            }

            // With no layer mask, every collider on this frame's path counts except those carrying
            // a Building component.
            RaycastHit2D raycastHit2D = Physics2D.Raycast(GetPosition() - aimVector * moveAmount, aimVector, moveAmount);
            if(raycastHit2D.collider != null) {
                if(raycastHit2D.transform.GetComponent<Building>() == null) {
                    DestroySelf();
                    GameHandler.counterList.Remove(this);
                }
            }
            break;
        case State.Countered:
            // The same fade as the arrow: a backwards drift at 20 units per second, a spin of 1080
            // degrees per second and a shrinking scale, with destruction after one second.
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
    /// Unlike the arrow, no deflect sound is played.
    /// </summary>
    public void GetCountered() {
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
        return 50;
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

    public static void Spawn(Unit from, ITargetable target) {
        Transform droneTransform = Object.Instantiate(GameHandler.pfObject_Guided_Drone).transform;
        droneTransform.GetComponent<Object_Guided_Drone>().Setup(from, target);
    }

}
