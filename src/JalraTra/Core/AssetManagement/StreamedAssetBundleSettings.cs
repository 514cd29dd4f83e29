/*
 * Unity asset holding three editable string lists: streamed assets, preloaded assets and root
 * bundle directories. Each list starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JalraTra.Core.AssetManagement
{
public class StreamedAssetBundleSettings : ScriptableObject
{
	public List<string> StreamedAssets = new List<string>();
	public List<string> PreloadedAssets = new List<string>();
	public List<string> RootBundleDirectories = new List<string>();
}
}
