/*
 * Records an image sequence from the attached camera. While capturing, Update starts a Capture
 * coroutine once per 1 / FrameRate seconds. Each one renders into an off-screen texture, waits for
 * the end of the frame and copies the pixels into a new Texture2D in Frames. SaveFrames writes the
 * frames as numbered PNGs under the persistent data path.
 */
using System.IO;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.Assertions;

[RequireComponent(typeof(Camera))]
public class FrameCapturer : MonoBehaviour 
{
	public Camera Camera;
	public float FrameRate			= 24;
	public List<Texture2D> Frames 	= new List<Texture2D>();
	public Vector2 ImageSize 		= new Vector2(618, 618);

	private bool 	_Capturing;
	private float 	_TotalTime;
	private float 	_LastCaptureTime;
	private float 	_FrameTime;

	public float FrameTime { get { return _FrameTime; } }

	public void Start()
	{
		// At the default 24, captures are about 0.0417 seconds apart.
		_FrameTime 	 = 1 / FrameRate;

		Camera = GetComponent<Camera>();

		Camera.targetTexture = new RenderTexture((int) ImageSize.x, (int) ImageSize.y, 0, RenderTextureFormat.ARGB32);
		Camera.aspect = ImageSize.x / ImageSize.y;
	}

	public void Update()
	{
		if (_Capturing)
		{
			_TotalTime += Time.deltaTime;

			if (_TotalTime >= _LastCaptureTime + _FrameTime)
			{
				// The last capture time is set to the current total rather than the scheduled
				// slot, so a slow frame pushes later captures back instead of catching up.
				_LastCaptureTime = _TotalTime;

				StartCoroutine(Capture());
			}
		}
	}

	public IEnumerator Capture()
	{
		// The camera is enabled only for the frame being captured and is disabled once its pixels
		// are read.
		Camera.enabled = true;
		// Each capture gets a new render target; the previous one, already read, is destroyed.
		Destroy(Camera.targetTexture);
		Camera.targetTexture = new RenderTexture((int) ImageSize.x, (int) ImageSize.y, 0, RenderTextureFormat.ARGB32);

		yield return new WaitForEndOfFrame();

		RenderTexture.active = Camera.targetTexture;

		Texture2D newTexture = new Texture2D((int) ImageSize.x, (int) ImageSize.y, TextureFormat.ARGB32, false);
		newTexture.wrapMode = TextureWrapMode.Clamp;

		newTexture.ReadPixels(new Rect(0.0f, 0.0f, ImageSize.x, ImageSize.y), 0, 0);

		RenderTexture.active = null;

		newTexture.Apply();

		Frames.Add(newTexture);

		Camera.enabled = false;
	}

	public void StartCapture()
	{
		ClearFrames();
		// Starting _TotalTime one interval ahead of _LastCaptureTime makes the first Update after
		// this call capture at once.
		_TotalTime 			= _FrameTime;
		_LastCaptureTime 	= 0;

		_Capturing 			= true;
	}

	public void StopCapture()
	{
		_Capturing = false;
	}

	public void SaveFrames(string path, string filename)
	{
		string fullPath = Path.Combine(Application.persistentDataPath, path);

		// The files are written inside fullPath itself, so that folder is created.
		Directory.CreateDirectory(fullPath);

		for (int index = 0; index < Frames.Count; ++index)
		{
			Texture2D currentFrame = Frames[index];

			// The index is padded to two digits, so the filename "shot" gives shot00.png,
			// shot01.png and so on.
			File.WriteAllBytes(fullPath + "/" + filename + index.ToString("00") + ".png", currentFrame.EncodeToPNG());
		}
	}

	public void ClearFrames()
	{
		// The frames are destroyed, not only dropped, so their textures' memory is freed.
		foreach (Texture2D frame in Frames)
		{
			Destroy(frame);
		}
		Frames.Clear();
	}
}
