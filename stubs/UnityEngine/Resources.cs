// Stand-in for the engine's Resources (UnityEngine). A load path names one JSON file under the
// repository's Resources/ folder: a plain tree of
//   { "name", "tag", "active", "pos", "rot", "scale", "components": [ { "type", field: value } ], "children": [...] }
// where numbers in a list fill a Vector3, Rect or Color, and a string given to an object field
// is a child path ("" for the root) pointing at that object, or at its component of the field's type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The Resources folder; found above the running program unless the host sets it.</summary>
		public static string root = FindRoot();
		static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

		static string FindRoot()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent) {
				string r = Path.Combine(d.FullName, "Resources");
				if (Directory.Exists(r)) return r;
			}
			return "Resources";
		}

		/// <summary>
		/// Builds only GameObjects from JSON files here, where Unity's Load returns any asset type
		/// kept under a Resources folder, such as textures or audio clips.
		/// </summary>
		public static Object Load(string path)
		{
			GameObject prefab;
			if (loaded.TryGetValue(path, out prefab)) return prefab;
			string file = Path.Combine(root, path + ".json");
			if (!File.Exists(file)) return null;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file))) {
				List<Action> links = new List<Action>();
				prefab = Build(doc.RootElement, null, links);
				foreach (Action link in links) link();
			}
			loaded[path] = prefab;
			return prefab;
		}

		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(root, path);
			List<Object> all = new List<Object>();
			if (!Directory.Exists(dir)) return all.ToArray();
			string[] files = Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files)
				all.Add(Load(Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/')));
			return all.ToArray();
		}

		/// <summary>
		/// Does nothing in this stub, whereas Unity's UnloadUnusedAssets frees assets no longer
		/// referenced and returns an AsyncOperation to wait on.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		static GameObject Build(JsonElement e, GameObject root, List<Action> links)
		{
			GameObject go = new GameObject(Text(e, "name", "GameObject"), false);
			go.tag = Text(e, "tag", "Untagged");
			JsonElement v;
			if (e.TryGetProperty("active", out v)) go.SetActive(v.GetBoolean());
			if (e.TryGetProperty("pos", out v)) go.transform.localPosition = (Vector3)Value(v, typeof(Vector3));
			if (e.TryGetProperty("rot", out v)) go.transform.localEulerAngles = (Vector3)Value(v, typeof(Vector3));
			if (e.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)Value(v, typeof(Vector3));
			GameObject top = root ?? go;
			if (e.TryGetProperty("components", out v)) {
				foreach (JsonElement ce in v.EnumerateArray()) {
					Component c = go.AddComponent(FindType(ce.GetProperty("type").GetString()));
					foreach (JsonProperty p in ce.EnumerateObject()) {
						if (p.Name == "type") continue;
						JsonProperty prop = p;
						links.Add(() => Set(c, prop.Name, prop.Value, top));
					}
				}
			}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement ch in v.EnumerateArray())
					Build(ch, top, links).transform.SetParent(go.transform);
			return go;
		}

		static string Text(JsonElement e, string key, string fallback)
		{
			JsonElement v;
			return e.TryGetProperty(key, out v) ? v.GetString() : fallback;
		}

		static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			throw new ArgumentException("No component type " + name);
		}

		static void Set(Component c, string member, JsonElement value, GameObject root)
		{
			FieldInfo f = c.GetType().GetField(member);
			if (f != null) { f.SetValue(c, Value(value, f.FieldType, root)); return; }
			PropertyInfo p = c.GetType().GetProperty(member);
			p.SetValue(c, Value(value, p.PropertyType, root));
		}

		static object Value(JsonElement v, Type t, GameObject root = null)
		{
			if (typeof(Object).IsAssignableFrom(t)) {
				Transform target = v.GetString() == "" ? root.transform : root.transform.FindChild(v.GetString());
				if (t == typeof(GameObject)) return target.gameObject;
				return t == typeof(Transform) ? target : target.gameObject.components.Find(c => t.IsInstanceOfType(c));
			}
			if (v.ValueKind == JsonValueKind.Array) {
				List<float> n = new List<float>();
				foreach (JsonElement x in v.EnumerateArray()) n.Add(x.GetSingle());
				if (t == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
				if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n[3]);
				return new Vector3(n[0], n[1], n[2]);
			}
			if (v.ValueKind == JsonValueKind.Object) return JsonSerializer.Deserialize(v.GetRawText(), t, new JsonSerializerOptions { IncludeFields = true });
			if (v.ValueKind == JsonValueKind.String) return v.GetString();
			if (v.ValueKind == JsonValueKind.Number) return Convert.ChangeType(v.GetDouble(), t);
			return v.GetBoolean();
		}
	}
}
