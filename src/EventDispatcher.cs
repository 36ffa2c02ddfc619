/*
 * Keeps one shared multicast delegate per event name. Adding appends a handler, so adding it twice
 * makes it run twice, and removing takes off its last matching copy. Dispatch invokes the name's
 * delegate with EventArgs.Empty and does nothing when no handler is left.
 */
using System;
using System.Collections.Generic;

public class EventDispatcher {
	public static readonly EventDispatcher Instance = new ();

	private Dictionary<string, Action<EventArgs>> _handlers = new ();

	public void AddEventHandler (string name, Action<EventArgs> handler){
		_handlers [name] = _handlers.GetValueOrDefault (name) + handler;
	}

	public void RemoveEventHandler (string name, Action<EventArgs> handler){
		_handlers [name] = _handlers.GetValueOrDefault (name) - handler;
	}

	public void Dispatch (string name){
		_handlers.GetValueOrDefault (name)?.Invoke (EventArgs.Empty);
	}
}
