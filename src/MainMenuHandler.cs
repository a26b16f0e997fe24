/*
 * Runs the main menu as a set of windows, showing one at a time. Awake stores the instance for
 * static access, resets event listeners and time-scale effects, and fills in the version label. It
 * then hides most windows, sets Options' back action to return to Main, and opens PressAnyButton.
 * ActivateWindow hides the current window before showing the requested one.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

public class MainMenuHandler : MonoBehaviour {
	public enum WindowType{
		PressAnyButton,
		Main,
		LoadGame,
		Options,
		ReviewMessage,
		Play,
		Credits
	}
	/// <summary>
	/// Set in Awake, so ActivateWindow_Static is valid only after this object has woken.
	/// </summary>
	static MainMenuHandler instance;
	WindowType activeWindowType;

	IMainMenuWindow activeWindow;

	public Window_PressAnyButton window_PressAnyButton;
	public Window_MainMenu window_MainMenu;
	public Window_LoadGame window_LoadGame;
	public Window_Options window_Options;
	public Window_ReviewMessage window_ReviewMessage;
	public Window_Play window_Play;
	public Window_Credits window_Credits;
	public Text versionText;

	static MyUtils.DelVoid mk;

	public  static bool alreadyInit = false;



	/// <summary>
	/// alreadyInit and instance are set first, so static callers can reach this menu as soon as it
	/// wakes.
	/// </summary>
	void Awake(){
		alreadyInit = true;
		instance = this;
		Event_Speaker.Reset_Listeners ();
		Event_Speaker.Add_Listener (Event_Callback, "MainMenuHandler");

		TimeScaleManager.ResetEffects ();

		this.versionText.text = "ALPHA v" + GameHandler.version; 


		// PressAnyButton and Options are not hidden here; PressAnyButton is shown next and becomes
		// the active window.
		window_MainMenu.Hide ();
		window_LoadGame.Hide ();
		window_ReviewMessage.Hide ();
		window_Play.Hide ();
		window_Credits.Hide ();
		window_Options.SetBackFunc(()=>{
			ActivateWindow_Static(WindowType.Main);
		});
		ActivateWindow (WindowType.PressAnyButton);

	}
	void Event_Callback(Event_Trigger trigger, object obj){
		switch (trigger) {


		}//End of switch
	}

	public static void ActivateWindow_Static(WindowType windowType){
		instance.ActivateWindow (windowType);
	}
	/// <summary>
	/// On the first call there is no window to hide. A WindowType outside these cases leaves
	/// activeWindow unchanged, so the previous window is hidden and then shown again.
	/// </summary>
	void ActivateWindow(WindowType windowType){
		if(activeWindow != null){
			activeWindow.Hide();
		}
		activeWindowType = windowType;
		switch (windowType) {
			case WindowType.PressAnyButton:
				activeWindow = window_PressAnyButton;
				break;
			case WindowType.Main:
				activeWindow = window_MainMenu;
				break;
			case WindowType.LoadGame:
				activeWindow = window_LoadGame;
				break;
			case WindowType.Options:
				activeWindow = window_Options;
				break;
			case WindowType.ReviewMessage:
				activeWindow = window_ReviewMessage;
				break;
			case WindowType.Play:
				activeWindow = window_Play;
				break;
			case WindowType.Credits:
				activeWindow = window_Credits;
				break;
		}
		activeWindow.Show ();
	}
}
