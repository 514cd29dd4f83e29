// Stand-in for the Unity engine's assets and their loading: ScriptableObject, TextAsset, AudioClip,
// Sprite, textures (with a real PNG encoder), Material, Shader, Mesh, AnimationClip and
// AnimationCurve; Resources.Load from the Resources/ folder beside the build (TextAssets from
// .json/.txt/.bytes/.csv files, a ScriptableObject from a JSON file of its fields, null where no
// file is, and a blank placeholder named by the path for art: a prefab gets the components that
// SceneTable.ResourcePrefabs names for its folder); JsonUtility.FromJson.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        internal string _Text = string.Empty;
        internal byte[] _Bytes = new byte[0];

        public string text { get { return _Text; } }

        /// <summary>A TextAsset read from a file, as the scene table names shipped data files.</summary>
        internal static TextAsset FromFile(string path)
        {
            TextAsset t = new TextAsset();
            t.name = Path.GetFileNameWithoutExtension(path);
            t._Bytes = File.ReadAllBytes(path);
            t._Text = File.ReadAllText(path);
            return t;
        }
    }

    /// <summary>A blank clip lasts one second.</summary>
    public sealed class AudioClip : Object
    {
        internal float length = 1f;
    }

    public sealed class Sprite : Object { }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum TextureWrapMode { Clamp = 1 }
    public enum TextureFormat { ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public sealed class Texture2D : Texture
    {
        internal int _Width;
        internal int _Height;
        /// <summary>RGBA bytes, row by row from the bottom, as the engine keeps them.</summary>
        internal byte[] _Pixels;

        internal Texture2D() : this(2, 2, TextureFormat.ARGB32, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            _Width = width;
            _Height = height;
            _Pixels = new byte[width * height * 4];
        }

        /// <summary>
        /// Apply does nothing here, while Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Copies from the active render target, which here is always blank (transparent black).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && y + destY < _Height; y++)
                for (int x = 0; x < (int)source.width && x + destX < _Width; x++)
                    for (int c = 0; c < 4; c++) _Pixels[((y + destY) * _Width + x + destX) * 4 + c] = 0;
        }

        /// <summary>Takes the size of a PNG (from its header) and keeps its bytes' pixels blank.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted here. JPG data, which Unity's LoadImage also decodes,
            // gives false.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            _Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            _Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            _Pixels = new byte[_Width * _Height * 4];
            return true;
        }

        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, _Width);
            WriteInt(header, 4, _Height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            MemoryStream raw = new MemoryStream();
            for (int y = _Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                raw.Write(_Pixels, y * _Width * 4, _Width * 4);
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteInt(len, 0, data.Length);
            s.Write(len, 0, 4);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            byte[] crc = new byte[4];
            WriteInt(crc, 0, (int)Crc(body));
            s.Write(crc, 0, 4);
        }

        static uint Crc(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }
    }

    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// The size, depth and format are ignored and no render target is made, unlike Unity's
        /// constructor.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }

        public static RenderTexture active { get; set; }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here. Unity's Shader.Find gives null for a shader it does
        /// not have.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public sealed class Material : Object
    {
        readonly Dictionary<string, float> _Floats = new Dictionary<string, float>();

        public Shader shader { get; set; }

        internal float GetFloatInternal(string property)
        {
            float v;
            return _Floats.TryGetValue(property, out v) ? v : 0f;
        }

        internal void SetFloatInternal(string property, float value) { _Floats[property] = value; }
    }

    public sealed class MaterialPropertyBlock { }

    public sealed class Mesh : Object { }

    /// <summary>A blank clip lasts one second.</summary>
    public sealed class AnimationClip : Object
    {
        /// <summary>The clip's AnimationEvents, each the method it calls at its time (the scene table gives them, as the missing art would).</summary>
        internal readonly List<KeyValuePair<float, string>> _Events = new List<KeyValuePair<float, string>>();

        public float length { get; internal set; }

        internal AnimationClip() { length = 1f; }
    }

    /// <summary>A curve through its keys, linear between them; a curve with no keys gives 0.</summary>
    [Serializable]
    public sealed class AnimationCurve
    {
        internal readonly List<Vector2> _Keys = new List<Vector2>();

        public float Evaluate(float time)
        {
            if (_Keys.Count == 0) return 0f;
            if (time <= _Keys[0].x) return _Keys[0].y;
            for (int i = 1; i < _Keys.Count; i++)
            {
                if (time <= _Keys[i].x)
                {
                    Vector2 a = _Keys[i - 1], b = _Keys[i];
                    // Keys are joined by straight lines here. Unity's curves follow each key's
                    // tangents, so values between keys can differ.
                    return a.y + (b.y - a.y) * Mathf.InverseLerp(a.x, b.x, time);
                }
            }
            return _Keys[_Keys.Count - 1].y;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object _Asset;
        public Object asset { get { return _Asset; } }
    }

    public static class Resources
    {
        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };

        static string FindFile(string path)
        {
            foreach (string ext in TextExtensions)
            {
                string f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path);
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && systemTypeInstance != typeof(ScriptableObject)
                && Placeholders.IsProjectType(systemTypeInstance))
            {
                if (file == null) return null;
                Object so = (Object)Activator.CreateInstance(systemTypeInstance, true);
                so.name = Path.GetFileName(path);
                JsonUtility.Overwrite(File.ReadAllText(file), so);
                Placeholders.FillFields(so, null, 1);
                return so;
            }
            if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
            {
                return file == null ? null : TextAsset.FromFile(file);
            }
            if (systemTypeInstance == typeof(GameObject))
            {
                // A missing prefab: a blank object named by the path, with what the scene table says such prefabs hold.
                GameObject prefab = new GameObject(Path.GetFileName(path), null);
                foreach (KeyValuePair<string, Type[]> folder in SceneTable.ResourcePrefabs)
                {
                    if (!path.StartsWith(folder.Key)) continue;
                    foreach (Type t in folder.Value) SceneTable.AddCompanions(prefab.AddComponent(t));
                }
                return prefab;
            }
            // Types not handled above get a placeholder even when nothing exists at the path.
            // Unity's Resources.Load gives null in that case.
            return Placeholders.NewAsset(systemTypeInstance, Path.GetFileName(path));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            ResourceRequest r = new ResourceRequest();
            r._Asset = Load<T>(path);
            // The asset is loaded before the request is returned, so the request is done at once.
            // Unity's request can finish on a later frame.
            r._IsDone = true;
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded; the operation is simply returned as done.
            return new AsyncOperation { _IsDone = true };
        }

        /// <summary>Every object of the type the engine holds: active or not, in a scene or an asset (a prefab's).</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            // Only game objects and their components are searched. Loaded assets such as materials
            // or textures, which Unity's call includes, never appear here.
            return Engine.Objects.Where(g => g.Alive).SelectMany(g => new Object[] { g }.Concat(g._Components.Where(c => c.Alive))).OfType<T>().ToArray();
        }
    }

    /// <summary>The engine's JSON serializer: public and [SerializeField] fields, nested [Serializable] classes, arrays and lists.</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            // For a type derived from UnityEngine.Object this gives null, because Read returns
            // null for such types. Unity's FromJson throws for MonoBehaviour and ScriptableObject
            // types.
            return (T)Read(JsonMapper.ToObject(json), typeof(T));
        }

        internal static void Overwrite(string json, object target)
        {
            Fill(JsonMapper.ToObject(json), target);
        }

        static void Fill(JsonData data, object target)
        {
            if (data == null || !data.IsObject) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (data.ContainsKey(f.Name)) f.SetValue(target, Read(data[f.Name], f.FieldType));
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Placeholders.IsSerialized(f)) yield return f;
                }
            }
        }

        static object Read(JsonData d, Type type)
        {
            if (d == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return d.IsString ? (string)d : d.ToString();
            if (type == typeof(int)) return (int)Number(d);
            if (type == typeof(long)) return (long)Number(d);
            if (type == typeof(float)) return (float)Number(d);
            if (type == typeof(double)) return Number(d);
            if (type == typeof(bool)) return d.IsBoolean ? (bool)d : Number(d) != 0;
            if (type.IsEnum) return d.IsString ? Enum.Parse(type, (string)d) : Enum.ToObject(type, (int)Number(d));
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                int n = d.IsArray ? d.Count : 0;
                Array a = Array.CreateInstance(element, n);
                for (int i = 0; i < n; i++) a.SetValue(Read(d[i], element), i);
                if (type.IsArray) return a;
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object o in a) list.Add(o);
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type)) return null;
            object result = Activator.CreateInstance(type, true);
            Fill(d, result);
            return result;
        }

        static double Number(JsonData d)
        {
            if (d.IsInt) return (int)d;
            if (d.IsLong) return (long)d;
            if (d.IsDouble) return (double)d;
            if (d.IsString)
            {
                double v;
                return double.TryParse((string)d, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : 0;
            }
            return 0;
        }
    }
}
