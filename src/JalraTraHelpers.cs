/*
 * Stateless helpers for touch sampling in world space, path and header-column lookups in LitJson
 * data, parsing comma-separated text into vectors and colours, a signed 2D angle, loading files
 * from Application.persistentDataPath and a blocking connectivity check. The JSON helpers all
 * build on GetJsonData, which walks a slash-separated path. The parsers throw FormatException from
 * float.Parse on non-numeric parts.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;
using System.IO;
using System.Net;

public static class JalraTraHelpers
{
    /// <summary>
    /// Returns true if the screen has been touched.
    /// </summary>
    public static bool HasTouch(Camera cam, out Vector3[] touchPositions)
    {
        // The result counts every touch, including ended or cancelled ones, so it can be true
        // while touchPositions is empty.
        bool hasTouch = Input.touchCount > 0;

        List<Vector3> worldTouchPositions = new List<Vector3>();
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
            {
                // The Vector2 position converts to a Vector3 with z 0, which ScreenToWorldPoint
                // takes as the distance from the camera.
                worldTouchPositions.Add(cam.ScreenToWorldPoint(touch.position));
            }
        }
        touchPositions = worldTouchPositions.ToArray();
        return hasTouch;
    }

    public static bool GetJsonData(this JsonData parentData, string path, out JsonData outData)
    {
        // Example: "rows/2/name" takes key rows, then element 2, then key name. A step that misses
        // returns false with outData null.
        string[] keys = path.Split('/');
        JsonData currentJData = parentData;
        foreach (string key in keys)
        {
            int index;
            // A segment that parses as an integer is always used as an index, so an object key
            // made only of digits cannot be reached by name.
            if (Int32.TryParse(key, out index))
            {
                if (currentJData.Count > index)
                {
                    currentJData = currentJData[index];
                }
                else
                {
                    outData = null;
                    return false;
                }
            }
            else if (currentJData.Keys.Contains(key))
            {
                currentJData = currentJData[key];
            }
            else
            {
                outData = null;
                return false;
            }
        }

        outData = currentJData;
        return true;
    }

    public static Dictionary<string, int> GetX2JSONHeaderMap(this JsonData data)
    {
        // Maps each header name to its position, e.g. headers ["id","text"] give id→0 and text→1.
        // A repeated name makes Dictionary.Add throw, and a missing headers entry gives an empty
        // map.
        Dictionary<string, int> outMap = new Dictionary<string, int>();

        JsonData headers = null;
        if (JalraTraHelpers.GetJsonData(data, "headers", out headers) == true)
        {
            for (int i = 0; i < headers.Count; i++)
            {
                outMap.Add((string)headers[i], i);
            }
        }

        return outMap;
    }

    public static bool GetJsonString(JsonData parentData, string path, out string outString)
    {
        JsonData outData = null;

        if (GetJsonData(parentData, path, out outData) == true)
        {
            // A value at the path that is not a string is treated like a missing one: false, with
            // an empty outString.
            if (outData != null && outData.IsString)
            {
                outString = (string)outData;
                return true;
            }
        }

        outString = string.Empty;
        return false;
    }

      public static bool GetJsonHeader(JsonData parentData, string headerName, out int outInt)
    {
        JsonData outData = null;

        if (GetJsonData(parentData, "headers", out outData) == true)
        {
            // Linear search that returns the first matching index, so repeated header names do not
            // throw here.
            for (int i = 0; i < outData.Count; i++)
            {
                string header = (string)outData[i];
                if (string.IsNullOrEmpty(header) == false && header.Equals(headerName))
                {
                    outInt = i;
                    return true;
                }
            }
        }

        outInt = -1;
        return false;
    }

    /// <summary>
    /// parses a scale string of the form 1,1,1 or 1,1 or 1 into a Vector3
    /// </summary>
    public static Vector3 ParseScale(string scaleString)
    {
        // Parentheses and outer spaces are stripped first. "(2)" gives (2,2,2), "2,3" gives
        // (2,3,1) with z held at 1, and four or more parts fall through to Vector3.one.
        string[] components = scaleString.Trim(new char[] { '(', ')', ' ' }).Split(',');

        if (components.Length == 1)
        {
            float all = float.Parse(components[0]);
            return Vector3.one * all;
        }
        else if (components.Length == 2)
        {
            return new Vector3(float.Parse(components[0]), float.Parse(components[1]), 1.0f);
        }
        else if (components.Length == 3)
        { 
            return new Vector3(float.Parse(components[0]), float.Parse(components[1]), float.Parse(components[2]));
        }

        return Vector3.one;
    }

    /// <summary>
    /// parses a position string of the form 1,2 or 1,2,3 into a Vector3
    /// </summary>
    public static Vector3 ParsePosition(string positionString)
    {
        // "1,2" gives (1,2,0). One part, or more than three, falls through to Vector3.zero.
        string[] components = positionString.Trim(new char[] { '(', ')', ' ' }).Split(',');

        if (components.Length == 2)
        {
            return new Vector3(float.Parse(components[0]), float.Parse(components[1]), 0.0f);
        }
        else if (components.Length == 3)
        {
            return new Vector3(float.Parse(components[0]), float.Parse(components[1]), float.Parse(components[2]));
        }

        return Vector3.zero;
    }

    /// <summary>
    /// parses a position string of the form 1,2 into a Vector2
    /// </summary>
    public static Vector2 ParseVector2(string vector)
    {
        // Nothing is trimmed here: fewer than two parts throws IndexOutOfRangeException, and extra
        // parts are ignored.
        string[] components = vector.Split(',');
        return new Vector2(float.Parse(components[0]), float.Parse(components[1]));
    }

    public static Color ParseColor(string colorString)
    {
        // Channels run 0–255 and are divided by 255. One value gives a grey, e.g. "128" gives
        // about (0.502, 0.502, 0.502, 1). Three values leave alpha at 1, while two or five values
        // log an error and return Color.clear.
        string[] rgba = colorString.Split(',');

        if (rgba.Length == 1)
        {
            return new Color(float.Parse(rgba[0]) / 255f,
                float.Parse(rgba[0]) / 255f,
                float.Parse(rgba[0]) / 255f, 1.0f);
        }
        else if (rgba.Length == 3)
        {
            return new Color(float.Parse(rgba[0]) / 255f,
                float.Parse(rgba[1]) / 255f,
                float.Parse(rgba[2]) / 255f, 1.0f);
        }
        else if (rgba.Length == 4)
        {
            return new Color(float.Parse(rgba[0]) / 255f,
                float.Parse(rgba[1]) / 255f,
                float.Parse(rgba[2]) / 255f,
                float.Parse(rgba[3]) / 255f);
        }

        Debug.LogError("Problems parsing color: [" + colorString + "].");
        return Color.clear;
    }

    public static float AngleBetweenVectors(Vector2 fromVector, Vector2 toVector)
    {
        // Vector2.Angle is unsigned (0 to 180), so the sign has to come from the side of
        // fromVector that toVector lies on.
        float angle = Vector2.Angle(fromVector, toVector);

      // (y, -x) is fromVector turned 90° clockwise. With fromVector (1,0), toVector (0,-1) gives
      // dot 1 and +90, and (0,1) gives -90. Mathf.Sign(0) is 1, so opposite vectors give +180.
      Vector2 left = new Vector2(fromVector.y, -fromVector.x);
      float dot = Vector2.Dot(toVector, left);
      angle = angle * Mathf.Sign(dot);
      return angle;
    }

    public static T FindComponentInChild<T>(GameObject gameObject, string childName) where T : UnityEngine.Object
    {
        // Transform.Find matches a direct child by name, or follows a path such as "a/b". A
        // missing child returns null, and so does a child without T.
        Transform objTransform = gameObject.transform.Find(childName);
        if (objTransform == null)
        {
            return null;
        }
        return objTransform.GetComponent<T>();
    }

    public static Color ParseHexColor(string hex)
    {
        // Convert the hex string to an int
        int colorCode = System.Convert.ToInt32(hex, 16);

        // shift bits to get RGB components
        byte red = (byte)((colorCode>>16) & 0xFF);                 // red  -- third byte from the right
        byte green = (byte)((colorCode >> 8) & 0xFF);              // green  -- second byte from the right
        byte blue = (byte)(colorCode & 0xFF);                      // blue  -- lowest byte

        // Example: "FF8000" gives red 255, green 128, blue 0. Alpha is always 1, and an
        // eight-digit value parses but its top byte is masked away.
        return new Color (red/255.0f, green/255.0f, blue/255.0f);
    }

    public static System.DateTime DateTimeFromUTC(long utc)
    {
	    // utc is whole seconds since the Unix epoch, e.g. 3600 gives one hour after it. The result
	    // keeps DateTimeKind.Utc.
	    TimeSpan timeSince = System.TimeSpan.FromSeconds(utc);
	    return new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).Add(timeSince).ToUniversalTime();
    }

    public static Texture2D LoadTextureFromFile(string filepath)
    {
        // filepath is relative to Application.persistentDataPath. A missing or zero-length file
        // returns null.
        string fullPath = Path.Combine(Application.persistentDataPath, filepath);
        if (File.Exists(fullPath))
        {
            byte[] bytes;
            Texture2D texture = null;
            bytes = File.ReadAllBytes(fullPath);
            if (bytes != null && bytes.Length > 0)
            {
                // 4×4 is only a starting size, because LoadImage resizes the texture to the
                // decoded image.
                texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                texture.LoadImage(bytes);
                return texture;
            }
        }
        return null;
    }

    public static byte[] LoadBytesFromFile(string filePath)
    {
        // Uses the same lookup as LoadTextureFromFile and returns the raw bytes, or null for a
        // missing or empty file.
        string fullPath = Path.Combine(Application.persistentDataPath, filePath);
        if (File.Exists(fullPath))
        {
            byte[] bytes;
            bytes = File.ReadAllBytes(fullPath);
            if (bytes != null && bytes.Length > 0)
            {
                return bytes;
            }
        }
        return null;
    }

    public static bool IsInternetReachable()
    {
        string HtmlText = string.Empty;
        // Blocking HTTP request to a fixed endpoint that answers 204 when reachable, so the
        // calling thread stalls until a reply or a timeout. Any other status, or any exception
        // such as the WebException raised for error statuses or no network, gives false.
        var request = (HttpWebRequest)WebRequest.Create(@"http://clients3.google.com/generate_204");
        try
        {
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse() as HttpWebResponse)
            {
                if ((int)response.StatusCode == 204)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        catch
        {
            return false;
        }
    }
}
