using UnityEngine;

/// <summary>
/// Speech text shown above a unit (tutorial), on the TextMesh of its object. Setup("") hides it.
/// </summary>
public class Effect_Text : MonoBehaviour {

    private TextMesh textMesh;
    private string text;
    private float timePerCharacter;
    private float timer;

    private void Awake() {
        textMesh = GetComponent<TextMesh>();
        textMesh.text = "";
    }

    public void Setup(string text) {
        Setup(text, 0f);
    }

    /// <summary>
    /// Writes the text one character every timePerCharacter seconds.
    /// </summary>
    public void Setup(string text, float timePerCharacter) {
        this.text = text;
        this.timePerCharacter = timePerCharacter;
        timer = 0f;
        textMesh.text = timePerCharacter > 0f ? "" : text;
    }

    private void Update() {
        if (text == null || textMesh.text.Length >= text.Length) return;
        timer += Time.deltaTime;
        while (timer >= timePerCharacter && textMesh.text.Length < text.Length) {
            timer -= timePerCharacter;
            textMesh.text = text.Substring(0, textMesh.text.Length + 1);
        }
    }
}
