using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Inked.Tests
{
    // Each test starts as a fresh run of the game: an empty world, a fresh clock, the game's
    // static fields as they are when it starts, and its own save folder.
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// Each test gets a save folder named by a new GUID under the temp path, so no test reads
        /// another's saves; Dispose deletes it.
        /// </summary>
        protected GameTest()
        {
            Engine.Reset();
            ResetGameStatics();
            Engine.persistentDataPath = Path.Combine(Path.GetTempPath(), "inked-tests", Guid.NewGuid().ToString("N"));
        }

        // The game's static fields as they were when the first test began, put back before each test.
        private static List<KeyValuePair<FieldInfo, object>> startStatics;

        private static void ResetGameStatics()
        {
            // The starting values are read only once, on the first test, and the same list is
            // restored before every later test.
            if (startStatics == null)
            {
                startStatics = new List<KeyValuePair<FieldInfo, object>>();
                foreach (Type type in typeof(Samuel).Assembly.GetTypes())
                {
                    // Static fields of open generic types cannot be read through reflection, so
                    // those types are skipped, as are types whose names contain "<".
                    if (type.IsGenericTypeDefinition || type.Name.Contains("<"))
                    {
                        continue;
                    }
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Const and readonly fields cannot be reassigned by a test, so only
                        // writable statics are saved.
                        if (!field.IsLiteral && !field.IsInitOnly)
                        {
                            startStatics.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null))));
                        }
                    }
                }
            }
            foreach (KeyValuePair<FieldInfo, object> start in startStatics)
            {
                // Copied again on each restore, so the saved value itself never reaches a test
                // that might change it.
                start.Key.SetValue(null, Copy(start.Value));
            }
        }

        // A fresh copy of a collection, so that what a test adds to it is not kept.
        private static object Copy(object value)
        {
            // The copy is one level deep: arrays and generic collections get a new container
            // holding the same elements. Any other object, and null, comes back as it is, so
            // changes made inside it are kept.
            if (value is Array array)
            {
                return array.Clone();
            }
            if (value is IEnumerable && !(value is string) && value.GetType().IsGenericType)
            {
                // Rebuilt through the type's constructor that takes a collection, as List<T> and
                // Dictionary<TKey,TValue> have; a type without such a constructor makes Activator
                // throw.
                return Activator.CreateInstance(value.GetType(), value);
            }
            return value;
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            // A test that never saved may leave no folder behind.
            if (Directory.Exists(Engine.persistentDataPath))
            {
                Directory.Delete(Engine.persistentDataPath, true);
            }
        }
    }
}
