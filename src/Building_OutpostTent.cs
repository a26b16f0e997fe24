using UnityEngine;

/// <summary>
/// An outpost tent whose health comes from the current overmap node, with size 12 and priority 90.
/// </summary>
public class Building_OutpostTent : Building {
    public override void Setup(bool m_isEnemy) {
        healthMax = GameHandler.overmapNode.GetCapturePointTentHealth();
        base.Setup(m_isEnemy);
    }

    public override float GetSize() {
        return 12f;
    }

    public override int GetPriority() {
        return 90;
    }
}
