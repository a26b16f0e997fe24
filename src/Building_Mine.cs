/*
 * A mine tied to a CapturePoint that spawns a cart at intervals and sends it to deliver to that
 * point. Spawn sets the capture point before Setup, because Setup reads its side.
 */
using UnityEngine;

public class Building_Mine : Building {

    private float spawnCartTimerMax;
    private float spawnCartTimer;


    protected override void Awake() {
        base.Awake();
        spawnCartTimerMax = 10f;
        spawnCartTimer = spawnCartTimerMax;


        // With the timer at 0, the first cart spawns on the first Update, then one every 10
        // seconds.
        spawnCartTimer = 0f;
    }

    void Update() {
        spawnCartTimer -= Time.deltaTime;
        if (spawnCartTimer <= 0f) {
            SpawnCart();
            // Adding instead of resetting carries over the overshoot, so the 10-second rhythm does
            // not drift.
            spawnCartTimer += spawnCartTimerMax;
        }
    }

    private void SpawnCart() {
        Unit unit = GameHandler.instance.SpawnUnit(Unit.Type.Cart, GetPosition());
        // The spawned Cart unit is assumed to be an Enemy_Cart; the cast throws if it is not.
        Enemy_Cart enemy_Cart = (Enemy_Cart)unit;
        enemy_Cart.DeliverToCapturePoint(capturePoint, this);
    }

    protected override void DamagedToDeath() {
        Demolish();
    }

    protected override void SetMaxHealth() {
        health = 30;
    }

    public override float GetSize() {
        return 12f;
    }

    public override int GetPriority() {
        return 90;
    }





    public static void Spawn(Vector3 pos, CapturePoint capturePoint) {
        Transform transform = Instantiate(GameHandler.pfBuilding_Mine, pos, Quaternion.identity).transform;

        Building_Mine building_Mine = transform.GetComponent<Building_Mine>();
        building_Mine.SetCapturePoint(capturePoint);
        building_Mine.Setup(capturePoint.IsEnemy());
    }
}
