// The host's scene kit: registers every [Scene] builder, gives builders short ways to make objects, and fills the object references a builder leaves unset with blank placeholders (the missing art).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>Marks a static method that builds the named scene.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class SceneAttribute : Attribute
    {
        public readonly string Name;

        public SceneAttribute(string name)
        {
            Name = name;
        }
    }

    public static class Scenes
    {
        public static void RegisterAll()
        {
            // Every public static method in the host's assembly is scanned. A method with two
            // [Scene] attributes registers two scene names that share one builder.
            foreach (MethodInfo m in typeof(Scenes).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public)))
            {
                foreach (SceneAttribute a in m.GetCustomAttributes<SceneAttribute>())
                {
                    // CreateDelegate throws for a marked method that is not parameterless and
                    // void.
                    Action build = (Action)Delegate.CreateDelegate(typeof(Action), m);
                    SceneManager.Register(a.Name, () =>
                    {
                        // The list is cleared first so that FillPlaceholders sees only the prefabs
                        // of the scene being built.
                        Kit.prefabs.Clear();
                        build();
                        // Filling runs after the builder, so only the references it left null get
                        // placeholders.
                        Kit.FillPlaceholders();
                    });
                }
            }
        }
    }

    public static class Kit
    {
        /// <summary>
        /// These are the prefabs made through Prefab during the current scene build; the list is
        /// shared and cleared by each registered builder.
        /// </summary>
        internal static readonly List<GameObject> prefabs = new List<GameObject>();

        /// <summary>A new object, under the parent if one is given.</summary>
        public static GameObject Obj(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // With worldPositionStays false, the child keeps its default local transform and
                // so sits at the parent's origin.
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        /// <summary>A new object with a component of type T.</summary>
        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Obj(name, parent).AddComponent<T>();
        }

        public static Text Label(string name, Transform parent, string text = "")
        {
            Text t = Add<Text>(name, parent);
            t.text = text;
            return t;
        }

        public static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            Button b = Add<Button>(name, parent);
            b.gameObject.AddComponent<Image>();
            // A null handler is allowed and leaves the button with no listener.
            if (onClick != null)
            {
                b.onClick.AddListener(onClick);
            }
            return b;
        }

        public static Toggle Toggle(string name, Transform parent, UnityEngine.Events.UnityAction<bool> onChange)
        {
            Toggle t = Add<Toggle>(name, parent);
            if (onChange != null)
            {
                t.onValueChanged.AddListener(onChange);
            }
            return t;
        }

        /// <summary>The scene's camera (orthographic, looking along +z) and its EventSystem object.</summary>
        public static GameObject CameraAndEvents(float z = -10)
        {
            GameObject cam = Obj("Main Camera");
            // The MainCamera tag is what lets Camera.main, used by Commands.ScreenPoint, find this
            // camera.
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            // The default z of -10 puts the camera ten units in front of the z = 0 plane the
            // scenes build on.
            cam.transform.position = new Vector3(0, 0, z);
            GameObject events = Obj("EventSystem");
            events.AddComponent<EventSystem>();
            // Only the EventSystem object is returned; the scenes hand it to their main script's
            // EventSystem field.
            return events;
        }

        /// <summary>A prefab: kept outside the scene, copied by Instantiate.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            GameObject go = Engine.Prefab(name, build);
            // Recording the prefab lets FillPlaceholders cover prefab hierarchies as well as the
            // scene.
            prefabs.Add(go);
            return go;
        }

        /// <summary>Blank sprites named name0, name1, ...</summary>
        public static Sprite[] Sprites(string name, int count)
        {
            // A count of 0 gives an empty array; Sprites("Chip", 5) gives Chip0 to Chip4. Clips
            // names its clips the same way.
            return Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToArray();
        }

        public static AudioClip[] Clips(string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => new AudioClip { name = name + i }).ToArray();
        }

        /// <summary>
        /// Every serialized field (public or [SerializeField], not [HideInInspector]) of the scripts in the scene and its prefabs:
        /// an unset object reference gets a blank placeholder (a child object named after the field, with the component the
        /// field asks for, or a blank asset); an unset array or list becomes empty and an unset string "", as Unity's serializer does.
        /// </summary>
        public static void FillPlaceholders()
        {
            Queue<Component> work = new Queue<Component>();
            // Inactive scene objects are included, and so is every object in each prefab
            // hierarchy, inactive ones too.
            foreach (GameObject go in Engine.SceneObjects(true).Concat(prefabs.SelectMany(p => p.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject))))
            {
                foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>())
                {
                    work.Enqueue(m);
                }
            }
            // The done set stops a component from being filled twice. Placeholder scripts are
            // added to the queue, so they are filled in turn, and chains of references get
            // placeholders too.
            HashSet<Component> done = new HashSet<Component>();
            while (work.Count > 0)
            {
                Component c = work.Dequeue();
                // Components from Unity's own assembly are skipped; only game scripts have their
                // fields filled.
                if (!done.Add(c) || c.GetType().Assembly == typeof(GameObject).Assembly)
                {
                    continue;
                }
                Fill(c, c, work, 0);
            }
        }

        private static void Fill(object target, Component owner, Queue<Component> work, int depth)
        {
            // The walk up the base types, with DeclaredOnly at each level, reaches private
            // serialized fields of base classes. It stops at MonoBehaviour for scripts, or at
            // object for nested plain classes.
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Static fields are never seen, because only instance fields are requested.
                    // Value-type fields are never null, so they are left as they are, and so is
                    // any field that is already set.
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsDefined(typeof(HideInInspector));
                    if (!serialized || f.GetValue(target) != null)
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    if (ft == typeof(string))
                    {
                        f.SetValue(target, "");
                    }
                    else if (ft.IsArray)
                    {
                        // An unset array gets a zero-length array of its element type.
                        f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (typeof(IList).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.IsInterface)
                    {
                        // A concrete list type such as List<T> is built empty by its parameterless
                        // constructor.
                        f.SetValue(target, Activator.CreateInstance(ft));
                    }
                    else if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
                    {
                        // A null from Placeholder leaves the field unset.
                        object placeholder = Placeholder(ft, f.Name, owner);
                        f.SetValue(target, placeholder);
                        if (placeholder is MonoBehaviour m)
                        {
                            work.Enqueue(m);
                        }
                    }
                    else if (ft.IsClass && ft.IsSerializable && depth < 3 && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object value = Activator.CreateInstance(ft);
                        Fill(value, owner, work, depth + 1);
                        f.SetValue(target, value);
                    }
                }
            }
        }

        private static object Placeholder(Type type, string name, Component owner)
        {
            if (type == typeof(GameObject))
            {
                // Placeholders become children of the script's object, so Find and the commands
                // can reach them by the field's name; for prefab scripts they sit inside the
                // prefab.
                return Obj(name, owner.transform);
            }
            if (type == typeof(Transform))
            {
                return Obj(name, owner.transform).transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                // An abstract component type cannot be added, so its field stays null.
                return type.IsAbstract ? null : Obj(name, owner.transform).AddComponent(type);
            }
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
            {
                return null;
            }
            // Other Unity object types, such as sprites, clips and materials, are made by their
            // parameterless constructor and named after the field.
            UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
    }
}
