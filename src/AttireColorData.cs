/*
 * Describes one attire color option, which is either white by default or read from a JSON object.
 */
using UnityEngine;
using LitJson;
using JalraTra.Core.Common;

public class AttireColorData {

	public string ThumbnailName = string.Empty;
	public string ColorID = string.Empty;
	public Color AttireColor = Color.white;
	public string AttireColorType = string.Empty;

	public AttireColorData () {
		ThumbnailName = "white";
		ColorID = "white";
		AttireColorType = string.Empty;
		AttireColor = Color.white;
	}

	public AttireColorData(JsonData attireColorData) {
		LoadFromJson(attireColorData);
	}

	/// <summary>
	/// The id and thumbnail are both required. A missing one logs an error and returns false, but
	/// fields read before the failure stay set. A missing color leaves the white initializer in
	/// place.
	/// </summary>
	public bool LoadFromJson(JsonData json) {
		JsonData data;
		if (json.GetJsonData("id", out data)) {
			ColorID = (string)data;
		} else {
			Debug.LogError("AttireColorData.LoadFromJson: doesn't have a ID: " + json.ToJson());
			return false;
		}
		if (json.GetJsonData("thumbnail", out data)) {
			ThumbnailName = (string)data;
		} else {
			Debug.LogError("AttireColorData.LoadFromJson: doesn't have a Thumbnail: " + json.ToJson());
			return false;
		}
		if (json.GetJsonData("color", out data)) {
			AttireColor = JalraTraHelpers.ParseColor((string)data);
		}
		return true;
	}
}
