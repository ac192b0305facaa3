// Stand-in for the Unity engine (not Unity's code): the object model, GameObject, components and Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) { return aNull && bNull; }
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return this == other as Object; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Engine.Clone(original, null, Quaternion.identity);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Engine.Clone(original, position, rotation);
		}
		public static void Destroy(Object obj) { Engine.Destroy(obj); }

		// Active objects only, as in Unity.
		public static T[] FindObjectsOfType<T>() where T : Object {
			return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
		}
		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			// Marks the root of a child object persistent, unlike Unity, where DontDestroyOnLoad
			// works only on root objects and components on them.
			go.transform.root.gameObject.persistent = true;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, isAsset, persistent;
		internal int order;
		string _tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			components.Add(new Transform { go = this });
			Engine.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public static GameObject Find(string name) {
			// Matches the whole name only, unlike Unity, where a name containing '/' is followed
			// as a path through the hierarchy.
			return Engine.objects.Find(o => o.name == name && o.activeInHierarchy);
		}
		public string tag {
			get { return _tag; }
			set {
				if (!Engine.tags.Contains(value)) { throw new ArgumentException("Tag: " + value + " is not defined."); }
				_tag = value;
			}
		}
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (active == value) { return; }
			active = value;
			Engine.ActiveChanged(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			if (type == typeof(RectTransform)) { return ToRectTransform(); }
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(required.type) == null) { AddComponent(required.type); }
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Engine.Awaken(c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T found) { return found; }
			}
			return default(T);
		}
		internal Component GetComponent(Type type) {
			return components.Find(c => type.IsInstanceOfType(c));
		}

		// A RectTransform takes the place of the plain Transform, as it does in Unity.
		RectTransform ToRectTransform() {
			Transform old = transform;
			if (old is RectTransform rect) { return rect; }
			rect = new RectTransform { go = this, localPosition = old.localPosition, localScale = old.localScale, rotation = old.rotation };
			components[0] = rect;
			rect.TakePlaceOf(old);
			return rect;
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }
		public static void print(object message) { Debug.Log(message); }
	}

	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done, endOfFrame;
		internal int readyFrame;
		internal double resumeAt;
		internal AsyncOperation operation;
		internal Coroutine waitFor;
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation = Quaternion.identity;
		[NonSerialized] Transform _parent;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Transform parent { get { return _parent; } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }

		// World position is the parent's position plus the local one (no rotation or scale).
		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		public void SetParent(Transform parent, bool worldPositionStays = true) {
			Vector3 world = position;
			if (_parent != null) { _parent.children.Remove(this); }
			_parent = parent;
			if (parent != null) { parent.children.Add(this); }
			if (worldPositionStays) { position = world; }
		}

		public Transform Find(string childName) {
			// Looks only at direct children by exact name, unlike Unity, whose Transform.Find also
			// follows '/' paths.
			return children.Find(c => c.name == childName);
		}

		/// <summary>
		/// A root object always reports 0 and SetSiblingIndex ignores it, unlike Unity, which
		/// orders root objects within the scene.
		/// </summary>
		public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }
		public void SetSiblingIndex(int index) {
			if (_parent == null) { return; }
			List<Transform> list = _parent.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		/// <summary>
		/// Euler angles are added and never wrapped, unlike Unity, which composes rotations and
		/// reports eulerAngles within 0 to 360.
		/// </summary>
		public void Rotate(float x, float y, float z) { rotation.euler += new Vector3(x, y, z); }

		internal void TakePlaceOf(Transform old) {
			_parent = old._parent;
			if (_parent != null) { _parent.children[_parent.children.IndexOf(old)] = this; }
			children = old.children;
			foreach (Transform c in children) { c._parent = this; }
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta = new Vector2(100, 100);
	}
}
