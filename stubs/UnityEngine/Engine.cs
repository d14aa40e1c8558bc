// Stand-in for the Unity engine's player loop, time, randomness, logging, Animator and the script
// attributes. Engine.Tick is the host's frame step; it is not a Unity API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>One frame: Start once, then FixedUpdate and Update on active, enabled behaviours, then the tweens.</summary>
        public static void Tick(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var phase in new[] { "Start", "FixedUpdate", "Update" })
                foreach (var behaviour in Object.All.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                {
                    if (!behaviour.enabled || !behaviour.gameObject.activeInHierarchy || !Object.All.Contains(behaviour.gameObject)) continue;
                    if (phase != "Start") Invoke(behaviour, phase);
                    else if (!behaviour.started) { behaviour.started = true; Invoke(behaviour, phase); }
                }
            DG.Tweening.DOTween.Step(deltaTime);
        }

        /// <summary>Forgets every object, tween and the clock, for a new scene.</summary>
        public static void Reset()
        {
            Object.All.Clear();
            Time.time = 0;
            DG.Tweening.DOTween.KillAll();
        }

        /// <summary>Calls the most derived method of that name, public or private, as Unity's messages do.</summary>
        internal static void Invoke(Component target, string name, object value = null)
        {
            int count = value == null ? 0 : 1;
            var key = (target.GetType(), name, count);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); method == null && type != null; type = type.BaseType)
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == count && !m.IsGenericMethod);
                methods[key] = method;
            }
            try { method?.Invoke(target, count == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float fixedDeltaTime => deltaTime;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>Plays no clips; remembers the state it was told to play.</summary>
    public class Animator : Behaviour
    {
        public string State { get; private set; }
        public void Play(string stateName) => State = stateName;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type[] Types { get; }
        public RequireComponent(params Type[] types) => Types = types;
    }
}
