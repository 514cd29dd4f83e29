// Stand-in for the device and its services, which are hosts and not rebuilt here:
// - AndroidJavaClass/AndroidJavaObject and AndroidJNI stand for the Android activity and its
//   plug-ins (ads, banner, sticker maker, billing): each call is recorded in AndroidJavaObject.Calls
//   (class, method, arguments) for a test to read. A plug-in with a stand-in of its own
//   (AndroidJavaObject.Plugins: billing, notifications) is told of its objects and calls and answers
//   as its Java side would; Java's own arrays (java.lang.reflect.Array) hold their elements.
// - Social (Game Center) is a sign-in service: the local user is not signed in, and Authenticate
//   answers false, unless a test's own call to GameCenterStandIn.SignIn has signed it in.
// - Analytics records its events in Analytics.Events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>One recorded call to the Android side.</summary>
    public sealed class AndroidCall
    {
        public string ClassName;
        public string Method;
        public object[] Arguments;

        public override string ToString() { return ClassName + "." + Method + "(" + string.Join(", ", Arguments.Select(a => a == null ? "null" : a.ToString())) + ")"; }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Every call made to the Android side since the last reset, in order.</summary>
        public static readonly List<AndroidCall> Calls = new List<AndroidCall>();

        static readonly List<object> _Handles = new List<object> { null };

        static AndroidJavaObject()
        {
            Engine.Resetting += delegate { Calls.Clear(); };
        }

        /// <summary>
        /// The plug-ins whose stand-ins answer, by Java class name: each is told of a new object
        /// ("&lt;init&gt;") and of each call, and gives the call's answer (null for none).
        /// </summary>
        internal static readonly Dictionary<string, Func<AndroidJavaObject, string, object[], object>> Plugins = new Dictionary<string, Func<AndroidJavaObject, string, object[], object>>
        {
            { "java.lang.reflect.Array", JavaArray },
            { BillingStandIn.ClassName, BillingStandIn.Answer },
            { NotificationStandIn.ClassName, NotificationStandIn.Answer },
        };

        internal readonly string ClassName;
        internal readonly object[] ConstructorArguments;
        /// <summary>A Java array's elements.</summary>
        internal object[] Elements;
        readonly IntPtr _Handle;

        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
            ConstructorArguments = args;
            _Handle = Handle(this);
            Ask("<init>", args);
        }

        object Ask(string method, object[] args)
        {
            Func<AndroidJavaObject, string, object[], object> plugin;
            return Plugins.TryGetValue(ClassName, out plugin) ? plugin(this, method, args ?? new object[0]) : null;
        }

        /// <summary>java.lang.reflect.Array: newInstance(class, length) makes an array, set(array, index, value) fills it.</summary>
        static object JavaArray(AndroidJavaObject arrays, string method, object[] args)
        {
            if (method == "newInstance") return new AndroidJavaObject("[" + ((AndroidJavaObject)args[0]).ClassName) { Elements = new object[(int)args[1]] };
            if (method == "set") ((AndroidJavaObject)args[0]).Elements[(int)args[1]] = args[2];
            return null;
        }

        internal static IntPtr Handle(object o)
        {
            _Handles.Add(o);
            return (IntPtr)(_Handles.Count - 1);
        }

        internal static object Resolve(IntPtr handle)
        {
            int i = (int)handle;
            return i > 0 && i < _Handles.Count ? _Handles[i] : null;
        }

        internal static void Record(string className, string method, object[] args)
        {
            Calls.Add(new AndroidCall { ClassName = className, Method = method, Arguments = args ?? new object[0] });
        }

        public void Call(string methodName, params object[] args) { Record(ClassName, methodName, args); Ask(methodName, args); }

        public void CallStatic(string methodName, params object[] args) { Record(ClassName, methodName, args); Ask(methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Record(ClassName, methodName, args);
            object answer = Ask(methodName, args);
            return answer is T ? (T)answer : Answer<T>(ClassName + "." + methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(ClassName + "." + fieldName);
        }

        /// <summary>Where no stand-in answers: an object is a new handle named for what was asked, a value its default.</summary>
        static T Answer<T>(string what)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(what);
            return default(T);
        }

        public IntPtr GetRawClass() { return _Handle; }
        public IntPtr GetRawObject() { return _Handle; }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public struct jvalue
    {
        public float f;
        public int i;
        public IntPtr l;
    }

    public static class AndroidJNI
    {
        public static IntPtr NewStringUTF(string bytes) { return AndroidJavaObject.Handle(bytes); }

        /// <summary>Recorded with the method's name and the arguments' values (strings and arrays taken from their handles).</summary>
        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            AndroidJavaObject target = AndroidJavaObject.Resolve(obj) as AndroidJavaObject;
            object[] values = args.Select(a => a.l != IntPtr.Zero ? AndroidJavaObject.Resolve(a.l) : (a.i != 0 ? (object)a.i : a.f)).ToArray();
            AndroidJavaObject.Record(target == null ? null : target.ClassName, (string)AndroidJavaObject.Resolve(methodID), values);
            return null;
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr ConvertToJNIArray(Array array) { return AndroidJavaObject.Handle(array); }
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName) { return AndroidJavaObject.Handle(methodName); }
    }

    public static class Social
    {
        public static ILocalUser localUser { get { return GameCenterStandIn.User; } }

        public static ILeaderboard CreateLeaderboard() { return new GameCenterStandIn.Leaderboard(); }

        public static void ShowLeaderboardUI() { GameCenterStandIn.LeaderboardShown++; }
    }

    /// <summary>The sign-in service's stand-in: nobody is signed in unless a test calls SignIn.</summary>
    public static class GameCenterStandIn
    {
        internal static readonly LocalUser User = new LocalUser();
        internal static int LeaderboardShown;
        static bool _Accepts;
        static long _Score;

        static GameCenterStandIn()
        {
            Engine.Resetting += delegate
            {
                User._Authenticated = false;
                _Accepts = false;
                _Score = 0;
                LeaderboardShown = 0;
            };
        }

        /// <summary>A test's own call: the next Authenticate succeeds, and the leaderboard holds this score for the player.</summary>
        public static void SignIn(long leaderboardScore)
        {
            _Accepts = true;
            _Score = leaderboardScore;
        }

        public static int TimesLeaderboardShown { get { return LeaderboardShown; } }

        internal sealed class LocalUser : ILocalUser
        {
            internal bool _Authenticated;

            public bool authenticated { get { return _Authenticated; } }
            public string id { get { return _Authenticated ? "local-player" : "0"; } }

            public void Authenticate(Action<bool> callback)
            {
                _Authenticated = _Accepts;
                callback(_Authenticated);
            }
        }

        internal sealed class Score : IScore
        {
            public long value { get; internal set; }
            public string formattedValue { get { return value.ToString(); } }
        }

        internal sealed class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public IScore localUserScore { get; private set; }

            public void LoadScores(Action<bool> callback)
            {
                if (!User._Authenticated) { callback(false); return; }
                localUserScore = new Score { value = _Score };
                callback(true);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IScore
    {
        long value { get; }
        string formattedValue { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        void LoadScores(Action<bool> callback);
        IScore localUserScore { get; }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    internal static class GameCenterPlatform { }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>Every event sent since the last reset: its name and its data.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        static Analytics()
        {
            Engine.Resetting += delegate { Events.Clear(); };
        }

        public static void CustomEvent(string customEventName)
        {
            CustomEvent(customEventName, new Dictionary<string, object>());
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
        }

        public static void Transaction(string productId, decimal amount, string currency)
        {
            CustomEvent("Transaction", new Dictionary<string, object> { { "productId", productId }, { "amount", amount }, { "currency", currency } });
        }
    }
}

namespace UnityEngine.Assertions
{
    internal static class Assert { }
}
