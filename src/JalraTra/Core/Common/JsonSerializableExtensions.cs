/*
 * Deep-copies a JsonSerializable by writing it to JSON text and loading that text into a new
 * instance.
 */
using System.Text;
using LitJson;

namespace JalraTra.Core.Common
{
public static class JsonSerializableExtensions 
{
	public static T Clone<T>(this T objectToClone) where T : JsonSerializable, new()
	{
		StringBuilder builder = new StringBuilder();
		JsonWriter writer = new JsonWriter(builder);

		// The copy holds only what SaveToJSON writes. If either SaveToJSON or LoadFromJSON reports
		// false, null is returned.
		if ( objectToClone.SaveToJSON(writer) )
		{
			T newObject = new T();

			if ( newObject.LoadFromJSON( JsonMapper.ToObject(builder.ToString()) ) )
			{
				return newObject;
			}
		}

		return null;
	}
}
}
