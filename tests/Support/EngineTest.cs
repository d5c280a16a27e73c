using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Support
{
    /// <summary>
    /// Each test starts as a fresh run of the program would: an empty engine, empty settings, the
    /// scripts' static state back at its initial values, and a fixed random seed.
    /// </summary>
    public abstract class EngineTest
    {
        static EngineTest()
        {
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS",
                Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid() + ".tsv"));
        }

        protected EngineTest()
        {
            EngineHost.Reset();
            EngineHost.LogToConsole = false;
            PlayerPrefs.DeleteAll();
            UnityEngine.Random.InitState(12345);
            foreach (Type type in typeof(Assets.Scripts.Player).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                    }
                }
                type.TypeInitializer?.Invoke(null, null);
            }
        }

        /// <summary>An inactive object, so its components' fields can be set before Awake.</summary>
        protected static GameObject Inactive(string name, GameObject parent = null)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null)
            {
                go.transform.parent = parent.transform;
            }
            return go;
        }

        /// <summary>Adds a component and sets its serialized fields by name, as a scene would.</summary>
        protected static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            T component = go.AddComponent<T>();
            foreach (var (field, value) in fields)
            {
                EngineHost.SetField(component, field, value);
            }
            return component;
        }

        protected static AudioClip Clip(string name, float seconds = 1f) => World.Clip(name, seconds);

        protected static T Field<T>(object target, string field) => EngineHost.GetField<T>(target, field);

        /// <summary>No script threw and nothing logged an error.</summary>
        protected static void AssertClean()
        {
            Assert.Empty(EngineHost.Exceptions);
            Assert.DoesNotContain(EngineHost.Logs, l => l.StartsWith("Error"));
        }
    }
}
