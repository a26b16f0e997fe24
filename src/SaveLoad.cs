/*
 * Builds a save by joining the VersionInfo, GameState, Overmap and FogOfWar_SaveLoad sections with
 * ":-:" and hands the text to Save_Load_Handler. Loading uses the static saveString in two steps:
 * LoadFirst clears the delegates and reads the version from section 0, then Load feeds sections 1
 * to 3 back and runs the link delegates.
 */
using UnityEngine;
using System;
using System.IO;

public static class SaveLoad 
{
	public static MyUtils.DelVoid LinkReferences = null;
	public static MyUtils.DelVoid LinkReferences_Late = null;
	public static MyUtils.DelVoid FirstUpdateFunc = null;

	
	public static string saveString;
	
	public static string saveVersion;
	
	public static void AutoSave()
	{
		Save();
	}

	public static void Save(string saveName = null)
	{		
		// Local, so saving leaves the static saveString untouched.
		string saveString = string.Empty;
		
		// Save Version Number - must be read first, in every Save FIles
		saveString += VersionInfo.Save();
		
		// append associated info together
		saveString += ":-:" + GameState.Save();
		
		saveString += ":-:" + Overmap.Save();
		
		saveString += ":-:" + FogOfWar_SaveLoad.Save();

		// save to file!		
		if(saveName == null)
		{
			saveName = GameState.playerInfo.playerName;
		}
		
		// Spaces become underscores, e.g. Red Fox saves as Red_Fox.
		Save_Load_Handler.Save(saveName.Replace(" ", "_"), saveString);
	}
	
	public static void LoadFirst()
	{
		if(saveString == string.Empty)
		{
			return;
		}
		
		LinkReferences = null;
		LinkReferences_Late = null;
		FirstUpdateFunc = null;
		
		// splitting a string into an array
		string[] array = saveString.Split(new string[] {":-:"}, StringSplitOptions.None);
		
		VersionInfo.Load(array[0]);
		
		saveVersion = VersionInfo.versionLoaded;
		
		Debug.Log("Load File Version: " + VersionInfo.versionLoaded);
	}	
	
	public static void Load()
	{
		if(saveString == string.Empty)
		{
			return;
		}
		
		// splitting a string into an array
		string[] array = saveString.Split(new string[] {":-:"}, StringSplitOptions.None);
		
		// Array Index - depends on ordering
		// ORDER DEPENDANT
		GameState.Load(array[1]);
		// Indices must match the append order in Save; a section containing ":-:" would shift
		// them.
		Overmap.Load(array[2]);
		FogOfWar_SaveLoad.Load(array[3]);
		
		// LinkReferences runs before LinkReferences_Late, and both run after all sections load.
		if(LinkReferences != null)
		{
			LinkReferences();
		}
		if(LinkReferences_Late != null)
		{
			LinkReferences_Late();
		}
		
		Overmap.TintRegionColors();
	}
	
	public static void TriggerLinkReferences()
	{
		if(SaveLoad.LinkReferences != null)
		{
			SaveLoad.LinkReferences();
		}	
	}

	public static void FirstUpdate()
	{
		if(FirstUpdateFunc != null)
		{
			FirstUpdateFunc();
		}		
	}
	


}
