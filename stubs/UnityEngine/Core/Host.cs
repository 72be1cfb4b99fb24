// Stand-in for UnityEngine: the player loop (host API for the example and tests), simulated clock, scenes, Debug, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace UnityEngine
{
	// Plays the engine's part: the object registry, the frame loop, coroutines, scene loads.
	public static class Host
	{
		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<Object> sDestroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo[]> sMethods = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<Type, PropertyInfo> sIsDone = new Dictionary<Type, PropertyInfo>();
		static readonly FrameScheduler sScheduler = new FrameScheduler();
		static double sNow, sFixedNow;
		static string sPendingScene;
		static bool sBuilding;

		public static float FrameStep { get; set; } = 1f / 30f;
		public static Action<string> SceneBuilder { get; set; }
		// Called after a scene load completed (old objects gone, new ones built and awake).
		public static event Action<string> SceneLoaded;
		public static TaskScheduler Scheduler => sScheduler;
		// Count of Debug.LogError/LogException calls (incl. exceptions thrown by game code), since Reset.
		public static int Errors { get; internal set; }
		internal static string ActiveScene { get; private set; } = "";
		internal static IEnumerable<GameObject> Objects => sObjects.ToArray();

		public static void Reset()
		{
			RunGame(() =>
			{
				for (int pass = 0; pass < 3 && sObjects.Count > 0; pass++)
				{
					foreach (GameObject go in sObjects.ToArray())
					{
						if ((object)go.transform.engineParent == null)
						{
							Kill(go);
						}
					}
				}
			});
			sObjects.Clear();
			sCoroutines.Clear();
			sDestroyQueue.Clear();
			sScheduler.Clear();
			sPendingScene = null;
			sBuilding = false;
			ActiveScene = "";
			sNow = sFixedNow = 0;
			FrameStep = 1f / 30f;
			Time.frameCount = 0;
			Time.time = Time.fixedTime = 0f;
			Time.deltaTime = FrameStep;
			PlayerPrefs.DeleteAll();
			Random.InitState(0);
			Errors = 0;
		}

		public static void LoadScene(string name) => RunGame(() =>
		{
			DoLoad(name);
			Drain();
		});

		public static void RunFrame() => RunGame(Frame);

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				RunFrame();
			}
		}

		public static void RunSeconds(float s) => RunFrames((int)Math.Ceiling(s / FrameStep - 1e-4));

		public static bool RunUntil(Func<bool> cond, float maxSeconds)
		{
			double end = sNow + maxSeconds - 1e-6;
			while (!cond())
			{
				if (sNow >= end)
				{
					return false;
				}
				RunFrame();
			}
			return true;
		}

		// Runs a callback as game code (e.g. a button click), then the task continuations it queued.
		public static void Invoke(Action a) => RunGame(() =>
		{
			a();
			Drain();
		});

		// A template outside the scene: not found by Find, no lifecycle; objects parented to it become part of it.
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject { enginePrefab = true };
			go.name = name;
			go.Attach(new Transform());
			return go;
		}

		public static void Pause(bool paused) => RunGame(() =>
		{
			Each(mb => Magic(mb, "OnApplicationPause", paused));
			Drain();
		});

		static void RunGame(Action body)
		{
			Task t = new Task(body);
			t.RunSynchronously(sScheduler);
			if (t.IsFaulted)
			{
				ExceptionDispatchInfo.Throw(t.Exception.InnerException);
			}
		}

		static void Frame()
		{
			Time.frameCount++;
			sNow += FrameStep;
			Time.time = (float)sNow;
			Each(mb =>
			{
				if (mb.engineEnabled && !mb.engineStarted)
				{
					mb.engineStarted = true;
					Magic(mb, "Start");
				}
			});
			Time.deltaTime = Time.fixedDeltaTime;
			while (sFixedNow + Time.fixedDeltaTime <= sNow + 1e-6)
			{
				sFixedNow += Time.fixedDeltaTime;
				Time.fixedTime = (float)sFixedNow;
				EachStarted("FixedUpdate");
				DestroyQueued();
			}
			Time.deltaTime = FrameStep;
			EachStarted("Update");
			ResumeCoroutines();
			Drain();
			EachStarted("LateUpdate");
			DestroyQueued();
			if (sPendingScene != null)
			{
				DoLoad(sPendingScene);
			}
			Drain();
			Input.Clear();
		}

		// Objects destroyed during a pass are gone before the next one (so a second fixed step in the same frame skips them).
		static void DestroyQueued()
		{
			while (sDestroyQueue.Count > 0)
			{
				Object[] batch = sDestroyQueue.ToArray();
				sDestroyQueue.Clear();
				foreach (Object o in batch)
				{
					if (o is GameObject go)
					{
						Kill(go);
					}
					else if (o is Transform)
					{
						Debug.LogError("Destroying the transform component is not permitted");
					}
					else if (o is Component c)
					{
						KillComponent(c);
					}
					else
					{
						o.engineDead = true;
					}
				}
			}
		}

		static void DoLoad(string name)
		{
			sPendingScene = null;
			foreach (GameObject go in sObjects.ToArray())
			{
				if ((object)go.transform.engineParent == null && !go.engineKeep)
				{
					Kill(go);
				}
			}
			ActiveScene = name;
			sBuilding = true;
			try
			{
				SceneBuilder?.Invoke(name);
			}
			finally
			{
				sBuilding = false;
			}
			foreach (GameObject go in sObjects.ToArray())
			{
				Wake(go, false);
			}
			SceneLoaded?.Invoke(name);
		}

		internal static void RequestScene(string name) => sPendingScene = name;

		static void Drain()
		{
			for (int i = 0; i < 100000 && sScheduler.RunOne(); i++)
			{
			}
		}

		// ---- registry and lifecycle ----

		internal static void Register(GameObject go) => sObjects.Add(go);

		internal static void Adopt(GameObject copy)
		{
			Add(copy);
			Wake(copy, true);
		}

		static void Add(GameObject go)
		{
			sObjects.Add(go);
			foreach (Transform child in go.transform.engineChildren)
			{
				Add(child.engineOwner);
			}
		}

		internal static void MakePrefab(GameObject go)
		{
			go.enginePrefab = true;
			sObjects.Remove(go);
			foreach (Transform child in go.transform.engineChildren)
			{
				MakePrefab(child.engineOwner);
			}
		}

		internal static IEnumerable<Object> Live(Type type)
		{
			foreach (GameObject go in Objects)
			{
				if (!go.engineDead && go.activeInHierarchy)
				{
					if (type.IsInstanceOfType(go))
					{
						yield return go;
					}
					foreach (Component c in go.engineComponents.ToArray())
					{
						if (type.IsInstanceOfType(c) && !c.engineDead)
						{
							yield return c;
						}
					}
				}
			}
		}

		// Awake (once) and OnEnable for the object's behaviours, and its active descendants' when deep.
		internal static void Wake(GameObject go, bool deep)
		{
			if (sBuilding || go.enginePrefab || go.engineDead || !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.engineComponents.ToArray())
			{
				WakeComponent(c);
			}
			if (deep)
			{
				foreach (Transform child in go.transform.engineChildren.ToArray())
				{
					Wake(child.engineOwner, true);
				}
			}
		}

		internal static void WakeComponent(Component c)
		{
			GameObject go = c.engineOwner;
			if (!(c is MonoBehaviour mb) || mb.engineDead || sBuilding || go.enginePrefab || go.engineDead || !go.activeInHierarchy)
			{
				return;
			}
			if (!mb.engineAwoken)
			{
				mb.engineAwoken = true;
				Magic(mb, "Awake");
			}
			if (mb.engineEnabled && !mb.engineOnEnabled && !mb.engineDead && go.activeInHierarchy)
			{
				mb.engineOnEnabled = true;
				Magic(mb, "OnEnable");
			}
		}

		// After a deactivation: coroutines of now inactive objects stop, OnEnable fires again on reactivation.
		internal static void Sleep(GameObject go)
		{
			// No OnDisable is called here, unlike Unity, which calls it on each enabled behaviour
			// that leaves the active hierarchy.
			foreach (Coroutine co in sCoroutines)
			{
				if (!co.engineOwner.engineOwner.activeInHierarchy)
				{
					co.engineDone = true;
				}
			}
			foreach (MonoBehaviour mb in go.engineComponents.OfType<MonoBehaviour>())
			{
				mb.engineOnEnabled = false;
			}
			foreach (Transform child in go.transform.engineChildren)
			{
				Sleep(child.engineOwner);
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (obj != null && !sDestroyQueue.Contains(obj))
			{
				sDestroyQueue.Add(obj);
			}
		}

		static void Kill(GameObject go)
		{
			if (go.engineDead)
			{
				return;
			}
			foreach (Component c in go.engineComponents.ToArray())
			{
				KillComponent(c);
			}
			foreach (Transform child in go.transform.engineChildren.ToArray())
			{
				Kill(child.engineOwner);
			}
			go.engineDead = true;
			go.transform.engineDead = true;
			go.transform.engineParent?.engineChildren.Remove(go.transform);
			sObjects.Remove(go);
		}

		static void KillComponent(Component c)
		{
			if (c.engineDead || c is Transform)
			{
				return;
			}
			// Only OnDestroy runs here; Unity calls OnDisable first on a behaviour that is enabled
			// and active.
			if (c is MonoBehaviour mb && mb.engineAwoken)
			{
				Magic(mb, "OnDestroy");
			}
			c.engineDead = true;
			c.engineOwner.engineComponents.Remove(c);
		}

		// ---- magic methods and messages ----

		static void Each(Action<MonoBehaviour> action)
		{
			foreach (GameObject go in sObjects.ToArray())
			{
				if (!go.engineDead && go.activeInHierarchy)
				{
					foreach (Component c in go.engineComponents.ToArray())
					{
						if (c is MonoBehaviour mb && !mb.engineDead && mb.engineAwoken && !go.engineDead && go.activeInHierarchy)
						{
							action(mb);
						}
					}
				}
			}
		}

		static void EachStarted(string method) => Each(mb =>
		{
			if (mb.engineEnabled && mb.engineStarted)
			{
				Magic(mb, method);
			}
		});

		// The most-derived declarations of the name (any accessibility), cached per type.
		static MethodInfo[] Methods(Type type, string name)
		{
			if (!sMethods.TryGetValue((type, name), out MethodInfo[] found))
			{
				found = new MethodInfo[0];
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && found.Length == 0; t = t.BaseType)
				{
					found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == name).ToArray();
				}
				sMethods[(type, name)] = found;
			}
			return found;
		}

		static void Magic(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = Methods(mb.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == args.Length);
			if (m != null && Call(m, mb, args) is IEnumerator routine)
			{
				StartCoroutine(mb, routine);
			}
		}

		internal static bool Send(MonoBehaviour mb, string name, object parameter)
		{
			MethodInfo[] methods = Methods(mb.GetType(), name);
			if (methods.Length == 0)
			{
				return false;
			}
			MethodInfo with = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(parameter));
			MethodInfo without = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
			if (with != null)
			{
				Call(with, mb, new[] { parameter });
			}
			else if (without != null)
			{
				Call(without, mb, new object[0]);
			}
			else
			{
				Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": wrong parameters");
			}
			return true;
		}

		static object Call(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (owner.engineOwner.enginePrefab || !owner.engineOwner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { engineOwner = owner, engineRoutine = routine };
			Step(co);
			if (!co.engineDone)
			{
				sCoroutines.Add(co);
			}
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in sCoroutines)
			{
				if (co.engineOwner == owner)
				{
					co.engineDone = true;
				}
			}
		}

		static void Step(Coroutine co)
		{
			try
			{
				if (!co.engineRoutine.MoveNext())
				{
					co.engineDone = true;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				co.engineDone = true;
				return;
			}
			// Any other yielded value, including a nested IEnumerator, only waits one frame here;
			// Unity runs a yielded IEnumerator as a nested coroutine and waits for it to finish.
			object y = co.engineRoutine.Current;
			co.engineResumeFrame = Time.frameCount + 1;
			co.engineResumeAt = y is WaitForSeconds w ? sNow + w.engineSeconds - 1e-6 : 0;
			co.engineWaitFor = y != null && IsDone(y.GetType()) != null ? y : null;
		}

		static PropertyInfo IsDone(Type t)
		{
			if (!sIsDone.TryGetValue(t, out PropertyInfo p))
			{
				p = t.GetProperty("isDone", BindingFlags.Public | BindingFlags.Instance);
				sIsDone[t] = p = p != null && p.PropertyType == typeof(bool) ? p : null;
			}
			return p;
		}

		static void ResumeCoroutines()
		{
			foreach (Coroutine co in sCoroutines.ToArray())
			{
				GameObject go = co.engineOwner.engineOwner;
				if (co.engineOwner.engineDead || go.engineDead || !go.activeInHierarchy)
				{
					co.engineDone = true;
				}
				if (co.engineDone || Time.frameCount < co.engineResumeFrame || sNow < co.engineResumeAt
					|| (co.engineWaitFor != null && !(bool)IsDone(co.engineWaitFor.GetType()).GetValue(co.engineWaitFor)))
				{
					continue;
				}
				Step(co);
			}
			sCoroutines.RemoveAll(co => co.engineDone);
		}

		// Runs each frame's game code so that TaskScheduler.Current is this scheduler; queued tasks run in order when drained.
		sealed class FrameScheduler : TaskScheduler
		{
			readonly Queue<Task> mQueue = new Queue<Task>();

			protected override void QueueTask(Task task)
			{
				lock (mQueue)
				{
					mQueue.Enqueue(task);
				}
			}

			protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => TryExecuteTask(task);

			protected override IEnumerable<Task> GetScheduledTasks()
			{
				lock (mQueue)
				{
					return mQueue.ToArray();
				}
			}

			internal bool RunOne()
			{
				Task t;
				lock (mQueue)
				{
					if (mQueue.Count == 0)
					{
						return false;
					}
					t = mQueue.Dequeue();
				}
				TryExecuteTask(t);
				return true;
			}

			internal void Clear()
			{
				lock (mQueue)
				{
					mQueue.Clear();
				}
			}
		}
	}

	// Simulated clock advanced by the host's frames.
	public static class Time
	{
		public static float deltaTime { get; internal set; } = 1f / 30f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		public static float time { get; internal set; }
		/// <summary>
		/// This equals the simulated game time here; in Unity it is real elapsed time, independent
		/// of the game clock.
		/// </summary>
		public static float realtimeSinceStartup => time;
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) => Write("", message);

		public static void LogWarning(object message) => Write("warning: ", message);

		public static void LogError(object message)
		{
			Host.Errors++;
			Write("error: ", message);
		}

		public static void LogException(Exception exception)
		{
			Host.Errors++;
			Write("exception: ", exception);
		}

		static void Write(string kind, object message) => Console.Out.WriteLine("[" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + kind + (message ?? "Null"));
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	/// <summary>
	/// It has no effect here, since nothing runs in edit mode.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = Host.ActiveScene };

		// Takes effect at the end of the current frame.
		public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
	}
}
