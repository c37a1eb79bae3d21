// Stand-in of the engine (UnityEngine): a tree of objects with components and active flags, and the
// members that the patch and the stand-in game call. Nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using LitJson;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// A plain field that stays null until set; in Unity the engine fills dataPath and
		/// persistentDataPath and they are read-only.
		/// </summary>
		public static string dataPath;
		public static string persistentDataPath;
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj) { return JsonMapper.ToJson(obj); }
		public static T FromJson<T>(string json) { return JsonMapper.ToObject<T>(json); }
	}

	public class Object
	{
		public virtual string name { get; set; }
	}

	public class GameObject : Object
	{
		readonly List<Component> components = new List<Component>();
		public readonly Transform transform;
		public bool activeSelf = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) { activeSelf = value; }

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)components.Find(c => c is T);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component
	{
		readonly List<Transform> children = new List<Transform>();
		public Transform parent;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string name) { return children.Find(c => c.name == name); }

		/// <summary>
		/// Unlike Unity, the old parent keeps this transform in its children list, and a null
		/// parent throws instead of making a root.
		/// </summary>
		public void SetParent(Transform parent)
		{
			this.parent = parent;
			parent.children.Add(this);
		}
	}

	public class MonoBehaviour : Component
	{
		// Runs the coroutine to its end at once.
		public void StartCoroutine(IEnumerator routine)
		{
			while (routine.MoveNext()) { }
		}
	}

	public class BoxCollider : Component
	{
		/// <summary>
		/// A Vector2 here, where Unity's BoxCollider.size is a Vector3.
		/// </summary>
		public Vector2 size;
		public Vector2 center;
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color yellow { get { return new Color(1, 1, 0); } }
		public static Color red { get { return new Color(1, 0, 0); } }
	}

	public class Texture : Object { }

	// A bundle file is read as one asset, a texture named after the file. As in the engine, a file
	// that is loaded can't be loaded again until its bundle is unloaded.
	public class AssetBundle
	{
		static readonly HashSet<string> loaded = new HashSet<string>();
		string path;

		public static AssetBundle LoadFromFile(string path)
		{
			return File.Exists(path) && loaded.Add(path) ? new AssetBundle { path = path } : null;
		}

		public void Unload(bool unloadAllLoadedObjects) { loaded.Remove(path); }

		public string[] GetAllAssetNames() { return new[] { "assets/" + Path.GetFileName(path) }; }
		public Object[] LoadAllAssets() { return new Object[] { new Texture { name = Path.GetFileNameWithoutExtension(path) } }; }
	}

	public class WWWForm
	{
		public readonly NameValueCollection fields = new NameValueCollection();
		public void AddField(string fieldName, string value) { fields.Add(fieldName, value); }
	}
}
