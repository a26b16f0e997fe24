using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The SuperSlash combo: the knight slides along its aim for the combo's distance, at 400 units a
/// second, stopping at a wall, and every enemy soldier passed within 15 units falls to it.
/// GameHandler calls Update_Static every battle frame.
/// </summary>
public class Combo_SuperSlash {

    private const float SPEED = 400f;
    private const float HIT_RANGE = 15f;

    private static List<Combo_SuperSlash> activeList = new List<Combo_SuperSlash>();

    public static void Update_Static() {
        foreach (Combo_SuperSlash superSlash in activeList.ToArray()) {
            superSlash.Update();
        }
    }

    private Player player;
    private Vector3 dir;
    private float distanceLeft;
    private List<ITargetable> hitList = new List<ITargetable>();

    public Combo_SuperSlash(Vector3 dir, float distance) {
        player = Player.instance;
        this.dir = dir.normalized;
        distanceLeft = distance;
        activeList.Add(this);
    }

    private void Update() {
        // A slash left over from another battle ends with its knight.
        if (player == null) {
            activeList.Remove(this);
            return;
        }
        Transform playerTransform = player.GetTransform();
        float step = Mathf.Min(SPEED * Time.deltaTime, distanceLeft);
        distanceLeft -= step;
        if (Physics2D.Raycast(playerTransform.position, dir, step + 2f, GameHandler.layerMaskObstacles)) {
            distanceLeft = 0f;
        } else {
            playerTransform.position += dir * step;
        }

        List<ITargetable> passedList = new List<ITargetable>();
        foreach (Unit unit in Unit.enemyList) {
            if (!unit.IsDead() && !hitList.Contains(unit) && Vector3.Distance(unit.GetPosition(), playerTransform.position) < HIT_RANGE) {
                passedList.Add(unit);
            }
        }
        hitList.AddRange(passedList);
        Player.KillWithCombo(passedList, Player.Combo.SuperSlash);

        if (distanceLeft <= 0f) {
            activeList.Remove(this);
            player.PlayAnim(dir, myNameSpace.UnitAnimType.ComboSuperSlashEnd);
        }
    }
}
