/*
 * Shows the game version, prefixed with "ALPHA v", in the Version text.
 */
using UnityEngine;

public class Window_Version : MonoBehaviour {

    private void Awake() {
        transform.Find("Version").GetComponent<UnityEngine.UI.Text>().text = "ALPHA v" + GameHandler.version;
    }

}
