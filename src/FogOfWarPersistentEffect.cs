/*
 * Runs in edit mode as well as in play mode and passes each rendered camera image through a
 * material built from a named shader in Awake.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FogOfWarPersistentEffect : MonoBehaviour {

	private Material material;

	private void Awake() {
		material = new Material( Shader.Find( "Endless/FogOfWarPersistentEffect" ) );
	}

	void OnRenderImage( RenderTexture source,  RenderTexture destination ) {
		Debug.Log(material);
		Graphics.Blit( source, destination, material);
	}
}
