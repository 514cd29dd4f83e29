/*
 * Bridges to an Android Java plugin that turns captured frames into GIFs. Each public method
 * encodes every texture to PNG, packs all the bytes into one Java byte array alongside an int
 * array of per-frame lengths, and passes both with the frame count and frame length to a method on
 * the plugin's singleton object. That Java object is fetched once through its static getInstance
 * and kept in a static field shared by every instance.
 */
using System.Collections.Generic;

using UnityEngine;

public class YYImageWrapper : MonoBehaviour
{
    #region Private Properties...
    private static AndroidJavaObject _JavaSticGif = null;
    #endregion

    #region Public Properties...
    public float RecordingTime = 5f;
    #endregion

    #region Static Methods...
    private static void Initialize()
    {
        if (_JavaSticGif == null)
        {
            AndroidJavaClass sticmojiGifClass = new AndroidJavaClass("com.jalratra.sticgif.SticGif");
            _JavaSticGif = sticmojiGifClass.CallStatic<AndroidJavaObject>("getInstance");
        }
    }

    private static string CreateShareGifInternal(string fileName, uint numFrames, System.IntPtr pngData, System.IntPtr byteLengths, float frameLength)
    {
        Debug.Log("[DWTD] Initializing JNI plugin");
        Initialize();
        Debug.Log("[DWTD] JNI initializd");

        // Arguments in the order the Java method takes them: the app's persistentDataPath as a new
        // Java string, the frame count, the packed PNG bytes, the per-frame byte lengths and the
        // frame length.
        jvalue[] jArgs = new jvalue[5];
        jArgs[0].l = AndroidJNI.NewStringUTF(Application.persistentDataPath);
        jArgs[1].i = (int)numFrames;
        jArgs[2].l = pngData;
        jArgs[3].l = byteLengths;
        jArgs[4].f = frameLength;
        Debug.Log("[DWTD] JNI params assigned");

        // The method is looked up by name on the plugin's class on each call, and its string
        // result is returned.
        System.IntPtr methodID = AndroidJNIHelper.GetMethodID(_JavaSticGif.GetRawClass(), "createShareGIF");
        Debug.Log("[DWTD] JNI method ID: " + methodID);
        return AndroidJNI.CallStringMethod(_JavaSticGif.GetRawObject(), methodID, jArgs);
    }

    /// <summary>
    /// Same call as CreateShareGifInternal except for the Java method invoked.
    /// </summary>
    private static string CreateCustomStickerFromFrames(string groupName, uint numFrames, System.IntPtr pngData, System.IntPtr byteLengths, float frameLength)
    {
        Debug.Log("[DWTD] Initializing JNI plugin");
        Initialize();
        Debug.Log("[DWTD] JNI initializd");

        jvalue[] jArgs = new jvalue[5];
        jArgs[0].l = AndroidJNI.NewStringUTF(Application.persistentDataPath);
        jArgs[1].i = (int)numFrames;
        jArgs[2].l = pngData;
        jArgs[3].l = byteLengths;
        jArgs[4].f = frameLength;
        Debug.Log("[DWTD] JNI params assigned");

        System.IntPtr methodID = AndroidJNIHelper.GetMethodID(_JavaSticGif.GetRawClass(), "createStickerGIF");
        Debug.Log("[DWTD] JNI method ID: " + methodID);
        return AndroidJNI.CallStringMethod(_JavaSticGif.GetRawObject(), methodID, jArgs);
    }
    #endregion

    private void Start()
    {
        
    }

    public void ConvertToSticker(List<Texture2D> textures, float frameLength)
    {
        List<byte> pngData = new List<byte>();
        List<int> pngDataLengths = new List<int>();

        foreach (Texture2D frame in textures)
        {
            // EncodeToPNG needs each texture to be readable from script.
            byte[] bytes = frame.EncodeToPNG();

            // Frames are concatenated and their lengths let the Java side split them again: frames
            // of 1200 and 800 bytes give 2000 packed bytes, lengths [1200, 800] and a frame count
            // of 2.
            pngData.AddRange(bytes);
            pngDataLengths.Add(bytes.Length);
        }

        // Both lists become Java arrays whose handles go straight into the JNI call.
        System.IntPtr joPngBytes = AndroidJNIHelper.ConvertToJNIArray(pngData.ToArray());
        System.IntPtr joPngByteLengths = AndroidJNIHelper.ConvertToJNIArray(pngDataLengths.ToArray());

        CreateCustomStickerFromFrames("", (uint)pngDataLengths.Count, joPngBytes, joPngByteLengths, frameLength);
    }

    public void CreateGIFForSharing(List<Texture2D> textures, float frameLength)
    {
        List<byte> pngData = new List<byte>();
        List<int> pngDataLengths = new List<int>();

        foreach (Texture2D frame in textures)
        {
            byte[] bytes = frame.EncodeToPNG();

            pngData.AddRange(bytes);
            pngDataLengths.Add(bytes.Length);
        }

        System.IntPtr joPngBytes = AndroidJNIHelper.ConvertToJNIArray(pngData.ToArray());
        System.IntPtr joPngByteLengths = AndroidJNIHelper.ConvertToJNIArray(pngDataLengths.ToArray());

        CreateShareGifInternal("share.gif", (uint)pngDataLengths.Count, joPngBytes, joPngByteLengths, frameLength);
    }
}
