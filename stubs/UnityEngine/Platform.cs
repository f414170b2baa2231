// Stand-in for Unity's Time, Input, Screen, Application, Debug and the WWW/WWWForm web requests (real HTTP with HttpClient).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time
        {
            get { return frameCount * Engine.Step; }
        }

        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return time; }
        }

        internal static void Advance()
        {
            deltaTime = Engine.Step;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = 0;
            frameCount = 0;
        }
    }

    public enum KeyCode { None, Escape, Return, Space }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>Input as the host sets it: mouse position and buttons, touches, and keys down for one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static readonly List<Touch> touches = new List<Touch>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        /// <summary>Host: the key is down during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
        }

        internal static void Reset()
        {
            mousePosition = new Vector3(0, 0, 0);
            touches.Clear();
            keysDown.Clear();
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public static class Application
    {
        /// <summary>A host setting: a desktop player unless the host says otherwise.</summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static AsyncOperation LoadLevelAsync(string name)
        {
            bool known = Engine.RequestLoad(name);
            return known ? new AsyncOperation() : null;
        }

        public static bool CanStreamedLevelBeLoaded(string name)
        {
            return SceneManagement.SceneManager.builders.ContainsKey(name);
        }
    }

    public static class Debug
    {
        /// <summary>Where log lines go; the host writes them to standard error.</summary>
        public static Action<string> Sink = line => Console.Error.WriteLine(line);

        public static void Log(object message)
        {
            Sink(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            Sink("Error: " + message);
        }

        public static void LogException(Exception e)
        {
            Sink("Exception: " + e);
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    /// <summary>A web request: the form is posted (urlencoded) when it is made; it is done once the reply is read.</summary>
    public class WWW : YieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        public string text = "";
        public string error;
        public bool isDone;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                // A connection for each request, so that none is kept to a server that has since stopped.
                request.Headers.ConnectionClose = true;
                if (form != null)
                {
                    request.Content = new FormUrlEncodedContent(form.fields);
                }
                HttpResponseMessage response = client.Send(request);
                text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
            isDone = true;
        }

        public void Dispose()
        {
        }
    }
}
