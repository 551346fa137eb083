// Stand-in for the Unity engine: objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        /// <summary>
        /// Here name is a plain property, so a component's name stays null unless it is set; in
        /// Unity a component's name is its GameObject's name.
        /// </summary>
        public string name { get; set; }

        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.destroyed;
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        //------------------------------------------------------------------------------

        // Clones a whole object tree; the clone is a root at the original's world position and
        // wakes at once when it is active.
        public static Object Instantiate(Object original)
        {
            // Only GameObjects can be cloned here: any other Object throws InvalidCastException,
            // while Unity also clones a component along with its GameObject.
            GameObject source = (GameObject)original;
            GameObject clone = source.Clone();
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = source.transform.position;
            Engine.Wake(clone);
            return clone;
        }

        //------------------------------------------------------------------------------

        // The object and its children go at the end of the frame.
        public static void Destroy(Object obj)
        {
            // Destroying a component throws InvalidCastException in this stub; Unity removes just
            // that component.
            Engine.Destroy((GameObject)obj);
        }
    }

    //------------------------------------------------------------------------------

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        //------------------------------------------------------------------------------

        public void SetActive(bool value)
        {
            active = value;
            Engine.Wake(this);
        }

        //------------------------------------------------------------------------------

        public T AddComponent<T>() where T : Component
        {
            T comp = (T)Activator.CreateInstance(typeof(T), true);
            Attach(comp);
            Engine.Wake(this);
            return comp;
        }

        internal void Attach(Component comp)
        {
            comp.gameObject = this;
            components.Add(comp);
            Engine.Register(comp);
        }

        //------------------------------------------------------------------------------

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        //------------------------------------------------------------------------------

        // Components of the active objects of the tree, this one included.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (activeInHierarchy)
            {
                Collect(found);
            }
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.Collect(found);
                }
            }
        }

        //------------------------------------------------------------------------------

        // Copies the tree: the engine's components with their state, scripts with their public fields.
        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name);
            copy.active = active;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (Component comp in components.Skip(1))
            {
                Component compCopy;
                if (comp.GetType().Assembly == typeof(Component).Assembly)
                {
                    compCopy = comp.Copy();
                }
                else
                {
                    compCopy = (Component)Activator.CreateInstance(comp.GetType(), true);
                    foreach (FieldInfo field in comp.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    {
                        // Public fields are copied as they are, so a field that refers to an
                        // object inside the cloned tree still points at the original, whereas
                        // Unity remaps such references to the clone and also copies serialized
                        // private fields.
                        field.SetValue(compCopy, field.GetValue(comp));
                    }
                }
                compCopy.awoken = compCopy.started = false;
                copy.Attach(compCopy);
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Clone().transform.Attach(copy.transform);
            }
            return copy;
        }
    }

    //------------------------------------------------------------------------------

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    //------------------------------------------------------------------------------

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    //------------------------------------------------------------------------------

    public class MonoBehaviour : Behaviour
    {
        class Routine
        {
            public string name;
            public IEnumerator body;
            public float resumeAt;
        }

        readonly List<Routine> routines = new List<Routine>();

        // Runs the named method's first step now, the rest from the frame loop.
        public void StartCoroutine(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Routine routine = new Routine { name = methodName, body = (IEnumerator)method.Invoke(this, null) };
            routines.Add(routine);
            Step(routine);
        }

        //------------------------------------------------------------------------------

        // Stops every coroutine of that name on this behaviour.
        public void StopCoroutine(string methodName)
        {
            routines.RemoveAll(r => r.name == methodName);
        }

        //------------------------------------------------------------------------------

        internal void RunCoroutines()
        {
            foreach (Routine routine in routines.ToArray())
            {
                if (routines.Contains(routine) && Time.time >= routine.resumeAt)
                {
                    Step(routine);
                }
            }
        }

        void Step(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
            }
            else
            {
                WaitForSeconds wait = routine.body.Current as WaitForSeconds;
                routine.resumeAt = Time.time + (wait == null ? 0 : wait.seconds);
            }
        }
    }

    //------------------------------------------------------------------------------

    // Waits game time: it does not pass while timeScale is 0.
    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
