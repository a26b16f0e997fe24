/*
 * A link with a fixed side that only reports whether it counts as enemy.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey;
using CodeMonkey.Utils;

public class CapturePointLink : ICapturePointLink {
    private bool isEnemy;

    public CapturePointLink(bool isEnemy) {
        this.isEnemy = isEnemy;
    }

    public bool IsEnemy() {
        return isEnemy;
    }
}
