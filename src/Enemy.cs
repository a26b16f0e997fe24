using UnityEngine;

/// <summary>
/// Base of the enemy-side soldiers (Enemy_*). Enemy units show the gamepad buttons the player must
/// press to kill them, and can warn that an attack is about to land.
/// </summary>
public abstract class Enemy : Unit {

    /// <summary>
    /// Builds the row of button icons 12 units above the unit, one per remaining health button,
    /// centred, as the knights show theirs.
    /// </summary>
    protected void SetupVisualHealthButtons() {
        if (healthButtonsTrans == null) {
            healthButtonsTrans = new GameObject("HealthButtons").transform;
            healthButtonsTrans.SetParent(transform, false);
        }
        UpdateVisualHealthButtons();
    }

    /// <summary>
    /// Rebuilds the row from the buttons still to press.
    /// </summary>
    protected void UpdateVisualHealthButtons() {
        float size = 5f;
        MyUtils.DestroyChildren(healthButtonsTrans);
        for (int i = 0; i < healthButtons.Count; i++) {
            GameObject go = new GameObject("HealthButton");
            go.transform.SetParent(healthButtonsTrans, false);
            go.transform.localScale = new Vector3(size, size);
            go.transform.localPosition = new Vector3(i * (size + 1), 0, 0);
            SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = InputHandler.GetSprite(GetButtonAction(healthButtons[i]));
            spriteRenderer.sortingOrder = 10150;
        }
        healthButtonsTrans.localPosition = new Vector3(-((healthButtons.Count - 1) * (size + 1)) / 2f, 12f);
    }

    private static InputHandler.ButtonAction GetButtonAction(Player.GamepadButton gamepadButton) {
        switch (gamepadButton) {
            default:
            case Player.GamepadButton.X: return InputHandler.ButtonAction.Attack_X;
            case Player.GamepadButton.Y: return InputHandler.ButtonAction.Attack_Y;
            case Player.GamepadButton.A: return InputHandler.ButtonAction.Dash;
            case Player.GamepadButton.B: return InputHandler.ButtonAction.Counter;
        }
    }

    /// <summary>
    /// Flashes red behind the button that had to be pressed, fading out in 0.25 s.
    /// </summary>
    protected void FlashWrongHealthButton() {
        if (healthButtonsTrans.childCount == 0) return;
        MyUtils.CreateSpriteFadeOut(healthButtonsTrans.GetChild(0), new Vector3(1.5f, 1.5f), Vector3.zero, SpriteHolder.instance.s_White, 10140, new Color(1f, 0f, 0f, 1f), .25f);
    }

    /// <summary>
    /// Called by the attack animation's ATTACK_IMMINENT event, just before the hit frame: the
    /// half-transparent attack marker turns solid.
    /// </summary>
    public virtual void Attack_Imminent() {
        transform.Find("Attacking").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f);
    }
}
