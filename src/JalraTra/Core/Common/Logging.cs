/*
 * Writes messages to the Unity console, each prefixed with a bracketed name. Error goes to
 * LogError, Warning to LogWarning and Verbose to Log. One overload takes the name as text. The
 * other takes the runtime type name of a caller object, so logs can be tagged with the class that
 * wrote them.
 */
using UnityEngine;


namespace JalraTra.Core.Common
{
public class Logging 
{
	public enum Level
	{
		Verbose = 0,
		Warning = 1,
		Error = 2,
	}

	public static void Log(Level level, string name, string message)
	{
		if ( level == Level.Error )
		{
			Debug.LogError("[" + name + "] " + message);
		}
		else if ( level == Level.Warning && level <= Level.Warning)
		{
			Debug.LogWarning( "[" + name + "] " + message );
		}
		else if ( level == Level.Verbose && level <= Level.Verbose)
		{
			Debug.Log( "[" + name + "] " + message );
		}

	}

	public static void Log(Level level, object caller, string message)
	{
		// GetType is called on caller, so a null caller throws NullReferenceException before
		// anything is logged.
		string nameOfClass = caller.GetType().Name;
		if ( level == Level.Error )
		{
			Debug.LogError("[" + nameOfClass + "] " + message);
		}
		else if ( level == Level.Warning && level <= Level.Warning)
		{
			Debug.LogWarning( "[" + nameOfClass + "] " + message );
		}
		else if ( level == Level.Verbose && level <= Level.Verbose)
		{
			Debug.Log( "[" + nameOfClass + "] " + message );
		}
	}
}
}
