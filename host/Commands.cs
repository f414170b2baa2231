// The host's commands, as a player would act on a Unity screen: click, tap, drag, press, type, keys; after each, frames run and the screen is printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameHost
{
    public static class Commands
    {
        /// <summary>At most this many simulated seconds run after a command.</summary>
        public const float MaxRun = 60f;

        /// <summary>A fresh world with every scene registered, the named scene loaded and its first frames run.</summary>
        public static void Start(string scene)
        {
            // The order matters: the world is cleared first, the scene builders are then
            // registered so that LoadScene can find the named scene by name, and only after that
            // is the scene loaded. The MaxRun run gives its start-up code frames before the first
            // screen is printed.
            Engine.Reset();
            Scenes.RegisterAll();
            Engine.LoadScene(scene);
            Engine.Run(MaxRun);
        }

        /// <summary>Carries out one command line; returns the screen, or what went wrong.</summary>
        public static string Do(string line)
        {
            // Splitting with RemoveEmptyEntries collapses runs of spaces, so "click  Bet   1-2"
            // gives the name "Bet 1-2". A blank line gives no words and words[0] throws, so
            // callers must skip blank lines, as Program does.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string verb = words[0];
            // This is the single second word, used by the verbs whose argument cannot hold spaces
            // (drag, type, key, platform, load, wait); it is "" when absent.
            string name = words.Length > 1 ? words[1] : "";
            // A name that ends the command may hold spaces ("click Bet 1-2").
            string spaced = string.Join(" ", words.Skip(1));
            // "click NAME SECONDS" and "drag NAME X Y SECONDS" run only that long, so the player can act again mid-way
            // (stop spinning reels) or read a result before it is cleared.
            float seconds = -1;
            // A trailing number counts as seconds only when no active object is named by the whole
            // rest of the line. Example: "click Spin 1.5" with no object "Spin 1.5" clicks Spin
            // and waits 1.5 s, but if an object named "Stop 2" exists, "click Stop 2" clicks that
            // object and runs the full MaxRun.
            if (verb == "click" && words.Length > 2 && Find<Selectable>(spaced) == null
                && float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float given))
            {
                seconds = given;
                spaced = string.Join(" ", words.Skip(1).Take(words.Length - 2));
            }
            // A drag line is "drag NAME X Y [SECONDS]", so words[4] is the optional fifth word; a
            // non-number there throws from Number.
            if (verb == "drag" && words.Length > 4)
            {
                seconds = Number(words[4]);
            }
            string problem = null;
            switch (verb)
            {
                case "click": problem = Click(spaced); break;
                case "tap": problem = Tap(spaced); break;
                // Drag needs at least four words; with fewer, words[2] or words[3] is out of
                // range.
                case "drag": problem = Drag(name, Number(words[2]), Number(words[3])); break;
                case "press": problem = Pointer(spaced, true); break;
                case "release": problem = Pointer(spaced, false); break;
                // The text is every word after the name joined by single spaces, so repeated
                // spaces in the typed text collapse, and "type Field" with no text sets "".
                case "type": problem = Type(name, string.Join(" ", words.Skip(2))); break;
                // Enum.Parse here is case-sensitive and throws on an unknown name; the exception
                // leaves Do uncaught.
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), name)); break;
                case "platform": Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), name); break;
                case "load": Application.LoadLevelAsync(name); break;
                // wait and screen return straight away, skipping the problem check and the MaxRun
                // run below; wait runs exactly the given seconds.
                case "wait": Engine.Wait(Number(name)); return Screen();
                case "screen": return Screen();
                default: return "unknown command: " + verb;
            }
            // Each helper reports its problem before changing anything, and no frames run on
            // failure, so a failed command leaves the world as it was.
            if (problem != null)
            {
                return problem;
            }
            // seconds stays -1 unless a count was parsed, and a given negative count such as
            // "click Spin -2" also stays below zero. In that case the name is still cut to "Spin"
            // but the full MaxRun runs; "click Spin 0" runs no time at all.
            if (seconds >= 0)
            {
                Engine.Wait(seconds);
                return Screen();
            }
            Engine.Run(MaxRun);
            return Screen();
        }

        private static float Number(string s)
        {
            // The invariant culture makes "1.5" parse the same under any machine locale; text that
            // is not a number throws FormatException.
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>The active object of that name (or path ending), preferring one that has a T.</summary>
        public static GameObject Find<T>(string name)
        {
            // A match is by exact name or by a path suffix such as "Dialog/Ok", so objects sharing
            // a name can be told apart by a parent. Among the matches, the first carrying a T
            // wins, else the first match, else null.
            List<GameObject> found = Engine.SceneObjects(false).Where(g => Named(g, name)).ToList();
            return found.FirstOrDefault(g => g.GetComponent<T>() != null) ?? found.FirstOrDefault();
        }

        private static bool Named(GameObject g, string name)
        {
            string path = g.name;
            // The loop builds the path from the root down, e.g. "Canvas/Dialog/Ok". That path
            // matches "Ok" and "Dialog/Ok", but not the whole "Canvas/Dialog/Ok", because the
            // suffix must follow a slash.
            for (Transform t = g.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return g.name == name || path.EndsWith("/" + name);
        }

        private static bool EventSystemOn()
        {
            // Click and UI drags are refused while no active object carries an EventSystem, so an
            // inactive EventSystem object blocks them.
            return Engine.SceneObjects(false).Any(g => g.GetComponent<EventSystem>() != null);
        }

        public static string Click(string name)
        {
            // Preferring a Selectable keeps a same-named label from hiding the button.
            GameObject go = Find<Selectable>(name);
            if (go == null)
            {
                return "no active object named " + name;
            }
            Selectable s = go.GetComponent<Selectable>();
            // This refuses disabled or non-interactable controls; Screen lists the latter in
            // parentheses.
            if (s == null || !s.interactable || !s.enabled)
            {
                return name + " is not an interactable button or toggle";
            }
            if (!EventSystemOn())
            {
                return "the screen takes no clicks now (the event system is off)";
            }
            if (s is Toggle toggle)
            {
                // A toggle is switched only by setting isOn; no pointer events are sent to it.
                toggle.isOn = !toggle.isOn;
            }
            else if (s is Button button)
            {
                // A click is a press and a release on the button, then its onClick, as in Unity.
                PointerEventData data = new PointerEventData(null);
                // The handlers are looked up only on the clicked object itself, and the press and
                // release reach them before onClick. The event data has no event system and no
                // position.
                go.GetComponent<IPointerDownHandler>()?.OnPointerDown(data);
                go.GetComponent<IPointerUpHandler>()?.OnPointerUp(data);
                button.onClick.Invoke();
            }
            return null;
        }

        private static Vector3 ScreenPoint(GameObject go)
        {
            Camera cam = Camera.main;
            // Without a main camera, the world position is used as the screen position as it
            // stands.
            return cam == null ? go.transform.position : cam.WorldToScreenPoint(go.transform.position);
        }

        public static string Tap(string name)
        {
            // Preferring an object with a script matters because the mouse messages below are
            // delivered to scripts.
            GameObject go = Find<MonoBehaviour>(name);
            if (go == null)
            {
                return "no active object named " + name;
            }
            if (!Touchable(go))
            {
                return name + " has no enabled collider to tap";
            }
            // The mouse is placed over the object before any message, so scripts reading
            // Input.mousePosition in OnMouseDown see that point.
            Input.mousePosition = ScreenPoint(go);
            // The collider check is made on the named object, but the messages go to its rigid
            // body's object when it has one.
            go = MouseTarget(go);
            Engine.Send(go, "OnMouseDown", null);
            // One frame runs between press and release, so code that runs per frame sees the press
            // held for one frame.
            Engine.Frame();
            // OnMouseUpAsButton comes before OnMouseUp, because the release is over the same
            // object as the press.
            Engine.Send(go, "OnMouseUpAsButton", null);
            Engine.Send(go, "OnMouseUp", null);
            return null;
        }

        /// <summary>As in Unity, the mouse messages for a collider that belongs to a rigid body go to the body's object.</summary>
        private static GameObject MouseTarget(GameObject go)
        {
            // Only 3D colliders are checked here. The first enabled collider decides: if it has no
            // attached body, the named object is kept, even when a later collider has a body.
            Rigidbody body = go.GetComponents<Collider>().Where(c => c.enabled).Select(c => c.attachedRigidbody).FirstOrDefault();
            return body != null ? body.gameObject : go;
        }

        /// <summary>Unity sends mouse messages only to an object whose collider is enabled.</summary>
        private static bool Touchable(GameObject go)
        {
            // Either an enabled 3D or an enabled 2D collider is enough.
            return go.GetComponents<Collider>().Any(c => c.enabled) || go.GetComponents<Collider2D>().Any(c => c.enabled);
        }

        public static string Drag(string name, float x, float y)
        {
            GameObject go = Find<MonoBehaviour>(name);
            if (go == null)
            {
                return "no active object named " + name;
            }
            // The start is the object's own screen point; x and y are screen coordinates, with z
            // set to 0.
            Vector3 start = ScreenPoint(go);
            Vector3 end = new Vector3(x, y, 0);
            const int steps = 10;
            // An object with an IBeginDragHandler takes the UI path with drag events. Any other
            // object needs a collider and is moved with mouse messages.
            IBeginDragHandler begin = go.GetComponent<IBeginDragHandler>();
            if (begin != null)
            {
                if (!EventSystemOn())
                {
                    return "the screen takes no drags now (the event system is off)";
                }
                begin.OnBeginDrag(new PointerEventData(null) { position = new Vector2(start.x, start.y) });
                for (int i = 1; i <= steps; i++)
                {
                    // Step i puts the point i/10 of the way along the line. For example, from
                    // (100,50) to (300,50) the points are 120, 140, … 300, so the last OnDrag
                    // lands exactly on the end.
                    Vector3 p = start + (end - start) * ((float)i / steps);
                    go.GetComponent<IDragHandler>()?.OnDrag(new PointerEventData(null) { position = new Vector2(p.x, p.y) });
                    Engine.Frame();
                }
                // No frame runs after the end event here; Do runs frames afterwards.
                go.GetComponent<IEndDragHandler>()?.OnEndDrag(new PointerEventData(null) { position = new Vector2(end.x, end.y) });
                return null;
            }
            if (!Touchable(go))
            {
                return name + " has no enabled collider to drag";
            }
            // The mouse path is: press at the start, then ten rounds of frame, move and
            // OnMouseDrag, then a last frame and the release. The mouse is left at the end point.
            Input.mousePosition = start;
            go = MouseTarget(go);
            Engine.Send(go, "OnMouseDown", null);
            for (int i = 1; i <= steps; i++)
            {
                Engine.Frame();
                // The position is updated before OnMouseDrag, so the handler reads the new point.
                Input.mousePosition = start + (end - start) * ((float)i / steps);
                Engine.Send(go, "OnMouseDrag", null);
            }
            Engine.Frame();
            // Unlike Tap, a drag sends no OnMouseUpAsButton.
            Engine.Send(go, "OnMouseUp", null);
            return null;
        }

        public static string Pointer(string name, bool down)
        {
            // Press and release are separate commands, so a hold can span waits ("press X", "wait
            // 2", "release X"). Neither checks for an event system, and both look up a
            // pointer-down handler first, even for the release.
            GameObject go = Find<IPointerDownHandler>(name);
            if (go == null)
            {
                return "no active object named " + name;
            }
            Vector3 p = ScreenPoint(go);
            PointerEventData data = new PointerEventData(null) { position = new Vector2(p.x, p.y) };
            if (down)
            {
                go.GetComponent<IPointerDownHandler>()?.OnPointerDown(data);
            }
            else
            {
                go.GetComponent<IPointerUpHandler>()?.OnPointerUp(data);
            }
            return null;
        }

        public static string Type(string name, string text)
        {
            GameObject go = Find<InputField>(name);
            // Find can return a same-named object without an InputField, hence the second test.
            if (go == null || go.GetComponent<InputField>() == null)
            {
                return "no active input field named " + name;
            }
            // The text is assigned in one step; no keystrokes are sent.
            go.GetComponent<InputField>().text = text;
            return null;
        }

        /// <summary>Every active text by object name, then the active buttons and toggles.</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            // A header line comes first, then one line per object with text, in SceneObjects
            // order.
            sb.AppendLine("== " + Engine.SceneName + " ==");
            List<string> buttons = new List<string>();
            foreach (GameObject go in Engine.SceneObjects(false))
            {
                Text text = go.GetComponent<Text>();
                TMP_Text tmp = go.GetComponent<TMP_Text>();
                InputField input = go.GetComponent<InputField>();
                // An InputField's text wins over a Text or TMP_Text on the same object and is
                // shown whether or not the field is enabled; disabled Text and TMP_Text are
                // skipped.
                string value = input != null ? input.text : text != null && text.enabled ? text.text : tmp != null && tmp.enabled ? tmp.text : null;
                if (!string.IsNullOrEmpty(value))
                {
                    // Newlines become " / " so that each object stays on one screen line.
                    sb.AppendLine(go.name + ": " + value.Replace("\n", " / "));
                }
                Selectable s = go.GetComponent<Selectable>();
                if (s != null && s.enabled)
                {
                    // Toggles print as "Chip0[x]" or "Chip0[ ]", interactable controls by name,
                    // non-interactable ones as "(Deal)"; disabled Selectables are left out.
                    buttons.Add(s is Toggle t ? go.name + (t.isOn ? "[x]" : "[ ]") : s.interactable ? go.name : "(" + go.name + ")");
                }
            }
            sb.Append("buttons: " + string.Join(", ", buttons));
            return sb.ToString();
        }
    }
}
