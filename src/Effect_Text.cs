using UnityEngine;

/// <summary>
/// Speech text shown above a unit (tutorial). Setup("") hides it.
/// </summary>
public class Effect_Text : MonoBehaviour {

    public void Setup(string text) {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Writes the text one character every timePerCharacter seconds.
    /// </summary>
    public void Setup(string text, float timePerCharacter) {
        throw new System.NotImplementedException();
    }
}
