using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Types text into a UI Text one character at a time. The writers are run by a hidden object made
/// on first use; it belongs to the scene, so a scene load drops every running writer.
/// </summary>
public class Text_Writer : MonoBehaviour {

    private static Text_Writer instance;

    private class Writer {
        public Text uiText;
        public string text;
        public float timePerCharacter;
        public bool invisibleCharacters;
        public MyUtils.DelVoid onComplete;
        public int characterIndex;
        public float timer;
    }

    private List<Writer> writerList = new List<Writer>();

    private static void InitIfNeeded() {
        if (instance == null) {
            GameObject gameObject = new GameObject("Text_Writer");
            instance = gameObject.AddComponent<Text_Writer>();
        }
    }

    /// <summary>
    /// Starts typing text into uiText at timePerCharacter seconds (unscaled) per character. With
    /// invisibleCharacters the rest of the text is kept in place but transparent, so the layout does
    /// not move while typing. removeWriterBeforeAdd stops writers already typing into uiText.
    /// onComplete (may be null) runs when the whole text is shown.
    /// </summary>
    public static void AddWriter(Text uiText, string text, float timePerCharacter, bool invisibleCharacters, bool removeWriterBeforeAdd, MyUtils.DelVoid onComplete) {
        InitIfNeeded();
        if (removeWriterBeforeAdd) {
            ClearWriter(uiText);
        }
        Writer writer = new Writer();
        writer.uiText = uiText;
        writer.text = text;
        writer.timePerCharacter = timePerCharacter;
        writer.invisibleCharacters = invisibleCharacters;
        writer.onComplete = onComplete;
        writer.characterIndex = 0;
        writer.timer = 0f;
        instance.writerList.Add(writer);
    }

    /// <summary>
    /// Stops every writer typing into uiText; the text keeps what was typed so far.
    /// </summary>
    public static void ClearWriter(Text uiText) {
        InitIfNeeded();
        instance.writerList.RemoveAll(writer => writer.uiText == uiText);
    }

    private void Update() {
        for (int i = 0; i < writerList.Count; i++) {
            Writer writer = writerList[i];
            // A writer whose Text was destroyed ends silently.
            if (writer.uiText == null) {
                writerList.RemoveAt(i);
                i--;
                continue;
            }
            writer.timer -= Time.unscaledDeltaTime;
            while (writer.timer <= 0f && writer.characterIndex < writer.text.Length) {
                writer.timer += writer.timePerCharacter;
                writer.characterIndex++;
            }
            string shownText = writer.text.Substring(0, writer.characterIndex);
            if (writer.invisibleCharacters) {
                shownText += "<color=#00000000>" + writer.text.Substring(writer.characterIndex) + "</color>";
            }
            writer.uiText.text = shownText;
            if (writer.characterIndex >= writer.text.Length) {
                writerList.RemoveAt(i);
                i--;
                if (writer.onComplete != null) {
                    writer.onComplete();
                }
            }
        }
    }
}
