/*
 * Maps game actions to Unity's legacy Input API for gamepad and keyboard, and tracks which of the
 * two is active. Init builds a table of Input Manager names with a per-platform prefix and adds
 * the private Update to Dont_Destroy_Creator.updateFunc. Each time it runs, Update samples the
 * sticks or bound keys into cached movement vectors and switches to Gamepad on stick or
 * face-button activity. The query methods read those caches or poll Input directly, and GetSprite
 * picks the on-screen prompt for the current device. Init must run before any query, because the
 * queries index the table it creates.
 */
using UnityEngine;
using System.Collections.Generic;

public static class InputHandler {
	public enum InputDevice {
		Gamepad,
		Keyboard,
	}
	/// <summary>
	/// Maps a logical control name to this platform's Input Manager name. It is null until Init
	/// runs and holds only the twelve keys Init writes, so looking up any other key throws.
	/// </summary>
	static Dictionary<string, string> PlatformKeys;
	public enum ButtonAction {
		Attack_X,
		Attack_Y,
		Counter,
		Dash,
		ComboWindow,
		Menu_Down,
		Menu_Up,
		Menu_Left,
		Menu_Right,
		Menu_Select,
		Menu_Back,
		Menu_Next,
		Menu_Prev,
		StartButton,
		SelectButton,
		RunOvermapSim,
		Overmap_A,
		Overmap_B,
		Overmap_X,
		Overmap_Y,

	}
	/// <summary>
	/// Subscribers are told when the active device may have changed; ClearChangeInputFuncs removes
	/// all of them at once.
	/// </summary>
	public static MyUtils.DelVoid onChangeInput;
	static bool isInit = false;
	public static InputDevice activeInputDevice = InputDevice.Gamepad;
	/// <summary>
	/// Latch for menu directions: GetButtonDown sets it when it reports a direction, and Update
	/// clears it once the raw movement vector's length falls below 0.4. Holding the stick therefore
	/// gives one menu step, not one per frame.
	/// </summary>
	static bool waitForMenuReset = false;
	public static void Init(){
		// Repeat calls return here. Running the body again would add Update to the frame delegate
		// a second time.
		if(isInit){
			return;
		}
		isInit = true;
		PlatformKeys = new Dictionary<string, string>();
		string platformChar = string.Empty;
		// Windows and any unlisted platform use no prefix, Linux uses L_ and macOS uses M_. For
		// example, on Linux the logical key AButton resolves to the input name L_AButton.
		switch (Application.platform) {
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:
			default:
				platformChar = string.Empty;
				break;
			case RuntimePlatform.LinuxPlayer:
				platformChar = "L_";
				break;
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.OSXDashboardPlayer:
				platformChar = "M_";
				break;
		}
		PlatformKeys["AButton"] = platformChar + "AButton";
		PlatformKeys["BButton"] = platformChar + "BButton";
		PlatformKeys["XButton"] = platformChar + "XButton";
		PlatformKeys["YButton"] = platformChar + "YButton";
		PlatformKeys["LeftJoystickHorizontal"] = platformChar + "LeftJoystickHorizontal";
		PlatformKeys["LeftJoystickVertical"] = platformChar + "LeftJoystickVertical";
		PlatformKeys["RightJoystickHorizontal"] = platformChar + "RightJoystickHorizontal";
		PlatformKeys["RightJoystickVertical"] = platformChar + "RightJoystickVertical";
		PlatformKeys["LBumper"] = platformChar + "LBumper";
		PlatformKeys["RBumper"] = platformChar + "RBumper";
		PlatformKeys["SelectButton"] = platformChar + "SelectButton";
		PlatformKeys["StartButton"] = platformChar + "StartButton";


		// Update is private and nothing else in this class calls it, so this subscription is the
		// only way the cached vectors get refreshed.
		Dont_Destroy_Creator.updateFunc += Update;
	}
	public static void ClearChangeInputFuncs(){
		onChangeInput = null;
	}
	/// <summary>
	/// Gives the prompt image for an action. With Gamepad active it is a fixed gamepad glyph;
	/// otherwise it is built from the KeyCode bound in Options, using the color-named SpriteHolder
	/// variant that matches the face button the action shares on the gamepad.
	/// </summary>
	public static Sprite GetSprite(ButtonAction buttonAction){
		switch (buttonAction) {
			case ButtonAction.Attack_X:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadButton_X : SpriteHolder.GetSpriteBlue(Options.K_Attack_X);
			case ButtonAction.Attack_Y:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadButton_Y : SpriteHolder.GetSpriteYellow(Options.K_Attack_Y);
			case ButtonAction.Counter:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadButton_B : SpriteHolder.GetSpriteRed(Options.K_Counter);
			case ButtonAction.Dash:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadButton_A : SpriteHolder.GetSpriteGreen(Options.K_Dash);
			case ButtonAction.ComboWindow:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadRB : SpriteHolder.GetSprite(Options.K_ComboWindow);
			case ButtonAction.Menu_Down:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadLThumbstick : SpriteHolder.GetSprite(Options.K_Move_Down);
			case ButtonAction.Menu_Up:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadLThumbstick : SpriteHolder.GetSprite(Options.K_Move_Up);
			case ButtonAction.Menu_Left:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadLThumbstick : SpriteHolder.GetSprite(Options.K_Move_Left);
			case ButtonAction.Menu_Right:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadLThumbstick : SpriteHolder.GetSprite(Options.K_Move_Right);
			case ButtonAction.Menu_Select:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadButton_A : SpriteHolder.GetSpriteGreen(Options.K_Menu_Select);
			case ButtonAction.Menu_Back:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadButton_B : SpriteHolder.GetSpriteRed(Options.K_Menu_Back);
			case ButtonAction.Menu_Next:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadRB : SpriteHolder.GetSprite(Options.K_Menu_Next);
			case ButtonAction.Menu_Prev:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadLB : SpriteHolder.GetSprite(Options.K_Menu_Prev);
			case ButtonAction.StartButton:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadStart : SpriteHolder.GetSprite(Options.K_StartButton);
			case ButtonAction.SelectButton:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadSelect : SpriteHolder.GetSprite(Options.K_SelectButton);
			case ButtonAction.RunOvermapSim:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadRB : SpriteHolder.GetSprite(Options.K_RunOvermapSim);
			case ButtonAction.Overmap_A:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadButton_A : SpriteHolder.GetSpriteGreen(Options.K_Overmap_A);
			case ButtonAction.Overmap_B:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadButton_B : SpriteHolder.GetSpriteRed(Options.K_Overmap_B);
			case ButtonAction.Overmap_X:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadButton_X : SpriteHolder.GetSpriteBlue(Options.K_Overmap_X);
			case ButtonAction.Overmap_Y:
				return activeInputDevice == InputDevice.Gamepad ? SpriteHolder.instance.s_GamepadButton_Y : SpriteHolder.GetSpriteYellow(Options.K_Overmap_Y);

		}//End of switch
		// Reached only for values outside the named members, since every ButtonAction has a case
		// above.
		return SpriteHolder.instance.keyboardEmptyKey;
	}
	static Vector3 movementVector = Vector3.zero;
	static Vector3 movementVectorNormalized = Vector3.zero;
	static Vector3 secondaryMovementVector = Vector3.zero;
	static Vector3 secondaryMovementVectorNormalized = Vector3.zero;
	static Vector3 Vector3zero = Vector3.zero;
	static void Update(){
		// Any non-zero stick axis or a fresh A, B, X or Y press switches to Gamepad and notifies
		// subscribers. This happens on every such frame, even when Gamepad was already active.
		// Nothing here switches back to Keyboard; only SelectKeyboardActiveInputDevice does that.
		if(
			Input.GetAxis (PlatformKeys ["LeftJoystickHorizontal"]) != 0f ||
			Input.GetAxis (PlatformKeys ["LeftJoystickVertical"]) != 0f ||
			Input.GetAxis (PlatformKeys ["RightJoystickHorizontal"]) != 0f ||
			Input.GetAxis (PlatformKeys ["RightJoystickVertical"]) != 0f ||
			Input.GetButtonDown (PlatformKeys ["AButton"]) ||
			Input.GetButtonDown (PlatformKeys ["BButton"]) ||
			Input.GetButtonDown (PlatformKeys ["XButton"]) ||
			Input.GetButtonDown (PlatformKeys ["YButton"])
		){
			activeInputDevice = InputDevice.Gamepad;
			if(onChangeInput != null){
				onChangeInput();
			}
		}
		if(activeInputDevice == InputDevice.Gamepad){
			movementVector.x = Input.GetAxis (PlatformKeys ["LeftJoystickHorizontal"]);
			movementVector.y = Input.GetAxis (PlatformKeys ["LeftJoystickVertical"]);
		}else{
			// Keys give -1, 0 or 1 on each axis. When opposite keys are both held, the later check
			// wins, so Left plus Right gives x = 1 and Up plus Down gives y = -1.
			movementVector.x = 0f;
			if(Input.GetKey(Options.K_Move_Left)){
				movementVector.x = -1f;
			}
			if(Input.GetKey(Options.K_Move_Right)){
				movementVector.x = 1f;
			}
			movementVector.y = 0f;
			if(Input.GetKey(Options.K_Move_Up)){
				movementVector.y = 1f;
			}
			if(Input.GetKey(Options.K_Move_Down)){
				movementVector.y = -1f;
			}
		}
		// A zero vector stays zero. A diagonal key press (1, 1) becomes about (0.707, 0.707),
		// while the raw vector keeps its length of 1.414.
		movementVectorNormalized = movementVector.normalized;
		if(activeInputDevice == InputDevice.Gamepad){
			secondaryMovementVector.x = Input.GetAxis (PlatformKeys ["RightJoystickHorizontal"]);
			secondaryMovementVector.y = Input.GetAxis (PlatformKeys ["RightJoystickVertical"]);
		}else{
			secondaryMovementVector.x = 0f;
			if(Input.GetKey(Options.K_MoveSecondary_Left)){
				secondaryMovementVector.x = -1f;
			}
			if(Input.GetKey(Options.K_MoveSecondary_Right)){
				secondaryMovementVector.x = 1f;
			}
			secondaryMovementVector.y = 0f;
			if(Input.GetKey(Options.K_MoveSecondary_Up)){
				secondaryMovementVector.y = 1f;
			}
			if(Input.GetKey(Options.K_MoveSecondary_Down)){
				secondaryMovementVector.y = -1f;
			}
		}
		secondaryMovementVectorNormalized = secondaryMovementVector.normalized;
		// This test uses the raw vector. A stick resting near centre at (0.2, 0.3), length 0.36,
		// releases the latch, but (0.3, 0.3), length 0.42, does not.
		if(waitForMenuReset && movementVector.magnitude < 0.4f){
			waitForMenuReset = false;
		}
	}
	public static bool IsActiveInput_Gamepad(){
		return activeInputDevice == InputDevice.Gamepad;
	}
	/// <summary>
	/// Unlike the gamepad path in Update, this notifies only on an actual switch of device.
	/// </summary>
	public static void SelectKeyboardActiveInputDevice(){
		if(activeInputDevice != InputDevice.Keyboard){
			activeInputDevice = InputDevice.Keyboard;
			if(onChangeInput != null){
				onChangeInput();
			}
		}
	}
	public static void TriggerOnChangeInput(){
		if(onChangeInput != null){
			onChangeInput();
		}
	}
	/// <summary>
	/// Held-state check that combines the gamepad button and the bound key. Only RunOvermapSim,
	/// Menu_Back and Counter are handled; every other action returns false.
	/// </summary>
	public static bool GetButton(ButtonAction buttonAction)
	{

		switch(buttonAction){
			case ButtonAction.RunOvermapSim:
				return Input.GetButton(PlatformKeys["RBumper"]) || Input.GetKey(Options.K_RunOvermapSim);
			case ButtonAction.Menu_Back:
				return Input.GetButton(PlatformKeys["BButton"]) || Input.GetKey(Options.K_Menu_Back);
			case ButtonAction.Counter:
				return Input.GetButton(PlatformKeys["BButton"]) || Input.GetKey(Options.K_Counter);

		}
		return false;
	}
	public static bool GetButtonDown(ButtonAction buttonAction)
	{

		switch(buttonAction){
			case ButtonAction.Menu_Down:
			case ButtonAction.Menu_Up:
			case ButtonAction.Menu_Left:
			case ButtonAction.Menu_Right:
				// While the latch is set, all four directions report false until Update sees the
				// stick return near centre.
				if(waitForMenuReset){
					return false;
				}
				// Thresholds apply to the raw cached vector, so a held key (value 1) passes and a
				// stick must be pushed past 0.65 on that axis. The first direction that passes
				// sets the latch. A diagonal such as (0.7, -0.7) therefore reports only whichever
				// of Menu_Right or Menu_Down is queried first that frame.
				bool buttonPressed = false;
				switch(buttonAction){
					case ButtonAction.Menu_Down:
						buttonPressed = GetMovementVector().y < -0.65f;
						break;
					case ButtonAction.Menu_Up:
						buttonPressed = GetMovementVector().y > 0.65f;
						break;
					case ButtonAction.Menu_Left:
						buttonPressed = GetMovementVector().x < -0.65f;
						break;
					case ButtonAction.Menu_Right:
						buttonPressed = GetMovementVector().x > 0.65f;
						break;
				}
				if(buttonPressed){
					waitForMenuReset = true;
				}
				return buttonPressed;
			// The remaining actions report true in the frame the gamepad button or the bound key
			// goes down. Several actions share one physical button; for example, BButton serves
			// Menu_Back, Counter and Overmap_B.
			case ButtonAction.Menu_Select:
				return Input.GetButtonDown(PlatformKeys["AButton"]) || Input.GetKeyDown(Options.K_Menu_Select);
			case ButtonAction.Menu_Back:
				return Input.GetButtonDown(PlatformKeys["BButton"]) || Input.GetKeyDown(Options.K_Menu_Back);
			case ButtonAction.Menu_Next:
				return Input.GetButtonDown(PlatformKeys["RBumper"]) || Input.GetKeyDown(Options.K_Menu_Next);
			case ButtonAction.Menu_Prev:
				return Input.GetButtonDown(PlatformKeys["LBumper"]) || Input.GetKeyDown(Options.K_Menu_Prev);
			case ButtonAction.StartButton:
				return Input.GetButtonDown(PlatformKeys["StartButton"]) || Input.GetKeyDown(Options.K_StartButton);
			case ButtonAction.SelectButton:
				return Input.GetButtonDown(PlatformKeys["SelectButton"]) || Input.GetKeyDown(Options.K_SelectButton);
			case ButtonAction.RunOvermapSim:
				return Input.GetButtonDown(PlatformKeys["RBumper"]) || Input.GetKeyDown(Options.K_RunOvermapSim);
			case ButtonAction.ComboWindow:
				return Input.GetButtonDown(PlatformKeys["RBumper"]) || Input.GetKeyDown(Options.K_ComboWindow);
			case ButtonAction.Attack_X:
				return Input.GetButtonDown(PlatformKeys["XButton"]) || Input.GetKeyDown(Options.K_Attack_X);
			case ButtonAction.Attack_Y:
				return Input.GetButtonDown(PlatformKeys["YButton"]) || Input.GetKeyDown(Options.K_Attack_Y);
			case ButtonAction.Counter:
				return Input.GetButtonDown(PlatformKeys["BButton"]) || Input.GetKeyDown(Options.K_Counter);
			case ButtonAction.Dash:
				return Input.GetButtonDown(PlatformKeys["AButton"]) || Input.GetKeyDown(Options.K_Dash);
			case ButtonAction.Overmap_A:
				return Input.GetButtonDown(PlatformKeys["AButton"]) || Input.GetKeyDown(Options.K_Overmap_A);
			case ButtonAction.Overmap_B:
				return Input.GetButtonDown(PlatformKeys["BButton"]) || Input.GetKeyDown(Options.K_Overmap_B);
			case ButtonAction.Overmap_X:
				return Input.GetButtonDown(PlatformKeys["XButton"]) || Input.GetKeyDown(Options.K_Overmap_X);
			case ButtonAction.Overmap_Y:
				return Input.GetButtonDown(PlatformKeys["YButton"]) || Input.GetKeyDown(Options.K_Overmap_Y);

		}
		return false;
	}
	/// <summary>
	/// Gamepad-only variant for the four overmap face buttons. Bound keys are ignored, and all
	/// other actions return false.
	/// </summary>
	public static bool GetButtonDownGamepad(ButtonAction buttonAction)
	{

		switch(buttonAction){
			case ButtonAction.Overmap_A:
				return Input.GetButtonDown(PlatformKeys["AButton"]);
			case ButtonAction.Overmap_B:
				return Input.GetButtonDown(PlatformKeys["BButton"]);
			case ButtonAction.Overmap_X:
				return Input.GetButtonDown(PlatformKeys["XButton"]);
			case ButtonAction.Overmap_Y:
				return Input.GetButtonDown(PlatformKeys["YButton"]);

		}
		return false;
	}
	/// <summary>
	/// These getters return copies of the vectors cached by the most recent Update, so callers
	/// cannot change the cache. Before Update first runs, all four are zero.
	/// </summary>
	public static Vector3 GetMovementVector(){
		return movementVector;
	}
	public static Vector3 GetMovementVectorNormalized(){
		return movementVectorNormalized;
	}
	public static Vector3 GetSecondaryMovementVector(){
		return secondaryMovementVector;
	}
	public static Vector3 GetSecondaryMovementVectorNormalized(){
		return secondaryMovementVectorNormalized;
	}

}
