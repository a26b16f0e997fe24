using UnityEngine;

/// <summary>
/// The barrier of the Shield combo around the knight, for as many seconds as the combo's effect.
/// Projectiles whose hit collider's parent carries this component are reflected (Object_Arrow,
/// Object_TurretProjectile), so the barrier's collider is a child, on the objects layer that only
/// the projectiles look for.
/// </summary>
public class Combo_Shield : MonoBehaviour {

    private const float SIZE = 20f;
    private const int LAYER_OBJECTS = 14;

    public static void Spawn(Transform knight, float time) {
        GameObject shield = new GameObject("Combo_Shield");
        shield.transform.SetParent(knight, false);
        shield.AddComponent<Combo_Shield>();
        GameObject barrier = new GameObject("Barrier");
        barrier.layer = LAYER_OBJECTS;
        barrier.transform.SetParent(shield.transform, false);
        barrier.AddComponent<BoxCollider2D>().size = new Vector2(SIZE, SIZE);
        Destroy(shield, time);
    }
}
