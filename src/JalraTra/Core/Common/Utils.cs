/*
 * Helpers for reading typed values out of LitJson trees by slash-separated paths, plus a vector
 * writer, a random string maker and Unix time conversions. GetJsonData walks the path. Each
 * ParseJson overload calls it, or another overload, then checks the JSON type and converts the
 * value. Whenever the path or the type does not fit, the overload sets a default value and returns
 * false.
 */
using UnityEngine;
using LitJson;

namespace JalraTra.Core.Common
{
public class Utils
{
	/// <summary>
	/// Walks one key per path segment. For example, "items/0/name" takes the object key "items",
	/// then element 0, then the key "name". On any missing step, outData is null and the result is
	/// false.
	/// </summary>
	public static bool GetJsonData(JsonData parentData, string path, out JsonData outData)
	{
		var keys = path.Split('/');

		var data = parentData;

		for (var i = 0; i < keys.Length; i++)
		{
			var keyString = keys[i];

			var keyInt = 0;
			// A segment that parses as an integer is always taken as an index, even on an object,
			// where LitJson picks the entry by position. So an object key such as "5" cannot be
			// reached by name.
			if (int.TryParse(keyString, out keyInt))
			{
				// A negative index is not rejected by this check. A null or a single value holds no
				// index.
				if (data != null && (data.IsArray || data.IsObject) && data.Count > keyInt)
				{
					data = data[keyInt];
				}
				else
				{
					outData = null;
					return false;
				}
			}
			else
			{
				// Only an object holds keys; an array, a single value or a null does not.
				if (data != null && data.IsObject && data.Keys.Contains(keyString))
				{
					data = data [keyString];
				}
				else
				{
					outData = null;
					return false;
				}
			}
		}

		outData = data;
		return true;
	}

	public static bool ParseJson(JsonData parentData, string path, out string outData)
	{
		JsonData tempOutData = null;

		if (GetJsonData(parentData, path, out tempOutData))
		{
			if (tempOutData == null)
			{
				outData = null;
				return false;
			}

			// Only a JSON string succeeds. A number or boolean at the path fails rather than being
			// converted to text.
			if (tempOutData.IsString)
			{
				outData = (string)tempOutData;
				return true;
			}
		}

		outData = null;
		return false;
	}

	public static bool ParseJson(JsonData parentData, string path, out int outData)
	{
		JsonData tempOutData = null;

		if ( GetJsonData(parentData, path, out tempOutData) )
		{ 
			if ( tempOutData == null )
			{
				outData = 0;
				return false;
			}

			if ( tempOutData.IsInt )
			{
				outData = (int)tempOutData;
				return true;
			}

			// A string holding an integer also works, for example "42" gives 42. A long or double
			// value fails.
			if ( tempOutData.IsString )
			{
				int parseResult = 0;

				if ( int.TryParse( (string)tempOutData, out parseResult ) )
				{
					outData = parseResult;
					return true;
				}
			}
		}

		outData = 0;
		return false;
	}

	public static bool ParseJson(JsonData parentData, string path, out bool outData)
	{
		JsonData tempOutData = null;

		if (GetJsonData(parentData, path, out tempOutData))
		{
			if (tempOutData == null)
			{
				outData = false;
				return false;
			}

			if (tempOutData.IsBoolean)
			{
				outData = (bool)tempOutData;
				return true;
			}

			if (tempOutData.IsString)
			{
				// Compared in lower case, so "TRUE" and "False" are accepted. Any other text gives
				// false with a false result.
				string stringBool = ((string)tempOutData).ToLower();
				if (stringBool.Equals("true"))
				{
					outData = true;
					return true;
				}
				else if (stringBool.Equals("false"))
				{
					outData = false;
					return true;
				}
				else
				{
					outData = false;
					return false;
				}
			}
		}

		outData = false;
		return false;
	}
	
	public static bool ParseJson(JsonData parentData, string path, out double outData)
	{
		JsonData tempOutData = null;
		
		if (GetJsonData(parentData, path, out tempOutData))
		{
			if (tempOutData == null)
			{
				outData = 0.0;
				return false;
			}

			if (tempOutData.IsDouble)
			{
				outData = (double)tempOutData;
				return true;
			}

			// A whole number stored as an int is widened to double. A long value fails.
			if (tempOutData.IsInt)
			{
				outData = (int)tempOutData;
				return true;
			}
		}
		
		outData = 0.0;
		return false;
	}

	public static bool ParseJson(JsonData parentData, string path, out float outData)
	{
		// Reads through the double overload and then narrows, so precision beyond float is lost.
		double temp = 0f;

		if (ParseJson(parentData, path, out temp))
		{
			outData = (float)temp;
			return true;
		}
		
		outData = 0f;
		return false;
	}
		
	/// <summary>
	/// Reads a vector written as a string "x,y" or "x,y,z", as JalraTraHelpers.ParsePosition takes it.
	/// </summary>
	public static bool ParseJson(JsonData parentData, string path, out Vector3 outData)
	{
		string text;

		if (ParseJson(parentData, path, out text))
		{
			outData = JalraTraHelpers.ParsePosition(text);
			return true;
		}

		outData = Vector3.zero;
		return false;
	}

	public static bool ParseJson(JsonData parentData, string path, out long outData)
	{
		JsonData tempOutData = null;
		
		if (GetJsonData(parentData, path, out tempOutData))
		{
			if (tempOutData == null)
			{
				outData = 0;
				return false;
			}
			
			if (tempOutData.IsLong)
			{
				outData = (long)tempOutData;
				return true;
			}

			// Small whole numbers in JSON are read as ints, so they are accepted and widened.
			if (tempOutData.IsInt)
			{
				outData = (int)tempOutData;
				return true;
			}
		}
		
		outData = 0;
		return false;
	}

	public static void WriteJson(JsonWriter jsonWriter, Vector3 vector)
	{
		// Writes one comma-joined string, the same "x,y,z" shape the Vector3 reader takes.
		jsonWriter.Write(vector.x + "," + vector.y + "," + vector.z);
	}

	public static string RandomString(int numberOfCharacters)
	{
		// The alphabet has 62 characters. Random.Range with int bounds excludes its maximum, so
		// each index falls in 0 to 61.
		const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		// A count of zero gives an empty string, while a negative count throws when the array is
		// made.
		var randomCharacters = new char[numberOfCharacters];
		
		for (var i = 0; i < randomCharacters.Length; i++)
		{
			randomCharacters[i] = chars[Random.Range(0, chars.Length)];
		}
		
		return new string (randomCharacters);
	}

	public static double ConvertDateTimeToSeconds(System.DateTime dateTime)
	{
		// DateTime subtraction compares ticks and ignores Kind, so the argument must already be in
		// UTC for a true Unix time.
		return (dateTime - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;
	}
	
	public static System.DateTime ConvertSecondsToDateTime(long unixTime)
	{
		// The result has Kind Utc. Seconds beyond the DateTime range make AddSeconds throw
		// ArgumentOutOfRangeException.
		return new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(unixTime);
	}

	/// <summary>
	/// Rounds the local time (UTC shifted by the offset in hours) up to its next day boundary and
	/// gives that back in UTC. Example: time 84600 with offset 1 is local 88200, which rounds up
	/// to 172800, minus 3600 gives 169200.
	/// </summary>
	public static long NextLocalMidnight(long currentUnixTime, double timeZoneOffset)
	{
		long nextTime = currentUnixTime + (long)(timeZoneOffset * 3600.0) + 86400;
		// Removing the remainder floors to a whole day. The 86400 added first makes a time exactly
		// on a boundary move to the next one, for example local 86400 becomes 172800.
		long endOfDay = nextTime - (nextTime % 86400);
		long localMidnight = (long)(endOfDay - (timeZoneOffset * 3600.0));
		
		return localMidnight;
	}
}
}
