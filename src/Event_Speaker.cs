using System.Collections.Generic;
using UnityEngine;

public static class Event_Speaker {
	// trigger a specific event & also use callback functions
	public delegate void EventCallback(myNameSpace.Event_Trigger trigger, object obj);
	/// <summary>
	/// Every listener receives every trigger and must filter by trigger itself.
	/// </summary>
	static EventCallback Callbacks;
	public static List<string> CallbackNameList;

	// broadcast the events
	public static void Broadcast(myNameSpace.Event_Trigger trigger) {
		Broadcast(trigger, null);
	}

	public static void Broadcast(myNameSpace.Event_Trigger trigger, object obj) {
		// Throws if nothing is registered, since Callbacks is null until the first Add_Listener
		// after Reset_Listeners.
		Callbacks(trigger, obj);
	}

	public static void Broadcast(myNameSpace.Event_Trigger trigger, object a, object b) {
		Broadcast(trigger, new object[] { a, b });
	}

	// to add listeners for all the events
	public static void Add_Listener(EventCallback callback, string name) {
		Callbacks += callback;
		// CallbackNameList is null until Reset_Listeners has been called, so adding a listener
		// before then throws.
		CallbackNameList.Add(name);
	}

	// to remove listeners for all the events
	public static void Remove_Listener(EventCallback callback, string name) {
		Callbacks -= callback;
		CallbackNameList.Remove(name);
	}

	public static void Reset_Listeners() {
		Callbacks = null;
		CallbackNameList = new List<string>();
	}
}
