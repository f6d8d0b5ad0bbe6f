// Stand-in of the Unity engine: only the members that the module calls, doing their work in plain C#.
// A frame runs when the game program calls Engine.Frame; the scenes are built by GameScenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
  public class Object
  {
    internal bool destroyed;
    public virtual string name { get; set; }

    static bool Alive(Object o) => (object)o != null && !o.destroyed;
    public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => Alive(o);

    /// <summary>
    /// Copies the whole tree of a GameObject or of a component's object; the copy's root is named NAME(Clone).
    /// </summary>
    public static T Instantiate<T>(T original, Transform parent = null) where T : Object
    {
      GameObject source = original as GameObject ?? (original as Component).gameObject;
      GameObject copy = source.CloneTree(parent);
      copy.name = source.name + "(Clone)";
      return original is GameObject ? copy as T : copy.components[source.components.IndexOf(original as Component)] as T;
    }

    /// <summary>
    /// Takes effect at the end of the frame.
    /// </summary>
    public static void Destroy(Object obj)
    {
      if (obj) Engine.doomed.Add(obj);
    }

    public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? target as GameObject).kept = true;
  }

  public class GameObject : Object
  {
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true, kept;
    public Transform transform => (Transform)components[0];
    public bool activeSelf => active;
    internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public GameObject(string name) : this(name, false) { }

    /// <summary>
    /// An asset (a bundle's prefab) belongs to no scene.
    /// </summary>
    internal GameObject(string name, bool asset)
    {
      this.name = name;
      AddComponent(typeof(Transform));
      if (!asset) SceneManager.roots.Add(this);
    }

    /// <summary>
    /// Only the flag changes here; no OnEnable or OnDisable is sent, as Unity would send.
    /// </summary>
    public void SetActive(bool value) => active = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    internal Component AddComponent(Type type)
    {
      var c = (Component)Activator.CreateInstance(type);
      c.gameObject = this;
      components.Add(c);
      return c;
    }

    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    /// <summary>
    /// Inactive objects count here, while Unity's GetComponentsInChildren without arguments skips
    /// components on inactive objects.
    /// </summary>
    public T[] GetComponentsInChildren<T>() =>
      GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

    /// <summary>
    /// Finds by path from a root object, active or not.
    /// </summary>
    public static GameObject Find(string path)
    {
      // Unity's GameObject.Find returns only active objects, and a name without a slash matches at
      // any depth; here a bare name matches only a root.
      var parts = path.Split('/', 2, StringSplitOptions.RemoveEmptyEntries);
      var root = SceneManager.roots.FirstOrDefault(r => r.name == parts[0]);
      return parts.Length == 1 || root == null ? root : root.transform.Find(parts[1])?.gameObject;
    }

    internal GameObject CloneTree(Transform parent)
    {
      var copy = new GameObject(name) { active = active };
      copy.transform.parent = parent;
      copy.transform.localScale = transform.localScale;
      copy.components.AddRange(components.Skip(1).Select(c => c.CloneFor(copy)));
      foreach (var child in transform.children.ToArray()) child.gameObject.CloneTree(copy.transform);
      return copy;
    }

    internal void Kill()
    {
      destroyed = true;
      components.ForEach(c => c.destroyed = true);
      transform.children.ForEach(c => c.gameObject.Kill());
    }
  }

  public class Component : Object
  {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    /// <summary>
    /// Each copy gets its own UnityEvents and trigger lists, holding the same listeners.
    /// </summary>
    internal Component CloneFor(GameObject owner)
    {
      // Reference fields other than UnityEvents and trigger lists stay shared with the original
      // here, whereas Unity's Instantiate gives the copy its own copies of serialized fields and
      // does not copy the others.
      var copy = (Component)MemberwiseClone();
      copy.gameObject = owner;
      for (var t = GetType(); t != typeof(Component); t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          f.SetValue(copy, f.GetValue(this) switch
          {
            UnityEventBase e => e.Copy(),
            List<EventTrigger.Entry> l => l.Select(e => new EventTrigger.Entry { eventID = e.eventID, callback = (EventTrigger.TriggerEvent)e.callback.Copy() }).ToList(),
            var v => v
          });
      if (copy is MonoBehaviour m) m.started = false;
      return copy;
    }
  }

  public class Transform : Component
  {
    internal readonly List<Transform> children = new List<Transform>();
    Transform parentTransform;
    public Vector3 localScale = new Vector3(1, 1, 1);
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    public Transform parent
    {
      get => parentTransform;
      set
      {
        if (parentTransform == null) SceneManager.roots.Remove(gameObject);
        else parentTransform.children.Remove(this);
        parentTransform = value;
        if (value == null) SceneManager.roots.Add(gameObject);
        else value.children.Add(this);
      }
    }

    /// <summary>
    /// Finds by path below this transform, inactive objects too.
    /// </summary>
    public Transform Find(string path)
    {
      Transform t = this;
      foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
      return t;
    }

    /// <summary>
    /// A root object has no parent, so this throws here, where Unity reorders the scene's roots.
    /// </summary>
    public void SetSiblingIndex(int index)
    {
      parent.children.Remove(this);
      parent.children.Insert(index, this);
    }

    public void SetAsLastSibling() => SetSiblingIndex(parent.childCount - 1);
  }

  public class MonoBehaviour : Component
  {
    internal bool started;
    /// <summary>
    /// Coroutines here keep running while their object is inactive, and nothing is returned to stop
    /// one with; Unity stops them when the object is deactivated.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Routine { owner = this, steps = routine });
  }

  public class WaitForSeconds
  {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
  }

  public class WaitForEndOfFrame { }

  public class Sprite : Object { }

  /// <summary>
  /// The stand-in's bundle is a text file, one asset a line: a bare name is a blank Sprite of that name;
  /// "Prefab/Child/...: Type, Type" adds that object, with those components, to the prefab named by its first segment.
  /// </summary>
  public class AssetBundle : Object
  {
    readonly List<Object> assets = new List<Object>();

    /// <summary>
    /// Loading the same file again gives a second bundle here; Unity logs an error and returns null
    /// while the first one is still loaded.
    /// </summary>
    public static AssetBundle LoadFromFile(string path)
    {
      if (!File.Exists(path))
      {
        Console.WriteLine($"Unable to open archive file: {path}");
        return null;
      }
      var bundle = new AssetBundle { name = Path.GetFileName(path) };
      foreach (var line in File.ReadAllLines(path).Where(l => l.Trim() != ""))
      {
        var parts = line.Split(':', 2);
        var segments = parts[0].Trim().Split('/', 2);
        if (parts.Length == 1)
        {
          bundle.assets.Add(new Sprite { name = segments[0] });
          continue;
        }
        var prefab = bundle.LoadAsset<GameObject>(segments[0]);
        if (prefab == null) bundle.assets.Add(prefab = new GameObject(segments[0], true));
        var node = segments.Length == 1 ? prefab : Engine.MakePath(prefab.transform, segments[1]);
        foreach (var type in parts[1].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
          node.AddComponent(typeof(Object).Assembly.GetTypes().Single(t => t.Name == type));
      }
      return bundle;
    }

    public T[] LoadAllAssets<T>() => assets.OfType<T>().ToArray();
    public T LoadAsset<T>(string name) where T : Object => assets.OfType<T>().FirstOrDefault(a => a.name == name);
  }

  public static class Resources
  {
    /// <summary>
    /// Only components below the scene roots are found here, so a GameObject, a Sprite or a
    /// bundle's prefab never is; Unity returns every loaded object of the type, assets included.
    /// </summary>
    public static T[] FindObjectsOfTypeAll<T>() where T : Object => SceneManager.roots.SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();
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

  public static class Mathf
  {
    /// <summary>
    /// Halves go to the even number, as in Unity.
    /// </summary>
    public static float Round(float f) => MathF.Round(f);
  }

  /// <summary>
  /// The stand-in's player loop, run by the game program: a frame is a fixed step of game time.
  /// </summary>
  public static class Engine
  {
    public const double Step = 0.002;
    internal static readonly List<Object> doomed = new List<Object>();
    static readonly List<Routine> routines = new List<Routine>();
    static long frame;
    public static double time => frame * Step;

    internal class Routine
    {
      public MonoBehaviour owner;
      public IEnumerator steps;
      public double until;
      public long since;
      public bool endOfFrame;
    }

    /// <summary>
    /// Runs Start once before an active behaviour's first frame, then Update, the coroutines that are due,
    /// the ones waiting for the end of the frame, and the deferred destroys.
    /// </summary>
    public static void Frame()
    {
      // Awake, OnEnable, LateUpdate and OnDestroy are never sent here, unlike Unity.
      var behaviours = SceneManager.roots.ToArray().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>())
        .Where(b => b.gameObject.activeInHierarchy).ToArray();
      foreach (var b in behaviours.Where(b => !b.started))
      {
        b.started = true;
        Send(b, "Start");
      }
      foreach (var b in behaviours) Send(b, "Update");
      foreach (var r in routines.ToArray().Where(r => !r.endOfFrame && r.since < frame && time >= r.until - 1e-6)) Resume(r);
      foreach (var r in routines.ToArray().Where(r => r.endOfFrame)) Resume(r);
      foreach (var o in doomed.ToArray())
      {
        if (o is GameObject g)
        {
          g.transform.parent = null;
          SceneManager.roots.Remove(g);
          g.Kill();
        }
        else if (o is Component c && !(c is Transform))
        {
          c.gameObject.components.Remove(c);
          c.destroyed = true;
        }
      }
      doomed.Clear();
      frame++;
    }

    static void Send(MonoBehaviour b, string message)
    {
      var method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      if (method != null && b) Safe(() => method.Invoke(b, null));
    }

    internal static void Resume(Routine r)
    {
      routines.Remove(r);
      if (!r.owner) return;
      Safe(() =>
      {
        if (!r.steps.MoveNext()) return;
        r.endOfFrame = r.steps.Current is WaitForEndOfFrame;
        // Any other yielded value, a nested IEnumerator included, waits one frame here, whereas
        // Unity runs a yielded IEnumerator as a nested coroutine first.
        r.until = time + ((r.steps.Current as WaitForSeconds)?.seconds ?? 0);
        r.since = frame;
        routines.Add(r);
      });
    }

    /// <summary>
    /// An exception is printed and the game goes on, as Unity logs it.
    /// </summary>
    public static void Safe(Action action)
    {
      try
      {
        action();
      }
      catch (Exception e)
      {
        if (e is TargetInvocationException) e = e.InnerException;
        Console.WriteLine($"{e.GetType().Name}: {e.Message}");
      }
    }

    /// <summary>
    /// Finds or makes each object of the path below the parent (a scene root where it is null) and adds the components.
    /// </summary>
    public static GameObject MakePath(Transform parent, string path, params Type[] components)
    {
      foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
      {
        var next = parent == null ? GameObject.Find(part)?.transform : parent.Find(part);
        if (next == null)
        {
          next = new GameObject(part).transform;
          next.parent = parent;
        }
        parent = next;
      }
      foreach (var type in components) parent.gameObject.AddComponent(type);
      return parent.gameObject;
    }
  }
}

namespace UnityEngine.SceneManagement
{
  public struct Scene
  {
    public string name { get; internal set; }
  }

  public enum LoadSceneMode { Single }

  public static class SceneManager
  {
    internal static readonly List<GameObject> roots = new List<GameObject>();
    public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

    /// <summary>
    /// Drops the last scene's objects but those kept across scenes, builds the named scene, then raises sceneLoaded.
    /// </summary>
    public static void LoadScene(string sceneName)
    {
      // Unity's LoadScene finishes on the next frame; here the old objects go, the new scene is
      // built and sceneLoaded is raised at once.
      foreach (var root in roots.Where(r => !r.kept).ToArray())
      {
        roots.Remove(root);
        root.Kill();
      }
      GameScenes.Build(sceneName);
      foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
        Engine.Safe(() => handler(new Scene { name = sceneName }, LoadSceneMode.Single));
    }
  }
}

namespace UnityEngine.Events
{
  public delegate void UnityAction();
  public delegate void UnityAction<T0>(T0 arg0);
  public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

  public abstract class UnityEventBase
  {
    protected List<Delegate> calls = new List<Delegate>();
    public void RemoveAllListeners() => calls.Clear();

    internal UnityEventBase Copy()
    {
      var copy = (UnityEventBase)MemberwiseClone();
      copy.calls = calls.ToList();
      return copy;
    }
  }

  public class UnityEvent : UnityEventBase
  {
    public void AddListener(UnityAction call) => calls.Add(call);
    public void Invoke() => calls.ToList().ForEach(c => ((UnityAction)c)());
  }

  public class UnityEvent<T0> : UnityEventBase
  {
    public void AddListener(UnityAction<T0> call) => calls.Add(call);
    public void Invoke(T0 arg0) => calls.ToList().ForEach(c => ((UnityAction<T0>)c)(arg0));
  }
}

namespace UnityEngine.UI
{
  public class Button : MonoBehaviour
  {
    public class ButtonClickedEvent : UnityEvent { }
    public ButtonClickedEvent onClick = new ButtonClickedEvent();
  }

  public class Image : MonoBehaviour
  {
    public Sprite sprite;
  }

  public class AspectRatioFitter : MonoBehaviour
  {
    public enum AspectMode { None, EnvelopeParent }
    public AspectMode aspectMode;
    public float aspectRatio = 1;
  }
}

namespace UnityEngine.EventSystems
{
  public enum EventTriggerType { PointerEnter, PointerClick }

  public class BaseEventData { }

  public class PointerEventData : BaseEventData { }

  public class EventTrigger : MonoBehaviour
  {
    public class TriggerEvent : UnityEvent<BaseEventData> { }

    public class Entry
    {
      public EventTriggerType eventID;
      public TriggerEvent callback = new TriggerEvent();
    }

    public List<Entry> triggers = new List<Entry>();
  }
}
