/*
 * Slides the sprite from x = -220 when red, else x = 220, toward x = 0, covering 2·deltaTime of
 * the remaining gap each frame.
 */
using UnityEngine;

public class MainMenu_ArmiesAnim : MonoBehaviour {
	public bool red;
	Vector3 position;
	void Awake () {
		if (red) {
			position = new Vector3 (-220, 0f);
		} else {
			position = new Vector3 (220, 0f);
		}
		transform.position = position;
	}
	

	void Update () {
		position.x += (-position.x) * Time.deltaTime * 2f;
		transform.position = position;
	}
}
