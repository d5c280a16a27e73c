using System;
using System.Collections.Generic;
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
            foreach (var (field, value) in InitialStatics.Value)
            {
                field.SetValue(null, value);
            }
            foreach (object collection in StaticCollections.Value)
            {
                collection.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(collection, null);
            }
        }

        static IEnumerable<FieldInfo> Statics() =>
            typeof(Assets.Scripts.Player).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral);

        /// <summary>The scripts' static fields as a fresh run starts with them.</summary>
        static readonly Lazy<(FieldInfo, object)[]> InitialStatics = new Lazy<(FieldInfo, object)[]>(() =>
            Statics().Where(f => !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray());

        /// <summary>Static collections (registries of live objects) that a fresh run starts empty.</summary>
        static readonly Lazy<object[]> StaticCollections = new Lazy<object[]>(() =>
            Statics().Where(f => f.IsInitOnly).Select(f => f.GetValue(null))
                .Where(v => v != null && v.GetType().GetMethod("Clear", Type.EmptyTypes) != null).ToArray());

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
