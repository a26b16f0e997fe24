/*
 * Removes its own GameObject on the first frame it gets an Update.
 */
using System;
using UnityEngine;

public class OvermapFogOfWarClearer : MonoBehaviour
{
    private void Update()
    {
        UnityEngine.Object.Destroy(gameObject);
    }
}
