using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Blood particles spawned when a unit or knight is hit: a few red drops fly away from the blow,
/// slow down and are gone after half a second. ResetStatic runs at battle start and Update_Static
/// every battle frame (GameHandler).
/// </summary>
public static class Blood_Handler {

    private class Blood {
        public Transform transform;
        public Vector3 velocity;
        public float timer;
    }

    private static List<Blood> bloodList = new List<Blood>();

    public static void ResetStatic() {
        bloodList = new List<Blood>();
    }

    /// <summary>
    /// direction is victim minus attacker, so the blood flies away from the blow.
    /// </summary>
    public static void SpawnBlood(Vector3 position, Vector3 direction) {
        Vector3 dir = direction.normalized;
        for (int i = 0; i < 3; i++) {
            GameObject drop = new GameObject("Blood");
            drop.transform.position = position;
            drop.transform.localScale = new Vector3(2, 2);
            SpriteRenderer spriteRenderer = drop.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = SpriteHolder.instance.s_White;
            spriteRenderer.color = new Color(.6f, 0f, 0f);
            Blood blood = new Blood();
            blood.transform = drop.transform;
            blood.velocity = MyUtils.ApplyRotationToVector(dir, Random.Range(-30f, 30f)) * Random.Range(40f, 80f);
            blood.timer = .5f;
            bloodList.Add(blood);
        }
    }

    public static void Update_Static() {
        foreach (Blood blood in bloodList.ToArray()) {
            blood.timer -= Time.deltaTime;
            blood.transform.position += blood.velocity * Time.deltaTime;
            blood.velocity *= .9f;
            if (blood.timer <= 0f) {
                Object.Destroy(blood.transform.gameObject);
                bloodList.Remove(blood);
            }
        }
    }
}
