using UnityEngine;

/// <summary>
/// A building with 10 health, size 8 and priority 100.
/// </summary>
public class Building_Spawner : Building {

    protected override void SetMaxHealth() {
        health = 10;
    }

    public override float GetSize() {
        return 8f;
    }

    public override int GetPriority() {
        return 100;
    }
}
