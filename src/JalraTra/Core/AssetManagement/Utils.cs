/*
 * Maps the running Unity platform to the folder name used for asset bundles, through PlatformName.
 */
using UnityEngine;
using LitJson;

namespace JalraTra.Core.AssetManagement
{
public class Utils 
{
	public static string PlatformName
	{
		get
		{
			return GetPlatformForAssetBundles(Application.platform);
		}
	}

	/// <summary>
	/// Editor and standalone player on the same OS share a name. For example, WindowsEditor and
	/// WindowsPlayer both give "PC".
	/// </summary>
	private static string GetPlatformForAssetBundles(RuntimePlatform runtimePlatform)
	{
		switch(runtimePlatform)
		{
		case RuntimePlatform.Android:
			return "Android";

		case RuntimePlatform.IPhonePlayer:
			return "iOS";

		case RuntimePlatform.WindowsPlayer:
			return "PC";

		case RuntimePlatform.WindowsEditor:
			return "PC";

		case RuntimePlatform.OSXPlayer:
			return "OSX";

		case RuntimePlatform.OSXEditor:
			return "OSX";

		// Any platform not listed, such as WebGL or Linux, yields null, so callers must handle a
		// missing name.
		default:
			return null;
		}
	}
}
}
