/*
 * Stores and finds save files in the Saves folder under Application.dataPath. Save picks a name
 * that no existing file uses and writes the compressed text. Load reads a file and leaves the
 * decompressed text in SaveLoad.saveString for SaveLoad to parse. The listing and continue methods
 * rank .svg files by LastWriteTime, newest first.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Saves are base-64 text of CLZF2-compressed UTF-8, stored as .svg files in the save folder.
/// </summary>
public class Save_Load_Handler 
{
	// Save Load Address
	public static string SAVE_LOC = Application.dataPath + "/Saves/";

	public static string lastSaveTime = string.Empty;
	public static string lastSaveName = string.Empty;
	
	/// <summary>
	/// CanContinue, Continue, GetContinueFile and Save do not create the folder, and
	/// DirectoryInfo.GetFiles throws DirectoryNotFoundException when it is missing, so Init or a
	/// listing call must run first.
	/// </summary>
	public static void Init()
	{
		if(Directory.Exists(SAVE_LOC) == false)
		{
			Directory.CreateDirectory(SAVE_LOC);	
		}
	}
	
	public static string[] GetLoadFileList()
	{
		if(Directory.Exists(SAVE_LOC) == false)
		{
			Directory.CreateDirectory(SAVE_LOC);	
		}
		
		DirectoryInfo dir = new DirectoryInfo(SAVE_LOC);
		FileInfo[] info = dir.GetFiles("*.svg");

		// Exchange sort, newest first: after pass i, info[i] is the latest of the remaining files.
		// E.g. write times 1,3,2 become 3,1,2 after i=0 and 3,2,1 after i=1.
		for(int i = 0; i < info.Length; i++)
		{
			for(int j = i + 1; j < info.Length; j++)
			{
				if(info[j].LastWriteTime > info[i].LastWriteTime)
				{
					FileInfo temp = info[j];
					info[j] = info[i];
					info[i] = temp;
				}
			}
		}
		
		string[] fileStrings = new string[info.Length];

		for(int i = 0; i < info.Length; i++)
		{
			fileStrings[i] = info[i].Name;
		}
		
		return fileStrings;
	}
	
	public static string GetLastSaveNameDate()
	{
		if(Directory.Exists(SAVE_LOC) == false)
		{
			Directory.CreateDirectory(SAVE_LOC);	
		}
		
		DirectoryInfo dir = new DirectoryInfo(SAVE_LOC);
		FileInfo[] info = dir.GetFiles("*.svg");
		
		if(info.Length == 0)
		{
			// Otherwise the name with extension, then the write time as day-month-two-digit-year
			// and 24-hour time.
			return "No Save";
		}
		
		for(int i = 0; i < info.Length; i++)
		{
			for(int j = i + 1; j < info.Length; j++)
			{
				if(info[j].LastWriteTime > info[i].LastWriteTime)
				{
					FileInfo temp = info[j];
					info[j] = info[i];
					info[i] = temp;
				}
			}
		}
		
		return info[0].Name + " - " + info[0].LastWriteTime.ToString("dd-MM-yy HH:mm:ss");
	}
	
	public static bool CanContinue()
	{
		DirectoryInfo dir = new DirectoryInfo(SAVE_LOC);
		FileInfo[] info = dir.GetFiles("*.svg");
		
		return info.Length > 0;
	}
	
	public static void Continue()
	{
		FileInfo newest = null;
		
		DirectoryInfo dir = new DirectoryInfo(SAVE_LOC);
		FileInfo[] info = dir.GetFiles("*.svg");
		
		if(info.Length == 0)
		{
			return;
		}
		
		newest = info[0];
		
		foreach(FileInfo info_check in info)
		{
			// The strict comparison keeps the earlier array entry on ties.
			if(info_check.LastWriteTime > newest.LastWriteTime)
			{
				newest = info_check;
			}
		}
		
		if(newest != null)
		{
			// Only fills SaveLoad.saveString; SaveLoad.LoadFirst and Load apply it.
			Load(newest.Name);
		}
	}
	
	public static string GetContinueFile()
	{
		FileInfo newest = null;
		
		DirectoryInfo dir = new DirectoryInfo(SAVE_LOC);
		FileInfo[] info = dir.GetFiles("*.svg");
		
		if(info.Length == 0)
		{
			return "-1";
		}
		
		newest = info[0];
		
		foreach(FileInfo info_check in info)
		{
			if(info_check.LastWriteTime > newest.LastWriteTime)
			{
				newest = info_check;
			}
		}
		
		if(newest != null)
		{
			return newest.Name;
		}
		
		return "-1";
	}
	
	public static void Load(string file)
	{
		Debug.Log("Loading: " + file);
		
		// file is a name with extension, as the listing methods return it.
		string strBase64 = File.ReadAllText(SAVE_LOC + file);
		
		SaveLoad.saveString = GetUnCompressedString(strBase64);
	}
	
	// Helper to prevent overwriting original saves accidently
	private static bool FileNameExists(string fileName)
    {
		DirectoryInfo dir = new DirectoryInfo(SAVE_LOC);
		FileInfo[] info = dir.GetFiles("*.svg");
		
		fileName += ".svg";
		
		for(int i = 0; i < info.Length; i++)
		{
			// Case-insensitive match against the name plus .svg.
			if(string.Equals(info[i].Name, fileName, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}

		return false;
    }
	
	// Should work on all platforms
	public static void Save(string saveName, string saveString)
	{
		string _saveName = saveName;
		int count = 2;
		
		// Suffixes count from 2 on the original name, e.g. with Red_Fox and Red_Fox_2 present, the
		// save becomes Red_Fox_3.
		while(FileNameExists(saveName))
		{
			saveName = _saveName + "_" + count;
			count++;
		}
		
		lastSaveTime = DateTime.Now.ToString("HH:mm:ss");
		// Stored without the .svg extension.
		lastSaveName = saveName;
		
		Debug.Log("Saved: " + saveName);
		
		string fullSaveName = SAVE_LOC + saveName + ".svg";

		// Convert string save file to CLZF2 compressed base-64 string
		saveString = GetCompressedString(saveString);

		File.WriteAllText(fullSaveName, saveString);
	}
	
	// Should work on all platforms
	public static string GetCompressedString(string save)
	{
		return Convert.ToBase64String(CLZF2.Compress(System.Text.Encoding.UTF8.GetBytes(save)));
	}
	
	// Should work on all platforms
	public static string GetUnCompressedString(string save)
	{
		return System.Text.Encoding.UTF8.GetString(CLZF2.Decompress(Convert.FromBase64String(save)));
	}
}
