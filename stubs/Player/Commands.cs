// Stand-in for the host's input (the player's window, mouse and keyboard): typed commands, one a line,
// run on the scene. After each command the frames run until pending async work has settled.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public sealed partial class Scene
    {
        public const string Help =
            "call Object[/path].Method [args]   call a public handler (args: text, numbers, true/false, enum names, object paths, null)\n" +
            "type Object/path text              type into an input field (its value-changed and end-edit listeners fire)\n" +
            "click Object/path                  click a button, toggle or other clickable object\n" +
            "mouse x y [Object/path]            move the mouse, over that object (pointer enter/exit) or over none\n" +
            "press left|right, release left|right   mouse buttons; a left press on the hovered object is its pointer\n" +
            "                                   down, mouse moves then drag it, the release ends the drag or, without one,\n" +
            "                                   clicks it\n" +
            "wait seconds                       run the frames for that game time, then until async work settles\n" +
            "show Object[/path]                 print the object and what is under it\n" +
            "state                              print the current VSBState\n" +
            "quit                               end the session";

        GameObject hovered;
        // The object a left press went down on, and whether the mouse has moved since (a drag).
        GameObject pressed;
        bool dragging;

        /// <summary>Runs commands (one a line) and returns what they printed.</summary>
        public string Do(string commands)
        {
            var output = new StringWriter();
            foreach (string line in commands.Split('\n')) Do(line.Trim(), output);
            return output.ToString();
        }

        /// <summary>Runs one command; false for quit.</summary>
        public bool Do(string line, TextWriter output)
        {
            List<string> words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
            if (words.Count == 0 || words[0].StartsWith("#")) return true;
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "call": Call(words[1], words.Skip(2).ToList(), output); break;
                    case "type":
                        var field = Object(words[1]).GetComponent<TMP_InputField>() ?? throw new ArgumentException(words[1] + " is no input field");
                        string text = line.Substring(line.IndexOf(words[1]) + words[1].Length).Trim().Trim('"');
                        Logged(() => field.text = text);
                        Logged(() => field.onEndEdit.Invoke(field.text));
                        break;
                    case "click":
                        var target = Object(words[1]);
                        var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
                        // The click command sends only the click, with no pointer down or up
                        // before it, and only to the handlers on the named object itself; in Unity
                        // a click always follows a press and release, and the EventSystem looks
                        // for the handler on the object or its nearest parent that has one.
                        foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>()) Logged(() => handler.OnPointerClick(data));
                        break;
                    case "mouse":
                        // The object under the mouse is the one named in the command, or none,
                        // rather than the one a raycast from the position finds, as Unity's
                        // EventSystem does.
                        var over = words.Count > 3 ? Object(words[3]) : null;
                        Input.SetMousePosition(new Vector3(Number(words[1]), Number(words[2]), 0f));
                        Drag();
                        Hover(over);
                        break;
                    case "press": Input.PressMouse(words[1] == "right" ? 1 : 0); Press(words[1] != "right", true); break;
                    case "release": Input.ReleaseMouse(words[1] == "right" ? 1 : 0); Press(words[1] != "right", false); break;
                    case "wait":
                        float end = Time.time + Number(words[1]);
                        while (Time.time < end) EngineLoop.Frame();
                        break;
                    case "show": Print(Object(words[1]), 0, output); break;
                    case "state": output.WriteLine(StateManager.Instance.animator.currentStateName); break;
                    default: output.WriteLine("Unknown command. The commands:\n" + Help); return true;
                }
                EngineLoop.Settle();
            }
            catch (Exception e)
            {
                // The command's own fault (an unknown object, a bad argument); the program's
                // exceptions are logged where its code runs.
                output.WriteLine("! " + e.Message);
            }
            return true;
        }

        /// <summary>Runs the program's code behind an input: its exception is logged, as the engine logs one from a callback.</summary>
        static void Logged(Action code)
        {
            try { code(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); }
        }

        GameObject Object(string path) => Find(path) ?? throw new ArgumentException("No object " + path);

        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// The EventSystem's part in a left press: pointer down on the hovered object; on release,
        /// pointer up, then end of drag, or a click when the mouse is still over the object.
        /// </summary>
        void Press(bool left, bool down)
        {
            // A right button press or release sends no pointer events in this stub; Unity's
            // StandaloneInputModule sends pointer down, up and click for the right button as well.
            if (!left) return;
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            if (down)
            {
                pressed = hovered;
                dragging = false;
                // Handlers are looked up on the hovered object alone; Unity's EventSystem walks up
                // from the hovered object to the first parent with a pointer-down handler and
                // makes that the pressed object.
                if (pressed) foreach (IPointerDownHandler h in pressed.GetComponents<IPointerDownHandler>()) Logged(() => h.OnPointerDown(data));
                return;
            }
            if (!pressed) return;
            foreach (IPointerUpHandler h in pressed.GetComponents<IPointerUpHandler>()) Logged(() => h.OnPointerUp(data));
            if (dragging) foreach (IEndDragHandler h in pressed.GetComponents<IEndDragHandler>()) Logged(() => h.OnEndDrag(data));
            else if (pressed == hovered) foreach (IPointerClickHandler h in pressed.GetComponents<IPointerClickHandler>()) Logged(() => h.OnPointerClick(data));
            pressed = null;
        }

        /// <summary>Moving the mouse with the left button down on an object drags it (begin drag first).</summary>
        void Drag()
        {
            if (!pressed) return;
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            // Any mouse move with the button down begins a drag, however small; Unity's
            // EventSystem by default begins one only once the pointer has moved past its
            // pixelDragThreshold.
            if (!dragging) foreach (IBeginDragHandler h in pressed.GetComponents<IBeginDragHandler>()) Logged(() => h.OnBeginDrag(data));
            dragging = true;
            foreach (IDragHandler h in pressed.GetComponents<IDragHandler>()) Logged(() => h.OnDrag(data));
        }

        void Hover(GameObject over)
        {
            if (over == hovered) return;
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            if (hovered) foreach (IPointerExitHandler h in hovered.GetComponents<IPointerExitHandler>()) Logged(() => h.OnPointerExit(data));
            hovered = over;
            if (over) foreach (IPointerEnterHandler h in over.GetComponents<IPointerEnterHandler>()) Logged(() => h.OnPointerEnter(data));
            if (EventSystem.current) EventSystem.current.pointerOverGameObject = over != null;
        }

        void Call(string what, List<string> args, TextWriter output)
        {
            int dot = what.LastIndexOf('.');
            if (dot < 0) throw new ArgumentException("Write Object.Method");
            string name = what.Substring(dot + 1);
            var found = Object(what.Substring(0, dot)).GetComponents<Component>()
                .SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Select(m => (c, m)))
                .FirstOrDefault(x => x.m.Name == name && x.m.GetParameters().Count(p => !p.IsOptional) <= args.Count && x.m.GetParameters().Length >= args.Count);
            if (found.m == null) throw new MissingMethodException("No public " + name + " taking " + args.Count + " argument(s) on " + what.Substring(0, dot));
            ParameterInfo[] ps = found.m.GetParameters();
            object[] values = ps.Select((p, i) => i < args.Count ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            // The handler stands for the scene's wiring: its exception is the program's.
            Logged(() =>
            {
                object result = found.m.Invoke(found.c, values);
                if (result is Task task)
                {
                    while (!task.IsCompleted) { EngineLoop.Frame(); System.Threading.Thread.Sleep(1); }
                    task.GetAwaiter().GetResult();
                    result = task.GetType().IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
                }
                if (found.m.ReturnType != typeof(void) && found.m.ReturnType != typeof(Task)) output.WriteLine("= " + (result ?? "null"));
            });
        }

        object Convert(string text, Type type)
        {
            if (text == "null") return null;
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(GameObject)) return Object(text);
            if (typeof(Component).IsAssignableFrom(type)) return Object(text).GetComponent(type);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>A colour as #RRGGBBAA.</summary>
        public static string Hex(Color c) =>
            "#" + string.Concat(new[] { c.r, c.g, c.b, c.a }.Select(v => ((int)Math.Round(Mathf.Clamp01(v) * 255)).ToString("X2")));

        static void Print(GameObject go, int depth, TextWriter output)
        {
            var parts = new List<string> { new string(' ', depth * 2) + go.name + (go.activeSelf ? "" : " (inactive)") };
            foreach (Component c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case TMP_InputField f: parts.Add("[input \"" + f.text + "\"]"); break;
                    case TMP_Text t when !(t.transform.parent && t.transform.parent.GetComponent<TMP_InputField>()): parts.Add("\"" + t.text + "\""); break;
                    case Toggle t: parts.Add(t.isOn ? "[x]" : "[ ]"); break;
                    case Slider s: parts.Add("value=" + s.value.ToString(CultureInfo.InvariantCulture)); break;
                    case TMP_Dropdown d: parts.Add("[" + string.Join(" | ", d.options.Select((o, i) => (i == d.value ? "*" : "") + o.text)) + "]"); break;
                    case Button b: parts.Add(b.interactable ? "(button)" : "(button, disabled)"); break;
                    case Image i: parts.Add((i.enabled ? "" : "hidden ") + Hex(i.color)); break;
                    case CanvasGroup g: parts.Add("alpha=" + g.alpha.ToString("0.##", CultureInfo.InvariantCulture)); break;
                }
            }
            output.WriteLine(string.Join(" ", parts));
            foreach (Transform child in go.transform) Print(child.gameObject, depth + 1, output);
        }
    }
}
