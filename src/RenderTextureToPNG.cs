/*
 * Saves one PNG of the attached camera's target RenderTexture: after LateUpdate clears firstFrame,
 * the next OnPostRender reads the pixels into a Texture2D and writes RenderTextureSpriteSheet.png
 * to the working directory.
 */
using UnityEngine;
using System.IO;

public class RenderTextureToPNG : MonoBehaviour {
	bool save = true;
	bool firstFrame = true;
	
	void OnPostRender()
	{
		if(firstFrame)
		{
			return;
		}
		
		if(!save)
		{
			return;
		}
		
		// Cleared before the texture check, so each instance makes at most one attempt.
		save = false;
		
		Camera temp = GetComponent<Camera>();
		
		RenderTexture rt = temp.targetTexture;
		
		if(rt == null)
		{
			Debug.Log("No RenderTexture!");
			return;
		}
		
		RenderTexture.active = rt;
		Texture2D prettyPicture = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, true);
		Rect areaConsidered = new Rect( 0, 0, rt.width, rt.height );
		
		Debug.Log(areaConsidered);
		
		prettyPicture.ReadPixels(areaConsidered, 0, 0, true);
		
		Debug.Log(prettyPicture.GetPixels(0, 0, 1, 1)[0]);
		
		byte[] pixels = prettyPicture.EncodeToPNG();
		File.WriteAllBytes( "RenderTextureSpriteSheet.png", pixels );
		Debug.Log("Saved RenderTextureSpriteSheet.png");
	}
	
	void LateUpdate()
	{
		firstFrame = false;
	}
}
