/*
 * A stationary trap laid 6 units below a unit that damages and stuns the first target within 10
 * units, or removes itself after 60 seconds. An enemy-owned trap joins GameHandler.counterList,
 * shows its Counterable marker while the player is within 30 units and can hit the player; any
 * other trap is tinted green and only checks Unit.enemyList. Once countered it is destroyed on the
 * next Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class Object_Trap : MonoBehaviour, ICounterable, ITargetableObject {
    private Unit from;
    private float timeout;

    private State state;
    private enum State {
        Idle,
        Countered,
    }

    private void Awake() {
        timeout = 60f;
        state = State.Idle;
    }

    public void Setup(Unit from) {
        this.from = from;
        transform.position = from.transform.position + new Vector3(0, -6f);

        if (from.IsEnemy()) {
            GameHandler.counterList.Add(this);
        } else {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().color = new Color(.7f, 1f, .7f);
        }

        transform.Find("Counterable").gameObject.SetActive(false);
    }

    private void Update() {
        switch (state) {
            case State.Idle:
                if (from.IsEnemy()) {
                    float playerDistance = Vector3.Distance(transform.position, Player.instance.transform.position);
                    if (playerDistance < GetMaxCounterDistance()) {
                        transform.Find("Counterable").gameObject.SetActive(true);
                        if (playerDistance < 10f) {
                            Player.Damage();
                            Player.instance.GetStunned();
                            DestroySelf();
                            // This break leaves the switch, skipping the unit check and timeout
                            // for this frame.
                            break;
                        }
                    } else {
                        transform.Find("Counterable").gameObject.SetActive(false);
                    }
                }
                // The break in this loop only ends the loop, so the timeout still counts down in
                // the frame a unit is hit.
                List<Unit> unitList = from.IsEnemy() ? Unit.friendlyList : Unit.enemyList;
                foreach (Unit target in unitList) {
                    if (Vector3.Distance(transform.position, target.GetPosition()) < 10f) {
                        target.Damage(this, from.damageInfo);
                        target.GetStunned();
                        DestroySelf();
                        break;
                    }
                }
                timeout -= Time.deltaTime;
                if (timeout <= 0f) {
                    DestroySelf();
                }
                break;
            case State.Countered:
                DestroySelf();
                break;
        }
    }

    private void DestroySelf() {
        // Unity destroys the object at the end of the frame, so code after DestroySelf in Update
        // still runs.
        Destroy(gameObject);
        GameHandler.counterList.Remove(this);
    }

    public bool IsDead() {
        return false;
    }

    public bool CanBeCountered() {
        return state != State.Countered;
    }

    public void GetCountered() {
        state = State.Countered;
        GameHandler.counterList.Remove(this);
        transform.Find("Counterable").gameObject.SetActive(false);
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public float GetMaxCounterDistance() {
        return 30f;
    }

    public int GetCounterPriority() {
        return 15;
    }

    public bool IsEnemy() {
        return from.IsEnemy();
    }

    public bool IsFromEnemy() {
        // Returns true whatever the owner, whereas IsEnemy follows the owning unit.
        return true;
    }

    public bool IsFromPlayer() {
        return false;
    }

    public static void Spawn(Unit from) {
        Transform trapTransform = Instantiate(GameHandler.pfObject_Trap).transform;
        trapTransform.GetComponent<Object_Trap>().Setup(from);
    }
}
