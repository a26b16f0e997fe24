/*
 * Drops a logo from y = 200 and then bobs it between y = 32 and y = 36, each time easing toward a
 * target just past the bound.
 */
using UnityEngine;

public class LogoAnimUpDown : MonoBehaviour {
	Vector3 position;

	int state = 2;

	void Awake(){
		transform.position = new Vector3(-13.7f, 200f);
		position = transform.position;
	}

	void Update () {
		switch (state) {
			case 0:
				// Aiming past the bound (37 instead of 36, 31 instead of 32) stops the shrinking
				// eased step from stalling short of the threshold.
				position.y += (37 - position.y) * Time.deltaTime * .5f;
				if (position.y >= 36) {
					state = 1;
					position.y = 36;
				}
				break;
				
			case 1:
				position.y += (31 - position.y) * Time.deltaTime * .5f;
				if (position.y <= 32f) {
					state = 0;
					position.y = 32f;
				}
				break;
			case 2:
				position.y += (31 - position.y) * Time.deltaTime * 2f;
				if (position.y <= 32f) {
					state = 0;
					position.y = 32f;
				}
				break;
				
		}
		transform.position = position;
	}
}
