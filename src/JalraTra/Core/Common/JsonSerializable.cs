/*
 * Base for types that read themselves from LitJson data and write through a writer, reporting
 * success.
 */
using LitJson;

namespace JalraTra.Core.Common
{
public abstract class JsonSerializable
{
	public abstract bool LoadFromJSON(JsonData jsonData);	
	public abstract bool SaveToJSON(JsonWriter jsonWriter);
}
}
