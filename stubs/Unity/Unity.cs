// Stand-in for the Unity engine: what the launcher's scripts call and what a host needs to play their scene.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class GameObject
    {
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;
    }

    public class Component
    {
        public GameObject gameObject { get; } = new GameObject();

        public void SendMessage(string methodName)
        {
            // Only a non-public instance method of the runtime type is called, and a missing one
            // is skipped silently; Unity's SendMessage also reaches public methods and logs an
            // error when nothing receives it.
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    // For the host: sets a serialized field as Unity's scene loader does.
    public static class SceneLoader
    {
        public static T SetField<T>(this T behaviour, string field, object value) where T : MonoBehaviour
        {
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(behaviour, value);
            return behaviour;
        }
    }

    public class MonoBehaviour : Component
    {
        // What the method throws goes to stderr, as Unity's console shows it.
        public void Invoke(string methodName, float time)
        {
            // The method runs later on a thread-pool thread, while Unity calls it on the main
            // thread.
            Task.Delay(TimeSpan.FromSeconds(time)).ContinueWith(_ =>
            {
                try
                {
                    SendMessage(methodName);
                }
                catch (TargetInvocationException ex)
                {
                    Console.Error.WriteLine(ex.InnerException);
                }
            });
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static ThreadPriority backgroundLoadingPriority { get; set; }

        // The stand-in runs on Linux; a test sets Android.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            Environment.ExitCode = exitCode;
            quitting?.Invoke();
        }
    }

    public enum RuntimePlatform
    {
        Android = 11,
        LinuxPlayer = 13
    }

    public enum ThreadPriority
    {
        High = 4
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction listeners;

        public void AddListener(UnityAction call) => listeners += call;

        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Slider : MonoBehaviour
    {
        public float value { get; set; }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI
    {
        public virtual string text { get; set; } = "";

        public void SetText(string format, float arg0) => text = string.Format(format, arg0);

        public void SetText(string format, float arg0, float arg1) =>
            text = string.Format(format, arg0, arg1);
    }
}
