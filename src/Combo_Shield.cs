using UnityEngine;

/// <summary>
/// Marks the barrier of the Shield combo. Projectiles whose hit collider's parent carries this
/// component are reflected (Object_Arrow, Object_TurretProjectile).
/// </summary>
public class Combo_Shield : MonoBehaviour {
}
