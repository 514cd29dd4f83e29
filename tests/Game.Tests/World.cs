using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from a reset world with a data folder of its own, as a new launch of the
    /// game: the engine's world is reset and the game's static fields are as a fresh process has them.
    /// </summary>
    public abstract class World : IDisposable
    {
        protected readonly string DataPath;

        /// <summary>Each static field of the game's own types with its value at type initialization.</summary>
        static readonly List<KeyValuePair<FieldInfo, object>> Statics = Capture();

        protected World()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Relaunch();
            Engine.DataPath = DataPath;
        }

        /// <summary>Closes the game and starts it again: what it saved under the data folder stays.</summary>
        protected static void Relaunch()
        {
            Engine.Reset();
            foreach (KeyValuePair<FieldInfo, object> s in Statics) s.Key.SetValue(null, Copy(s.Value));
        }

        static List<KeyValuePair<FieldInfo, object>> Capture()
        {
            List<Type> types = typeof(MiniGame).Assembly.GetTypes()
                .Where(t => Placeholders.IsProjectType(t) && !t.ContainsGenericParameters && !t.Name.Contains('<')).ToList();
            // The closed generic bases (Singleton<GameSaveManager> …) hold statics of their own.
            types.AddRange(types.SelectMany(t => Bases(t)).Distinct().ToList());
            List<KeyValuePair<FieldInfo, object>> statics = new List<KeyValuePair<FieldInfo, object>>();
            foreach (Type t in types.Distinct())
            {
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly) statics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
                }
            }
            return statics;
        }

        static IEnumerable<Type> Bases(Type t)
        {
            for (Type b = t.BaseType; b != null; b = b.BaseType)
            {
                if (b.IsGenericType && Placeholders.IsProjectType(b)) yield return b;
            }
        }

        /// <summary>A collection is copied, so what one test adds to it does not reach the next.</summary>
        static object Copy(object value)
        {
            if (value is Array) return ((Array)value).Clone();
            if (value is ICollection && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
            return value;
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
