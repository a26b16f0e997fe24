/*
 * Caches Resources.Load results in one shared dictionary keyed by path, so a path is loaded once
 * and then reused. All four methods return the same cached object, whichever of them loaded it
 * first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Resource_Loader
{
	public static Dictionary<string, System.Object> loaded = new Dictionary<string, System.Object>();

	public static T Load<T>(string what)
	{
		if(loaded.ContainsKey(what) == false)
		{
			// A missing asset caches null, which is not reloaded; null is not T, so the warning
			// path returns default.
			loaded[what] = Resources.Load(what);
		}
				
		if(loaded[what] is T) 
		{
			return (T)loaded[what];
		}

		Debug.LogWarning("Invalid Type: " + typeof(T).ToString() + "; " + what);
		return default(T);
	}	
		
	public static System.Object Load(string what)
	{
		if(loaded.ContainsKey(what))
		{
			return loaded[what];
		}
		loaded[what] = Resources.Load(what);
		
		return loaded[what];
	}
	
	
	public static Transform Load(string what, Transform _null)
	{
		if(loaded.ContainsKey(what))
		{
			return ((GameObject)loaded[what]).transform;
		}
		loaded[what] = Resources.Load(what);
		
		return ((GameObject)loaded[what]).transform;
	}		
	
	public static Sprite LoadSprite(string what)
	{
		if(loaded.ContainsKey(what) == false)
		{
			loaded[what] = Resources.Load<Sprite>(what);
		}		
		
		return (Sprite)loaded[what];
	}
}
