// Stand-in for the host's part (the Unity player loading the program's scene): lays out the scene
// from the program's own classes, as the engine does when it loads one.
// - Roots: one object for each singleton class of the program (a static Instance / instance of its
//   own type), StateManager first, then one for each screen of the Screens table that is in the
//   build, then the EventSystem. Each object is named after its class.
// - Serialized fields left empty are filled as a loaded scene has them: a field typed as a root's
//   class gets that root; another component gets a child named after the field carrying it (a
//   program class is filled in its turn); a GameObject gets such a child; a [Serializable] class
//   gets an instance, filled too; strings, lists and arrays get empty ones; a PaletteColor gets a
//   palette reference picked by the field's name; a Button field is wired to the owner's handler
//   On<Field>[Clicked|Pressed] when there is one.
// - The Wiring table then sets, per class, the inspector values and listeners the jobs read; the
//   Screens table gives each screen its states (UiTransition fades or SetActive by StateListeners)
//   and the handlers the states start (StateListener.OnStateEnter).
// A later step adds its screens and Wire<T> calls in a partial file, in a static method Area<Name>(),
// or here: one line in Screens and, if needed, one Wire<T> in the static
// constructor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DORRATEC;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static VSBState;
using Object = UnityEngine.Object;

namespace Player
{
    public sealed partial class Scene
    {
        /// <summary>How a screen follows the states.</summary>
        enum Show { Always, Fade, Active, Popup }

        // The screens: class, how it shows in its states (Always: always there; Fade: a UiTransition
        // fades its CanvasGroup; Active: StateListeners activate it in its states and deactivate it
        // in the others; Popup: starts hidden), and the handlers that entering a state calls.
        static readonly List<(string type, Show show, VSBState[] states, (VSBState state, string method)[] handlers)> Screens = new List<(string, Show, VSBState[], (VSBState, string)[])>
        {
            ("UIWarningWindow", Show.Popup, null, null),
            ("UISaveEffects", Show.Always, null, null),
            ("LoadingScreenController", Show.Active, new[] { Init, InitializeRoomEdit3D, InitializeDrawingEditor }, null),
            ("UITabsManager", Show.Fade, new[] { RoomEdit3D, RoomEdit2D }, null),
            ("UIRoomTabsManager", Show.Fade, new[] { RoomEdit2D }, null),
            ("UIDownloadTabsManager", Show.Fade, new[] { RoomEdit3D }, null),
            ("UISettingsTabManager", Show.Fade, new[] { UserSettingsMenu }, null),
            ("UIExploreVsb", Show.Fade, new[] { ExploreVsbNavigation }, new[] { (ExploreVsbNavigation, "Init") }),
            ("UISpecSelectionManager", Show.Fade, new[] { SpecSelection, SpecSelectionMain }, new[] { (SpecSelection, "Init") }),
            ("UIUserSettingsManager", Show.Fade, new[] { UserSettingsMenu }, new[] { (UserSettingsMenu, "Init") }),
        };

        static readonly Dictionary<Type, Action<Scene, Component>> wiring = new Dictionary<Type, Action<Scene, Component>>();

        static void Wire<T>(Action<Scene, T> wire) where T : Component => wiring[typeof(T)] = (s, c) => wire(s, (T)c);

        // Inspector values and listeners per class, applied to each object of the class the scene
        // makes, after the generic filling.
        static Scene()
        {
            // Each area of the program adds its screens and wiring in a partial file of its own,
            // in a static method named Area<Name>.
            foreach (MethodInfo area in typeof(Scene).GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Where(m => m.Name.StartsWith("Area")))
                area.Invoke(null, null);
            Wire<StateManager>((s, m) =>
            {
                // One state per VSBState, Init first (the default), each entered from any state by its
                // trigger "<S>Trigger" or while its bool "is<S>" is true (StateChanger's names). The
                // scene's buttons change the state through a StateChanger.
                m.gameObject.AddComponent<StateChanger>();
                foreach (VSBState state in Enum.GetValues(typeof(VSBState)))
                {
                    var controller = ScriptableObject.CreateInstance<VSBStateController>();
                    controller.stateID = state;
                    m.animator.AddState(state.ToString(), new[] { controller });
                    m.animator.AddTransition(null, state.ToString(), state + "Trigger");
                    m.animator.AddTransition(null, state.ToString(), null, "is" + state);
                }
            });
            Wire<UITooltip>((s, t) =>
            {
                t.gameObject.AddComponent<HorizontalLayoutGroup>();
                var animator = t.gameObject.AddComponent<Animator>();
                animator.AddState("Shown");
                animator.AddState("FadeOut", null, "OnFadeOut", 0.25f);
                animator.AddTransition("Shown", "FadeOut", null, "FadeOut");
                animator.AddTransition("FadeOut", "Shown", null, "FadeOut", false);
            });
            Wire<UIWarningWindow>((s, w) =>
            {
                w.CancelButtonOffset = 120;
                var continueButton = s.Add<ButtonColorsOverrideAlpha>(s.Child(w.gameObject, "ContinueButton"));
                continueButton.GetComponent<Button>().onClick.AddPersistentListener(w, nameof(UIWarningWindow.OnContinueButtonClicked));
                s.Add<ButtonColorsOverrideAlpha>(w.CancelButton.gameObject);
            });
            Wire<UISaveEffects>((s, e) =>
            {
                e.saveImage.gameObject.AddComponent<Button>();
                e.endColor.color = new Color(0.18f, 0.62f, 0.36f);
                e.popup.alpha = 0f;
            });
            Wire<UITabsManager>((s, m) => s.Tabs(m, m.tabs, Enum.GetValues(typeof(UITabController.TabInfo.TabId))));
            Wire<UIRoomTabsManager>((s, m) => s.Tabs(m, m.tabs, Enum.GetValues(typeof(UIRoomTabController.TabInfo.TabId))));
            Wire<UIDownloadTabsManager>((s, m) => s.Tabs(m, m.tabs, Enum.GetValues(typeof(UIDownloadTabController.TabInfo.TabId))));
            Wire<UISettingsTabManager>((s, m) => s.Tabs(m, m.tabs, new[] { 0, 1, 2 }));
        }

        const int MaxDepth = 4;
        static readonly Assembly program = typeof(StateManager).Assembly;
        readonly Dictionary<string, GameObject> roots = new Dictionary<string, GameObject>();
        readonly Dictionary<Type, Component> rootComponents = new Dictionary<Type, Component>();

        /// <summary>Lays out the scene and activates it (Awake, OnEnable); Start runs in the first frame.</summary>
        public Scene()
        {
            var singletons = program.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetFields(BindingFlags.Public | BindingFlags.Static).Any(f => f.FieldType == t && f.Name.ToLowerInvariant() == "instance"))
                .OrderBy(t => t != typeof(StateManager)).ThenBy(t => t.Name);
            var screens = Screens.Select(s => (type: program.GetType(s.type) ?? program.GetType("DORRATEC." + s.type), s.show, s.states, s.handlers))
                .Where(s => s.type != null).ToList();
            var order = singletons.Concat(screens.Select(s => s.type)).Distinct().ToList();
            foreach (Type type in order)
            {
                var go = new GameObject(type.Name, typeof(RectTransform));
                go.SetActive(false);
                roots[type.Name] = go;
                rootComponents[type] = go.AddComponent(type);
            }
            foreach (Type type in order) Make(rootComponents[type], 0);
            foreach (var screen in screens) Lay(roots[screen.type.Name], screen.show, screen.states, screen.handlers);
            foreach (Type type in order)
            {
                var screen = screens.FirstOrDefault(s => s.type == type);
                if (screen.show != Show.Popup && (screen.show != Show.Active || screen.states.Contains(Init))) roots[type.Name].SetActive(true);
            }
            roots["EventSystem"] = new GameObject("EventSystem", typeof(EventSystem));
        }

        /// <summary>The object at "Root[/child/...]", active or not, or null.</summary>
        public GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            if (!roots.TryGetValue(parts[0], out GameObject root)) return null;
            Transform found = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
            return found == null ? null : found.gameObject;
        }

        /// <summary>The root component of a class (a singleton or a screen).</summary>
        public T Get<T>() where T : Component => (T)rootComponents[typeof(T)];

        void Lay(GameObject root, Show show, VSBState[] states, (VSBState state, string method)[] handlers)
        {
            if (show == Show.Fade)
            {
                var group = root.AddComponent<CanvasGroup>();
                group.alpha = states.Contains(Init) ? 1f : 0f;
                group.interactable = group.blocksRaycasts = group.alpha == 1f;
                var transition = root.AddComponent<UiTransition>();
                Set(transition, "State", states.ToList());
                Set(transition, "IncludeFade", group);
            }
            if (show == Show.Active)
            {
                Listen(root, states, root, "SetActive", true);
                Listen(root, ((VSBState[])Enum.GetValues(typeof(VSBState))).Except(states).ToArray(), root, "SetActive", false);
            }
            foreach (var (state, method) in handlers ?? new (VSBState, string)[0])
                Listen(root, new[] { state }, root.GetComponent(root.name), method, null);
        }

        static void Listen(GameObject on, VSBState[] states, Object target, string method, object argument)
        {
            var listener = on.AddComponent<StateListener>();
            listener.State = states.ToList();
            listener.OnStateEnter = new UnityEvent();
            listener.OnStateExit = new UnityEvent();
            listener.OnStateEnter.AddPersistentListener(target, method, argument);
        }

        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>Adds a program component to an object, filled and wired.</summary>
        T Add<T>(GameObject go) where T : Component
        {
            var component = go.AddComponent<T>();
            Make(component, 1);
            return component;
        }

        GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        void Make(Component component, int depth)
        {
            Fill(component, component.gameObject, depth);
            for (Type t = component.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                if (wiring.TryGetValue(t, out var wire)) wire(this, component);
        }

        void Fill(object target, GameObject owner, int depth)
        {
            foreach (FieldInfo field in Serialized(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (value is Object o ? o : value != null)
                {
                    if (Plain(type) && depth < MaxDepth) Fill(value, owner, depth + 1);
                    continue;
                }
                if (typeof(Component).IsAssignableFrom(type))
                {
                    value = (type.Assembly == program ? rootComponents.Values.FirstOrDefault(type.IsInstanceOfType) : null) ?? NewChild(owner, field.Name, type, depth);
                    if (value is Button button && target is Component handlerOwner) WireButton(button, handlerOwner, field.Name);
                }
                else if (type == typeof(GameObject)) value = Child(owner, field.Name);
                else if (type == typeof(string)) value = "";
                else if (type == typeof(PaletteColor)) value = Palette(field.Name);
                else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
                else if (Plain(type) && depth < MaxDepth)
                {
                    value = Activator.CreateInstance(type, true);
                    Fill(value, owner, depth + 1);
                }
                else continue;
                field.SetValue(target, value);
            }
        }

        Component NewChild(GameObject owner, string name, Type type, int depth)
        {
            if (type.IsAbstract) type = type.Assembly.GetTypes().First(t => !t.IsAbstract && type.IsAssignableFrom(t));
            GameObject child = Child(owner, name);
            Component component = child.GetComponent(type) ?? child.AddComponent(type);
            if (type.Assembly == program && depth < MaxDepth) Make(component, depth + 1);
            return component;
        }

        static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static bool Plain(Type type) => type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type)
            && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        /// <summary>The palette colour a reference of that name takes (the inspector values are not in the sources).</summary>
        static PaletteColor Palette(string field)
        {
            string name = field.ToLowerInvariant();
            (string, string) color = name.Contains("inactive") || name.Contains("nonh") || name.Contains("neutral") || name.Contains("disabled") ? ("neutral", "medium")
                : name.Contains("invalid") || name.Contains("flash") ? ("status", "error")
                : name.Contains("highlight") ? ("primary", "light")
                : name.Contains("pressed") ? ("primary", "dark")
                : ("primary", "main");
            return new PaletteColor { ColorCategory = color.Item1, ColorName = color.Item2 };
        }

        /// <summary>Wires a Button field (xButton, xBtn) to its owner's OnXButton, OnXButtonClicked or OnXButtonPressed.</summary>
        static void WireButton(Button button, Component owner, string field)
        {
            string name = "On" + (field.EndsWith("Btn") ? field.Substring(0, field.Length - 3) + "Button" : field);
            MethodInfo handler = owner.GetType().GetMethods().FirstOrDefault(m => m.GetParameters().Length == 0
                && new[] { name, name + "Clicked", name + "Pressed" }.Contains(m.Name, StringComparer.OrdinalIgnoreCase));
            if (handler != null) button.onClick.AddPersistentListener(owner, handler.Name);
        }

        /// <summary>
        /// One tab per id under the manager, named after the id: its controller (tabInfo with that
        /// id and a panel under "Panels", the rest filled by the generic rules), a Button that calls
        /// TabClicked, a ButtonColorsOverride and a tooltip naming the tab.
        /// </summary>
        void Tabs<T>(Component manager, List<T> tabs, IEnumerable ids) where T : Component
        {
            GameObject panels = Child(manager.gameObject, "Panels");
            foreach (object id in ids)
            {
                GameObject tab = Child(manager.gameObject, id.ToString());
                Add<ButtonColorsOverride>(tab);
                Add<UITooltipController>(tab).tooltipText = id.ToString();
                T controller = tab.AddComponent<T>();
                object info = Activator.CreateInstance(typeof(T).GetField("tabInfo").FieldType);
                Set(info, "tabId", id);
                Set(info, "tabPanel", Child(panels, id.ToString()).transform);
                Set(controller, "tabInfo", info);
                Make(controller, 1);
                tab.GetComponent<Button>().onClick.AddPersistentListener(controller, "TabClicked");
                tabs.Add(controller);
            }
        }
    }
}
