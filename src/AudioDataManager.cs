/*
 * Singleton that loads a sound effect table from the "sfxAudio" text resource during Init. It
 * parses the table into SFXAudioData entries and serves lookups by ID or by bank.
 */
using System.Collections.Generic;
using System.Linq;
using JalraTra.Core.Common;
using UnityEngine;

public class AudioDataManager : Singleton<AudioDataManager> {

	public class SFXAudioData {
		public string ID = string.Empty;
		public string FileName = string.Empty;
		public string Bank = string.Empty;
		public bool IsLoop = false;
	}

	private List<SFXAudioData> _SoundEffectsDB = new List<SFXAudioData>();

	protected override void Init() {
		base.Init();
		var sfxAsset = Resources.Load<TextAsset>("sfxAudio");
		string raw = sfxAsset.text;
		LitJson.JsonData json = LitJson.JsonMapper.ToObject(raw);
		LoadSFXJSON(json);
	}

	public SFXAudioData GetSFXByKey(string key) {
		// LINQ First throws when no entry has the key.
		return _SoundEffectsDB.First(q => q.ID == key);
	}

	public List<SFXAudioData> GetSFXInBank(string bank) {
		return _SoundEffectsDB.Where(q => q.Bank == bank).ToList();
	}

	void LoadSFXJSON(LitJson.JsonData json) {
		LitJson.JsonData data = null;
		if (json.GetJsonData("SFX", out data)) {
			// The header map gives the column index for each header name, and each row is read by
			// those indices.
			var map = data.GetX2JSONHeaderMap();
			// Here data is reassigned from the SFX object to its row array.
			if (data.GetJsonData("data", out data)) {
				for (int i = 0; i < data.Count; i++) {
					var sfx = new SFXAudioData();
					sfx.ID = (string)data[i][map["audio_id"]];
					sfx.FileName = (string)data[i][map["Filename"]];
					sfx.Bank = (string)data[i][map["Bank"]];
					// Only "OneHit" marks a non-looping sound; any other value loops.
					sfx.IsLoop = (string)data[i][map["Loop"]] == "OneHit" ? false : true;
					_SoundEffectsDB.Add(sfx);
				}
			}
		}
	}
}
