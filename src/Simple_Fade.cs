using UnityEngine;

/// <summary>
/// Moves the material alpha from start toward end at alphaSpeed per second after delay, then turns
/// itself off. Example: from 1 to 0 at -0.5 takes 2 seconds.
/// </summary>
public class Simple_Fade : MonoBehaviour {
    

	public float delay;//in seconds
					
	Color color = new Color(1,1,1,1);
	public float alphaSpeed = -.5f;
	float saveDelay;
	
	public bool active = true;
	public float start = 1;
	public float end;

	void Awake(){
		// Keeps the first delay so reset can replay it.
		saveDelay = delay;
		
		color =new Color(1,1,1,start);
		renderer.material.color = color;
	}
	
	// Update is called once per frame
	void Update () {
		if(!active)
			return;
		
		if(delay>0){
			delay-=Time.deltaTime;
			return;//STOP HERE INSTEAD OF USING AN ELSE STATEMENT
		}
		
			color.a+=alphaSpeed*Time.deltaTime;
			renderer.material.color = color;
		
		// The sign of alphaSpeed sets the direction, and overshoot is clamped to end. With
		// alphaSpeed 0 it never stops on its own.
		if(alphaSpeed<0 && color.a<=end){
			color.a= end;
			renderer.material.color = color;
			active = false;
		}if(alphaSpeed>0 && color.a>=end){
			color.a=end ;
			renderer.material.color = color;
			active = false;
		}
	}
	
	public void reset(){
		//RESTART ITS ANIMATION EVERYTIME I WANT IT
		color =new Color(1,1,1,start);
		renderer.material.color = color;
		delay = saveDelay;
		active = true;
	}
	
	public void fade(float _start,float _end,float _alphaSpeed){
		//START WILL OVERWRITE THE OBJECT'S ALPHA, IT'S BECAUSE I WANT THE ABILITY TO CALL THIS FROM ANY SCRIPT AND WANT TO FORCE A CERTAIN
		// STARTING POINT
		if(start==_start && end == _end && alphaSpeed == _alphaSpeed)// IF IT'S THE SAME AS THE LAST ONE, DON'T RESET EVERYTHING!
			return;
		
		start = _start;
		end = _end;
		alphaSpeed = _alphaSpeed;
		reset();
	}
	
	public void fade(float _end, float _alphaSpeed){
		// Starts from the current alpha. Unlike the three-argument fade, it always restarts, even
		// with the same values.
		start = color.a;
		end = _end;
		alphaSpeed = _alphaSpeed;
		
		//FADE FROM CURRENT COLOR TO X COLOR
		reset();
	}
}
