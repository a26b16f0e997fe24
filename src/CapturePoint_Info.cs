/*
 * Scene component storing a capture point name and its links string.
 */
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;

public class CapturePoint_Info : MonoBehaviour {
    public string Name;
    public string links;
}
