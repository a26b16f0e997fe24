using System.Collections.Generic;

/// <summary>
/// A knight's health sequence: the buttons to press in order. All matches any button. The whole
/// sequence stays shown, the pressed buttons faded.
/// </summary>
public class Hero_Health {

    public List<Player.GamepadButton> healthButtonsTotal;
    private int index;

    public Hero_Health(List<Player.GamepadButton> healthButtons) {
        healthButtonsTotal = healthButtons;
        index = 0;
    }

    /// <summary>
    /// True when the press was the next expected button.
    /// </summary>
    public bool Damage(Player.GamepadButton gamepadButton) {
        if (IsDepleted()) return false;
        if (healthButtonsTotal[index] == gamepadButton || gamepadButton == Player.GamepadButton.All) {
            index++;
            return true;
        }
        return false;
    }

    public bool IsDepleted() {
        return index >= healthButtonsTotal.Count;
    }

    /// <summary>
    /// One alpha per button: .3 for pressed ones, 1 for the rest.
    /// </summary>
    public float[] GetHealthButtonsAlpha() {
        float[] buttonsAlpha = new float[healthButtonsTotal.Count];
        for (int i = 0; i < buttonsAlpha.Length; i++) {
            buttonsAlpha[i] = i < index ? .3f : 1f;
        }
        return buttonsAlpha;
    }
}
