/*
 * Holds the game's settings and key bindings as static fields, persisted through Unity
 * PlayerPrefs. init runs once: it seeds first-run defaults, reads every value back into the
 * fields, and applies vsync, run-in-background and master volume to the engine. Menus change the
 * fields directly or through setters such as SetAudio and SetVSync, some of which push the value
 * to the engine at once. Save then writes the fields back under the same keys init reads. Bindings
 * are stored as KeyCode enum names, so what Save writes, init's Enum.Parse can read back.
 */
using UnityEngine;
using System;

public static class Options
{
	/// <summary>
	/// Set on the first init call, so later calls return early and keep any values changed since.
	/// </summary>
	public static bool isInit = false;
	
	public static int ResolutionWidth;
	public static int ResolutionHeight;
	
	public static bool Fullscreen;
	
	public static bool PathfindingUseMultithreading;
	
	public static int AA = 8;
	
	public static int VSyncCount;
	
	/// <summary>
	/// Volumes are steps that GetAudio divides by ten, so 5 means 0.5; these starting values hold
	/// only until init, whose fallback for SoundVol is 7.
	/// </summary>
	public static int MasterVol = 5;
	public static int MusicVol = 5;
	public static int SoundVol = 5;
	
	public static string SteamId = "-1";

	public static bool RunInBackground = true;
		
		
	/// <summary>
	/// Selects which of the three volume fields SetAudio, GetAudioInt and GetAudio act on.
	/// </summary>
	public enum AudioType
	{
		Master,
		Music,
		Sound
	} 
	
	// Combat
	public static KeyCode K_Attack_X;
	public static KeyCode K_Attack_Y;	
	public static KeyCode K_Counter;	
	public static KeyCode K_Dash;		
	public static KeyCode K_ComboWindow;
	
	
	// Menu
	public static KeyCode K_Menu_Select;
	public static KeyCode K_Menu_Back;
	public static KeyCode K_Menu_Next;
	public static KeyCode K_Menu_Prev;	
	public static KeyCode K_StartButton;
	public static KeyCode K_SelectButton;		
	
	// Overmap
	public static KeyCode K_RunOvermapSim;
	public static KeyCode K_Overmap_A;
	public static KeyCode K_Overmap_B;
	public static KeyCode K_Overmap_X;
	public static KeyCode K_Overmap_Y;	
	
	
	// Overworld
	public static KeyCode K_Move_Up;
	public static KeyCode K_Move_Down;
	public static KeyCode K_Move_Left;
	public static KeyCode K_Move_Right;	
	
	public static KeyCode K_MoveSecondary_Up;
	public static KeyCode K_MoveSecondary_Down;
	public static KeyCode K_MoveSecondary_Left;
	public static KeyCode K_MoveSecondary_Right;	
	
	
		
	
	public static void init()
	{
		if(isInit)
		{
			return;
		}
		// Set before loading, so an exception from Enum.Parse below still leaves init marked as
		// done.
		isInit = true;
		// Set default values
		if(PlayerPrefs.GetInt("FirstTime", 0) == 0)
		{
			// FirstTime reads as 0 only when it was never stored; the current screen size and
			// fullscreen are then saved, so the reads below use them instead of the 1024x768
			// fallback.
			PlayerPrefs.SetInt("ResolutionWidth", Screen.width);
			PlayerPrefs.SetInt("ResolutionHeight", Screen.height);
			
			SetBool("Fullscreen", true);
			
			
			PlayerPrefs.SetInt("FirstTime", 1);
		}
		
		Debug.Log("Load Options");
		
		// Video
		ResolutionWidth = PlayerPrefs.GetInt("ResolutionWidth", 1024);
		ResolutionHeight = PlayerPrefs.GetInt("ResolutionHeight", 768);
		// The fallback is used only when the key is absent; a stored 0 or 1 takes precedence.
		Fullscreen = (GetBool("Fullscreen", false));
		PathfindingUseMultithreading = (GetBool("PathfindingUseMultithreading", true));
		
		// Applied to the engine immediately, whereas this class only reads resolution and
		// fullscreen into fields and never applies them.
		AA = PlayerPrefs.GetInt("AA", 8);
		QualitySettings.antiAliasing = AA;
		
		VSyncCount = PlayerPrefs.GetInt("VSyncCount", 0);

		// Audio
		MasterVol = PlayerPrefs.GetInt("MasterVolume", 5);
		MusicVol = PlayerPrefs.GetInt("MusicVolume", 5);
		SoundVol = PlayerPrefs.GetInt("SoundVolume", 7);
		
		RunInBackground = GetBool("RunInBackground", false);
				
		// Combat        set default key's as well
		K_Attack_X = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Attack_X", "C"));
		// Each binding reads its name string with a fallback; Enum.Parse throws ArgumentException
		// for a stored string that is not a KeyCode name, which stops init partway.
		K_Attack_Y = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Attack_Y", "X"));
		K_Counter = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Counter", "Z"));		
		K_Dash = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Dash", "Space"));		
		K_ComboWindow = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_ComboWindow", "F"));
		
		// Menu
		K_Menu_Select = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Select", "Return"));
		K_Menu_Back = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Back", "Backspace"));		
		K_Menu_Next = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Next", "PageDown"));		
		K_Menu_Prev = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Prev", "Delete"));		
		K_StartButton = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_StartButton", "Escape"));
		K_SelectButton = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_SelectButton", "Backspace"));
		
		// Overmap
		K_RunOvermapSim = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_RunOvermapSim", "F"));
		K_Overmap_A = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Overmap_A", "Space"));
		K_Overmap_B = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Overmap_B", "Z"));		
		K_Overmap_X = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Overmap_X", "C"));
		K_Overmap_Y = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Overmap_Y", "X"));		
		
		// Overworld
		K_Move_Up = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Move_Up", "UpArrow"));
		K_Move_Down = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Move_Down", "DownArrow"));
		K_Move_Left = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Move_Left", "LeftArrow"));
		K_Move_Right = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Move_Right", "RightArrow"));	
		K_MoveSecondary_Up = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_MoveSecondary_Up", "W"));
		K_MoveSecondary_Down = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_MoveSecondary_Down", "S"));
		K_MoveSecondary_Left = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_MoveSecondary_Left", "A"));
		K_MoveSecondary_Right = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_MoveSecondary_Right", "D"));	
		
		// Passes VSyncCount through the bool, so any stored value other than 1 is normalized; e.g.
		// a stored 2 gives GetVSync false, and SetVSync then stores and applies 0.
		SetVSync(GetVSync());
		
		SetRunInBackground(RunInBackground);
		
		// Master is applied as MasterVol / 10, e.g. 5 becomes 0.5; music and sound volumes are
		// only stored.
		AudioListener.volume = GetAudio(AudioType.Master);
	}
	
	/// <summary>
	/// Gives a display label for a binding: top-row digits become "0" to "9" instead of names like
	/// Alpha3, and every other key uses its enum name, e.g. KeyCode.Space gives Space.
	/// </summary>
	public static string GetKeyString(KeyCode keyCode)
	{
		switch(keyCode)
		{
		case KeyCode.Alpha0: return "0";
		case KeyCode.Alpha1: return "1";
		case KeyCode.Alpha2: return "2";
		case KeyCode.Alpha3: return "3";
		case KeyCode.Alpha4: return "4";
		case KeyCode.Alpha5: return "5";
		case KeyCode.Alpha6: return "6";
		case KeyCode.Alpha7: return "7";
		case KeyCode.Alpha8: return "8";
		case KeyCode.Alpha9: return "9";		
		default: return keyCode.ToString();
		}
	}
	
	/// <summary>
	/// Stores the step for one channel; only Master is pushed to AudioListener.volume at once, and
	/// nothing is persisted until Save.
	/// </summary>
	public static void SetAudio(AudioType audioType, int vol)
	{
		switch(audioType)
		{
			case AudioType.Master: 
				MasterVol = vol;
			
				AudioListener.volume = GetAudio(AudioType.Master);
				break;
				
			case AudioType.Music: 
				MusicVol = vol;
				break;
				
			case AudioType.Sound: 
				SoundVol = vol;				
				break;
		}
	}
	
	/// <summary>
	/// An undefined AudioType value falls through default to Master.
	/// </summary>
	public static int GetAudioInt(AudioType audioType)
	{
		switch(audioType)
		{
			default: 	
			case AudioType.Master: 
				return MasterVol;
				
			case AudioType.Music: 
				return MusicVol;
				
			case AudioType.Sound: 
				return SoundVol;
		}		
	}
	
	/// <summary>
	/// Same selection as GetAudioInt, divided by ten, e.g. Music at 7 returns 0.7.
	/// </summary>
	public static float GetAudio(AudioType audioType)
	{
		switch(audioType)
		{
			default:
			case AudioType.Master: 
				return MasterVol / 10f;
				
			case AudioType.Music: 
				return MusicVol / 10f;
				
			case AudioType.Sound: 
				return SoundVol / 10f;
		}
	}
	
	public static void SetRunInBackground(bool value)
	{
		Options.RunInBackground = value;
		
		Application.runInBackground = Options.RunInBackground;
	}		
	
	/// <summary>
	/// Maps the bool to VSyncCount 1 or 0 and applies it; GetVSync reads true only for exactly 1.
	/// </summary>
	public static void SetVSync(bool VSync)
	{
		if(VSync)
		{
			VSyncCount = 1;
		}
		else 
		{
			VSyncCount = 0;
		}
		
		QualitySettings.vSyncCount = VSyncCount;
	}
	
	public static bool GetVSync()
	{
		return (VSyncCount == 1);
	}
	
	/// <summary>
	/// Used when rebinding: any of the four K_Move bindings or K_Menu_Select equal to keyCheck is
	/// set to keyReplace. Each test compares against the fixed keyCheck, so several bindings
	/// sharing that key are all swapped; other bindings are not checked.
	/// </summary>
	public static void CheckKeyUsed(KeyCode keyCheck, KeyCode keyReplace)
	{
		if(keyCheck == K_Move_Up)
		{
			K_Move_Up = keyReplace;
		}
		if(keyCheck == K_Move_Down)
		{
			K_Move_Down = keyReplace;
		}
		if(keyCheck == K_Move_Left)
		{
			K_Move_Left = keyReplace;
		}
		if(keyCheck == K_Move_Right)
		{
			K_Move_Right = keyReplace;
		}
		
		if(keyCheck == K_Menu_Select)
		{
			K_Menu_Select = keyReplace;
		}
	}
	
	/// <summary>
	/// Writes every field under the keys init reads and reapplies master volume. PlayerPrefs.Save
	/// then flushes to disk before Cloud_Save runs, unless saveCloud is false.
	/// </summary>
	public static void Save(bool saveCloud = true)
	{
		PlayerPrefs.SetInt("AA", AA);
		
		PlayerPrefs.SetInt("ResolutionWidth", ResolutionWidth);
		PlayerPrefs.SetInt("ResolutionHeight", ResolutionHeight);
		
		SetBool("Fullscreen", Fullscreen);
		
		SetBool("PathfindingUseMultithreading", PathfindingUseMultithreading);
		
		
		PlayerPrefs.SetInt("MasterVolume", MasterVol);
		PlayerPrefs.SetInt("MusicVolume", MusicVol);
		PlayerPrefs.SetInt("SoundVolume", SoundVol);
		
		PlayerPrefs.SetInt("VSyncCount", VSyncCount);
		
		SetBool("RunInBackground", RunInBackground);
		
		PlayerPrefs.SetString("K_Attack_X", K_Attack_X.ToString());
		PlayerPrefs.SetString("K_Attack_Y", K_Attack_Y.ToString());
		PlayerPrefs.SetString("K_Counter", K_Counter.ToString());
		PlayerPrefs.SetString("K_Dash", K_Dash.ToString());
		PlayerPrefs.SetString("K_ComboWindow", K_ComboWindow.ToString());		
		PlayerPrefs.SetString("K_MoveSecondary_Up", K_MoveSecondary_Up.ToString());
		PlayerPrefs.SetString("K_MoveSecondary_Down", K_MoveSecondary_Down.ToString());
		PlayerPrefs.SetString("K_MoveSecondary_Left", K_MoveSecondary_Left.ToString());
		PlayerPrefs.SetString("K_MoveSecondary_Right", K_MoveSecondary_Right.ToString());		
		
		PlayerPrefs.SetString("K_Menu_Select", K_Menu_Select.ToString());
		PlayerPrefs.SetString("K_Menu_Back", K_Menu_Back.ToString());
		PlayerPrefs.SetString("K_Menu_Next", K_Menu_Next.ToString());
		PlayerPrefs.SetString("K_Menu_Prev", K_Menu_Prev.ToString());
		PlayerPrefs.SetString("K_StartButton", K_StartButton.ToString());
		PlayerPrefs.SetString("K_SelectButton", K_SelectButton.ToString());		
		
		PlayerPrefs.SetString("K_RunOvermapSim", K_RunOvermapSim.ToString());
		PlayerPrefs.SetString("K_Overmap_A", K_Overmap_A.ToString());
		PlayerPrefs.SetString("K_Overmap_B", K_Overmap_B.ToString());
		PlayerPrefs.SetString("K_Overmap_X", K_Overmap_X.ToString());
		PlayerPrefs.SetString("K_Overmap_Y", K_Overmap_Y.ToString());
		
		PlayerPrefs.SetString("K_Move_Up", K_Move_Up.ToString());
		PlayerPrefs.SetString("K_Move_Down", K_Move_Down.ToString());
		PlayerPrefs.SetString("K_Move_Left", K_Move_Left.ToString());
		PlayerPrefs.SetString("K_Move_Right", K_Move_Right.ToString());
		
		
		AudioListener.volume = GetAudio(AudioType.Master);
		
		PlayerPrefs.Save();
		
		if(saveCloud)
		{
			Cloud_Save();
		}
	}
	
	/// <summary>
	/// Bools are stored as ints, 1 for true and 0 for false.
	/// </summary>
	public static void SetBool (string name, bool booleanValue) 
	{
		PlayerPrefs.SetInt(name, booleanValue ? 1 : 0);
	}

	/// <summary>
	/// A missing key reads as 0, so it returns false; any value other than 1 is false.
	/// </summary>
	public static bool GetBool (string name) 
	{
		return PlayerPrefs.GetInt(name) == 1? true : false;
	}

	public static bool GetBool (string name, bool defaultValue) 
	{
		if (PlayerPrefs.HasKey(name)) 
		{
			return GetBool(name);
		}
		return defaultValue;
	}	
	
	public static void Cloud_Save()
	{
	}
	
	public static void Cloud_Load()
	{
	}
}
