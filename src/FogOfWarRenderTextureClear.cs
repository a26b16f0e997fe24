/*
 * Each time the static flag is raised, renders the camera once with a solid-colour clear, then
 * turns clearing off so later renders draw over the existing image.
 */
using UnityEngine;

public class FogOfWarRenderTextureClear : MonoBehaviour {
	private void Awake() {
		if (Overmap.fogOfWarRenderTextureClear) {
			Overmap.fogOfWarRenderTextureClear = false;
			transform.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
			transform.GetComponent<Camera>().Render();
			transform.GetComponent<Camera>().clearFlags = CameraClearFlags.Nothing;
		}
	}
}
