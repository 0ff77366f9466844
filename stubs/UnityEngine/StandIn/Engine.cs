// The engine stand-in's frame loop and object bookkeeping: what Unity's native player does for the scripts.
// The host (and tests) register scene builders, start the first scene and run frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string requestedScene;
		static float fixedAccumulator;

		sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float due, rate;
			public bool cancelled;
		}

		public static string DataFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".jallerio");
		public static bool QuitRequested { get; set; }
		internal static string ActiveScene { get; private set; } = "";

		// ---- scenes ----

		/// <summary>Registers the builder of a scene; the build index follows the order of registration.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!sceneNames.Contains(name)) sceneNames.Add(name);
			builders[name] = build;
		}

		/// <summary>
		/// An index outside the registered scenes gives an empty name, and LoadScene treats that as
		/// a scene with no builder: it clears every object not kept and builds nothing, where Unity
		/// logs an error and loads no scene.
		/// </summary>
		internal static string SceneName(int index) => index >= 0 && index < sceneNames.Count ? sceneNames[index] : "";
		internal static void RequestScene(string name) => requestedScene = name;

		/// <summary>Loads a scene at once (the host's first scene); the game's loads happen at the end of a frame.</summary>
		public static void LoadScene(string name)
		{
			requestedScene = null;
			foreach (var go in SceneObjects().Where(g => g.transform.parent == null && !g.kept).ToList()) DestroyNow(go);
			ActiveScene = name;
			if (builders.TryGetValue(name, out var build))
			{
				Debug.Log("Scene loaded: " + name);
				build();
			}
			else Debug.Log("Scene loaded: " + name + " (no builder yet: the scene is empty)");
			SceneManager.RaiseLoaded(SceneManager.GetActiveScene());
		}

		// ---- the frame ----

		public static void Frames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++) Frame();
		}

		public static void Frame()
		{
			if (requestedScene != null) LoadScene(requestedScene);
			// Each frame advances the clocks by 1/targetFrameRate seconds, or 1/30 when no rate is
			// set, rather than by the real time elapsed as in Unity. At 60 the step is about
			// 0.0167, so the 0.02 fixed step runs once on five of every six frames and not at all
			// on the sixth.
			float step = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
			Time.frameCount++;
			Time.unscaledDeltaTime = step;
			Time.unscaledTime += step;
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;

			while (pending > 0 && posted.IsEmpty && arrived.WaitOne(TimeSpan.FromSeconds(10))) { }
			while (posted.TryDequeue(out var action)) Run(action);
			CallStart();
			fixedAccumulator += Time.deltaTime;
			while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				FixedStep?.Invoke();
			}
			Broadcast("Update");
			RunInvocations();
			Resume(null);
			CallStart();
			Broadcast("LateUpdate");
			Resume(typeof(WaitForEndOfFrame));

			foreach (var kv in timedDestroys.Where(kv => kv.Value <= Time.time).ToList())
			{
				timedDestroys.Remove(kv);
				DestroyNow(kv.Key);
			}
			while (destroyQueue.Count > 0)
			{
				var o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			if (requestedScene != null) LoadScene(requestedScene);
		}

		/// <summary>Called on each fixed step after FixedUpdate, as Unity steps its physics (the physics stand-in hooks in here).</summary>
		public static event Action FixedStep;

		/// <summary>Runs an action on the frame loop, from any thread (as Unity's main-thread dispatchers do).</summary>
		public static void Post(Action action)
		{
			posted.Enqueue(action);
			arrived.Set();
		}

		static int pending;
		static readonly AutoResetEvent arrived = new AutoResetEvent(false);

		/// <summary>Work in flight on another thread (a web request): while there is some, a frame waits for a result (up to ten seconds of real time), as if answers came within a frame.</summary>
		public static void BeginWork() => Interlocked.Increment(ref pending);

		/// <summary>Ends such work, posting its result to the frame loop.</summary>
		public static void EndWork(Action result)
		{
			Post(result);
			Interlocked.Decrement(ref pending);
			arrived.Set();
		}

		static void Run(Action action)
		{
			try { action(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static IEnumerable<MonoBehaviour> Live() => behaviours.ToArray().Where(b => !b.destroyed && b.isActiveAndEnabled && !b.gameObject.isAsset);

		static void CallStart()
		{
			foreach (var b in Live().Where(b => b.awoken && !b.started).ToList())
			{
				if (b.started || !b.isActiveAndEnabled) continue;
				b.started = true;
				Send(b, "Start");
			}
		}

		static void Broadcast(string message)
		{
			foreach (var b in Live().Where(b => b.started).ToList())
				if (!b.destroyed && b.isActiveAndEnabled) Send(b, message);
		}

		/// <summary>Sends a message to every live behaviour (the host uses it for OnApplicationQuit and the like).</summary>
		public static void SendToAll(string message, object value = null)
		{
			foreach (var b in Live().ToList()) Message(b, message, value, false);
		}

		// ---- objects ----

		internal static void Register(GameObject go) => objects.Add(go);

		public static IEnumerable<GameObject> SceneObjects() => objects.ToArray().Where(g => !g.destroyed && !g.isAsset);

		public static IEnumerable<GameObject> Roots() => SceneObjects().Where(g => g.transform.parent == null);

		internal static void Keep(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.kept = true;
		}

		internal static Component NewComponent(Type type, GameObject go)
		{
			// Only the first type a RequireComponent names is added when missing. Unity's
			// attribute can name up to three types and adds each, so a second or third required
			// type is not created here.
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract) NewComponent(req.m_Type0, go);
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(go);
			go.components.Add(c);
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			return c;
		}

		internal static void Awaken(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.awoken || mb.destroyed) return;
			mb.awoken = true;
			Send(mb, "Awake");
			if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			bool active = go.activeInHierarchy;
			if (active == wasActive || go.isAsset) return;
			foreach (var g in Hierarchy(go).Where(g => g.selfActive || g == go).ToList())
			{
				if (g != go && !g.activeInHierarchy && active) continue;
				foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (mb.destroyed) continue;
					if (active)
					{
						if (!mb.awoken) Awaken(mb);
						else if (mb.selfEnabled) Send(mb, "OnEnable");
					}
					else
					{
						if (mb.awoken && mb.selfEnabled) Send(mb, "OnDisable");
						StopAllCoroutines(mb);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy && !mb.gameObject.isAsset)
				Send(mb, mb.selfEnabled ? "OnEnable" : "OnDisable");
		}

		static IEnumerable<GameObject> Hierarchy(GameObject go)
		{
			yield return go;
			foreach (var child in go.transform.children.ToArray())
				foreach (var g in Hierarchy(child.gameObject)) yield return g;
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (obj == null) return;
			if (delay > 0f) timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			else if (!obj.destroyQueued)
			{
				obj.destroyQueued = true;
				destroyQueue.Add(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy && !go.isAsset;
				foreach (var c in go.components.ToArray()) DestroyComponent(c, active);
				go.transform.parent?.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
				go.RaiseDestroyed();
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
			else if (obj is Component c)
			{
				DestroyComponent(c, c.gameObject.activeInHierarchy && !c.gameObject.isAsset);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c is MonoBehaviour mb)
			{
				if (active && mb.awoken && mb.selfEnabled) Send(mb, "OnDisable");
				if (mb.awoken) Send(mb, "OnDestroy");
				StopAllCoroutines(mb);
				CancelInvoke(mb, null);
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		/// <summary>Destroys every object and forgets all pending work (between tests).</summary>
		public static void Reset()
		{
			foreach (var go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invocations.Clear();
			timedDestroys.Clear();
			destroyQueue.Clear();
			while (posted.TryDequeue(out _)) { }
			requestedScene = null;
			ActiveScene = "";
			QuitRequested = false;
			Time.timeScale = 1f;
			Resources.Forget();
			Input.ReleaseAll();
		}

		// ---- scene objects and the blank fill ----

		/// <summary>A new scene object, inactive, carrying the given components; wire its fields, then Activate it.</summary>
		public static GameObject NewSceneObject(string name, params Type[] components)
		{
			var go = new GameObject(name, false);
			foreach (var t in components) NewComponent(t, go);
			return go;
		}

		/// <summary>Fills the serialized fields that nothing set (as the engine's deserializer would), then activates.</summary>
		public static GameObject Activate(GameObject go)
		{
			foreach (var g in Hierarchy(go).ToList())
				foreach (var c in g.components.ToList()) Fill(c, 0);
			go.SetActive(true);
			return go;
		}

		/// <summary>A prefab asset: a blank object, not in the scene, carrying the game's MonoBehaviour of that name where there is one.</summary>
		internal static GameObject Prefab(string name, Type component)
		{
			var go = new GameObject(name, true) { assetFlag = true };
			var type = component ?? GameType(name);
			if (type != null) Fill(NewComponent(type, go), 0);
			return go;
		}

		static readonly Dictionary<string, Type> gameTypes = new Dictionary<string, Type>();
		static Type GameType(string name)
		{
			if (!gameTypes.TryGetValue(name, out var type))
			{
				type = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => a != typeof(Engine).Assembly && !a.IsDynamic && !a.GlobalAssemblyCache)
					.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
					.FirstOrDefault(t => t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType);
				gameTypes[name] = type;
			}
			return type;
		}

		/// <summary>
		/// Nested blanks stop at three levels, and a field past that is left null, whereas Unity's
		/// serializer nests serializable classes up to ten levels.
		/// </summary>
		const int FillDepth = 3;

		static bool IsGameType(Type t) => t.Assembly != typeof(Engine).Assembly;

		static IEnumerable<FieldInfo> SerializedFields(Type type, bool gameOnly)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				if (gameOnly && !IsGameType(t)) continue;
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.Name.Contains("<")) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
				}
			}
		}

		static void Fill(Component c, int depth)
		{
			FillFields(c, c.transform, depth);
			if (prefabParts.TryGetValue(c.GetType(), out var setup)) setup(c);
		}

		static void FillFields(object target, Transform owner, int depth)
		{
			foreach (var f in SerializedFields(target.GetType(), true))
			{
				var value = f.GetValue(target);
				if (value is Object o ? o != null : value != null) continue;
				var blank = Blank(f.FieldType, f.Name, owner, depth);
				if (blank != null) f.SetValue(target, blank);
			}
		}

		static object Blank(Type type, string name, Transform owner, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (depth >= FillDepth || type.IsAbstract || type.IsInterface) return null;
			// Unity's deserializer leaves an unassigned GameObject or component reference null.
			// This fill instead gives each such field a new child object under the owner, named
			// after the field and carrying the component, which is itself filled one level deeper.
			// The child is activated with the owner when the owner is active.
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = new GameObject(name, false);
				go.transform.SetParent(owner, false);
				Component c = type == typeof(GameObject) || type == typeof(Transform) ? null : NewComponent(type, go);
				if (c != null) Fill(c, depth + 1);
				go.selfActive = true;
				if (owner.gameObject.activeInHierarchy) ActivationChanged(go, false);
				return type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : (object)c;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
				var o = (Object)Activator.CreateInstance(type, true);
				o.name = name;
				return o;
			}
			if (type.IsClass && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && IsGameType(type)
				&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				var o = Activator.CreateInstance(type, true);
				FillFields(o, owner, depth + 1);
				return o;
			}
			return null;
		}

		// ---- Instantiate ----

		sealed class ByReference : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) => ReferenceEquals(a, b);
			public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
		}

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>(new ByReference()), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(new ByReference());
			var root = CloneTree(source, map, true);
			foreach (var kv in map.ToList())
				if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map, 0);
			root.name = source.name + "(Clone)";
			if (parent != null) root.transform.SetParent(parent, worldPositionStays);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			root.selfActive = source.selfActive;
			ActivationChanged(root, false);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map, bool isRoot)
		{
			var go = new GameObject(source.name, !isRoot && source.selfActive) { tag = source.tag, layer = source.layer };
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (var c in source.components.Where(c => !(c is Transform)))
			{
				var copy = NewComponent(c.GetType(), go);
				if (c is Behaviour b) ((Behaviour)copy).selfEnabled = b.selfEnabled;
				map[c] = copy;
			}
			foreach (var child in source.transform.children.ToArray())
			{
				var g = CloneTree(child.gameObject, map, false);
				g.transform.SetParent(go.transform, false);
			}
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			foreach (var f in SerializedFields(from.GetType(), false))
				f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			if (depth > 8) return null;
			if (value is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			var type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			if (type.IsSerializable && !(value is Delegate) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				var copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			// A field whose value cannot be copied here is set to null in the copy. Unity does not
			// serialize such a field, so its copy keeps whatever the new instance's initializers
			// gave it.
			return null;
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			string key = type.FullName + ":" + name + ":" + parameters;
			lock (methods)
			{
				if (methods.TryGetValue(key, out var cached)) return cached;
				MethodInfo found = null;
				for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
					found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition);
				methods[key] = found;
				return found;
			}
		}

		static void Send(MonoBehaviour mb, string name) => Message(mb, name, null, false);

		/// <summary>Calls the named method as Unity's messages do (with one argument where it takes one); an exception is logged.</summary>
		internal static bool Message(MonoBehaviour mb, string name, object value, bool allowEmpty)
		{
			var type = mb.GetType();
			MethodInfo m = null;
			object[] args = new object[0];
			var one = FindMethod(type, name, 1);
			if (one != null && (value != null || allowEmpty || !one.GetParameters()[0].ParameterType.IsValueType)
				&& (value == null ? !one.GetParameters()[0].ParameterType.IsValueType : one.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
			{
				m = one;
				args = new[] { value };
			}
			else m = FindMethod(type, name, 0);
			if (m == null) return false;
			try
			{
				var result = m.Invoke(mb, args);
				if (result is IEnumerator routine) StartCoroutine(mb, routine, name);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (co.stack.Count > 0 && !co.done)
			{
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (co.done) return;
				if (!moved) { co.stack.Pop(); continue; }
				var y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waitingFor = y;
				co.yieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
				return;
			}
			co.done = true;
		}

		static void Resume(Type phase)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner == null) { co.done = true; continue; }
				var w = co.waitingFor;
				bool ready;
				// Only WaitForEndOfFrame waits for the end-of-frame pass, and every other wait is
				// checked in the pass after Update. An object that matches no case here resumes on
				// the next frame, so a yielded WaitForFixedUpdate that is not an IEnumerator
				// resumes after Update rather than after the fixed step as in Unity.
				if (w is WaitForEndOfFrame) ready = phase == typeof(WaitForEndOfFrame);
				else if (phase != null) ready = false;
				else if (w is WaitForSeconds) ready = Time.frameCount > co.yieldFrame && Time.time >= co.resumeTime;
				else if (w is Coroutine inner) ready = inner.done;
				else ready = Time.frameCount > co.yieldFrame;
				if (ready) Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutine(MonoBehaviour owner, object which)
		{
			foreach (var co in coroutines.Where(c => c.owner == owner && !c.done))
				if (ReferenceEquals(co, which) || ReferenceEquals(co.routine, which) || (which is string s && co.methodName == s))
					co.done = true;
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (var co in coroutines.Where(c => ReferenceEquals(c.owner, owner))) co.done = true;
		}

		// ---- Invoke ----

		internal static void Invoke(MonoBehaviour owner, string method, float time, float rate)
		{
			invocations.Add(new Invocation { owner = owner, method = method, due = Time.time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			foreach (var i in invocations.Where(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method))) i.cancelled = true;
			invocations.RemoveAll(i => i.cancelled);
		}

		static void RunInvocations()
		{
			foreach (var i in invocations.ToArray())
			{
				if (i.cancelled || i.owner == null) { i.cancelled = true; continue; }
				if (Time.time < i.due) continue;
				if (i.rate > 0f) i.due += i.rate;
				else i.cancelled = true;
				Message(i.owner, i.method, null, false);
			}
			invocations.RemoveAll(i => i.cancelled);
		}

		// ---- prefab parts ----

		static readonly Dictionary<Type, Action<Component>> prefabParts = new Dictionary<Type, Action<Component>>();

		/// <summary>
		/// What a prefab carrying a T has beyond its serialized fields (components the code finds by GetComponent,
		/// the inspector's event wiring): the blank fill runs it on each T it fills.
		/// </summary>
		public static void RegisterPrefab<T>(Action<T> setup) where T : Component => prefabParts[typeof(T)] = c => setup((T)c);
		public static void RegisterPrefab(Type type, Action<Component> setup) => prefabParts[type] = setup;

		static readonly Dictionary<string, Action<GameObject>> resourceParts = new Dictionary<string, Action<GameObject>>();

		/// <summary>What the prefab at a Resources path holds beneath its blank root (its parts and their wiring): its load builds it.</summary>
		public static void RegisterResource(string path, Action<GameObject> build) => resourceParts[path] = build;

		internal static GameObject Resource(string path, string name)
		{
			var go = Prefab(name, null);
			if (resourceParts.TryGetValue(path, out var build)) build(go);
			return go;
		}
	}
}
