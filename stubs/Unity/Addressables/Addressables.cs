// Stand-in for the Addressables package (UnityEngine.AddressableAssets,
// UnityEngine.ResourceManagement.AsyncOperations / ResourceProviders). Keys resolve to: what the
// start registered with PlayerLoopRunner (scenes, prefabs, other assets); else, for a
// ScriptableObject type, a new instance overlaid by the JSON file at <program dir>/<key> if there is
// one; for Texture2D / Sprite, the image file at <program dir>/<key>. Operations complete on a
// later frame of the player loop (WaitForCompletion completes them at once).
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None = 0, Succeeded = 1, Failed = 2 }

    /// <summary>The state shared by the handles of one operation.</summary>
    internal sealed class AsyncOp
    {
        public object result;
        public AsyncOperationStatus status;
        public Exception exception;
        public string debugName;
        public float percent;
        public bool isDone;
        public int refCount = 1;
        /// <summary>Runs the load to the end (the operation's work).</summary>
        public Action<AsyncOp> run;
        public int framesLeft = 1;
        public event Action<AsyncOp> completed;
        readonly TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
        public Task<object> Task => tcs.Task;

        public void Start(int frames)
        {
            framesLeft = frames;
            int total = frames;
            PlayerLoopRunner.AddPoller(() =>
            {
                if (isDone) return true;
                if (--framesLeft > 0) { percent = Math.Max(percent, 0.9f * (total - framesLeft) / total); return false; }
                Finish();
                return true;
            });
        }
        public void Finish()
        {
            if (isDone) return;
            try { run?.Invoke(this); if (status == AsyncOperationStatus.None) status = AsyncOperationStatus.Succeeded; }
            catch (Exception e) { Fail(e); }
            Complete();
        }
        public void Fail(Exception e) { status = AsyncOperationStatus.Failed; exception = e; result = null; }
        void Complete()
        {
            if (isDone) return;
            isDone = true; percent = 1f;
            if (status == AsyncOperationStatus.Failed) Debug.LogError($"OperationException : {exception?.Message}");
            var c = completed; completed = null;
            try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
            tcs.TrySetResult(result);
        }
        public void AddCompleted(Action<AsyncOp> a)
        {
            if (a == null) return;
            if (isDone) PlayerLoopRunner.NextFrame(() => a(this)); else completed += a;
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator, IEquatable<AsyncOperationHandle<TObject>>
    {
        internal readonly AsyncOp m_Op;
        internal AsyncOperationHandle(AsyncOp op) => m_Op = op;
        public bool IsValid() => m_Op != null;
        /// <summary>
        /// On an invalid handle, Result gives default and Status gives None in this stub, while
        /// Addressables throws for an invalid handle.
        /// </summary>
        public TObject Result => m_Op?.result is TObject t ? t : default;
        public AsyncOperationStatus Status => m_Op?.status ?? AsyncOperationStatus.None;
        public bool IsDone => m_Op == null || m_Op.isDone;
        public float PercentComplete => m_Op?.percent ?? 0f;
        public Exception OperationException => m_Op?.exception;
        public string DebugName => m_Op?.debugName ?? "InvalidHandle";
        public Task<TObject> Task
        {
            get { var op = m_Op; return op.Task.ContinueWith(t => op.result is TObject r ? r : default, TaskContinuationOptions.ExecuteSynchronously); }
        }
        /// <summary>Raised on the main thread when the operation completes (on the next frame if it already has).</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var v = value; m_Op?.AddCompleted(op => v(new AsyncOperationHandle<TObject>(op))); }
            // Removing a handler does nothing in this stub, so a handler once added still runs,
            // unlike Addressables, which unsubscribes it.
            remove { }
        }
        /// <summary>Completes the operation now and returns its result.</summary>
        public TObject WaitForCompletion() { m_Op?.Finish(); return Result; }
        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) => new AsyncOperationHandle(h.m_Op);
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
        public bool Equals(AsyncOperationHandle<TObject> o) => m_Op == o.m_Op;
        public override bool Equals(object o) => o is AsyncOperationHandle<TObject> h && Equals(h);
        public override int GetHashCode() => m_Op?.GetHashCode() ?? 0;
    }

    public struct AsyncOperationHandle : IEnumerator, IEquatable<AsyncOperationHandle>
    {
        internal readonly AsyncOp m_Op;
        internal AsyncOperationHandle(AsyncOp op) => m_Op = op;
        public bool IsValid() => m_Op != null;
        public object Result => m_Op?.result;
        public AsyncOperationStatus Status => m_Op?.status ?? AsyncOperationStatus.None;
        public bool IsDone => m_Op == null || m_Op.isDone;
        public float PercentComplete => m_Op?.percent ?? 0f;
        public Exception OperationException => m_Op?.exception;
        public string DebugName => m_Op?.debugName ?? "InvalidHandle";
        public Task<object> Task => m_Op.Task;
        public event Action<AsyncOperationHandle> Completed
        {
            add { var v = value; m_Op?.AddCompleted(op => v(new AsyncOperationHandle(op))); }
            // As in the generic handle, removal is ignored here, while Addressables unsubscribes
            // the handler.
            remove { }
        }
        public object WaitForCompletion() { m_Op?.Finish(); return Result; }
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
        public bool Equals(AsyncOperationHandle o) => m_Op == o.m_Op;
        public override bool Equals(object o) => o is AsyncOperationHandle h && Equals(h);
        public override int GetHashCode() => m_Op?.GetHashCode() ?? 0;
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        internal SceneData m_Data;
        internal LoadSceneMode m_Mode;
        public Scene Scene => new Scene(m_Data);
        /// <summary>Activates a scene loaded with activateOnLoad false on the next frame: unloads the others (Single) and wakes its objects.</summary>
        public AsyncOperation ActivateAsync()
        {
            var op = new AsyncOperation();
            var (data, mode) = (m_Data, m_Mode);
            if (data == null || data.isLoaded) { op.Complete(); return op; }
            PlayerLoopRunner.NextFrame(() => { if (!data.isLoaded) PlayerLoopRunner.ActivateScene(data, mode); op.Complete(); });
            return op;
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key, Type type) : base($"Exception of type 'UnityEngine.AddressableAssets.InvalidKeyException' was thrown., Key={key}, Type={type}") { }
    }

    public static class Addressables
    {
        /// <summary>Frames a scene load takes, with PercentComplete advancing on each.</summary>
        public static int SceneLoadFrames { get; set; } = 4;

        static object Key(object key) => key is AssetReference r ? r.RuntimeKey : key;
        static string FilePath(object key) => key is string s ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, s) : null;

        static AsyncOperationHandle<T> Start<T>(object key, string debugName, Action<AsyncOp> run, int frames = 1)
        {
            var op = new AsyncOp { debugName = debugName, run = run };
            op.Start(frames);
            return new AsyncOperationHandle<T>(op);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            key = Key(key);
            return Start<TObject>(key, $"Resource<{typeof(TObject).Name}>({key})", op => op.result = LoadAsset(key, typeof(TObject)));
        }

        /// <summary>Assets loaded from files, one per key and type while the program runs (cleared by PlayerLoopRunner.Reset).</summary>
        internal static readonly System.Collections.Generic.Dictionary<(string, Type), Object> s_Loaded = new System.Collections.Generic.Dictionary<(string, Type), Object>();
        static object LoadAsset(object key, Type type)
        {
            var k = key as string ?? throw new InvalidKeyException(key, type);
            var registered = PlayerLoopRunner.LoadRegisteredAsset(k);
            if (registered != null)
                return type.IsInstanceOfType(registered) ? registered
                    : registered is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) ?? throw new InvalidKeyException(key, type)
                    : throw new InvalidKeyException(key, type);
            if (s_Loaded.TryGetValue((k, type), out var cached) && cached != null) return cached;
            var path = FilePath(k);
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = Path.GetFileNameWithoutExtension(k);
                if (File.Exists(path)) JsonConvert.PopulateObject(File.ReadAllText(path), so, UnityContractResolver.Settings);
                so.Init();
                asset = so;
            }
            else if ((type == typeof(Texture2D) || type == typeof(Sprite) || type == typeof(Texture)) && File.Exists(path))
            {
                var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(k) };
                if (!tex.LoadImage(File.ReadAllBytes(path))) throw new InvalidKeyException(key, type);
                asset = type == typeof(Sprite) ? (Object)Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
            }
            else throw new InvalidKeyException(key, type);
            return s_Loaded[(k, type)] = asset;
        }

        /// <summary>
        /// The priority argument is ignored in this stub, while Addressables passes it on to the
        /// scene load.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            key = Key(key);
            return Start<SceneInstance>(key, $"Scene({key})", op =>
            {
                if (!(key is string k) || !PlayerLoopRunner.s_AddressScenes.TryGetValue(k, out var entry)) throw new InvalidKeyException(key, typeof(SceneInstance));
                var data = PlayerLoopRunner.BuildScene(entry.name, -1, entry.builder);
                if (activateOnLoad) PlayerLoopRunner.ActivateScene(data, loadMode);
                op.result = new SceneInstance { m_Data = data, m_Mode = loadMode };
            }, SceneLoadFrames);
        }

        /// <summary>0 for keys the start registered (and asset files present): nothing to download.</summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
        {
            key = Key(key);
            return Start<long>(key, $"DownloadSize({key})", op =>
            {
                if (!PlayerLoopRunner.IsRegistered(key) && !(FilePath(key) is string p && File.Exists(p))) throw new InvalidKeyException(key, typeof(long));
                op.result = 0L;
            });
        }


        /// <summary>Drops the handle's reference; pending operations still complete and raise Completed.</summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { if (handle.m_Op != null) handle.m_Op.refCount--; }
        /// <summary>
        /// Nothing is unloaded when refCount reaches zero, and the handle stays valid afterwards,
        /// unlike Addressables, where the last release frees the operation and IsValid then returns
        /// false.
        /// </summary>
        public static void Release(AsyncOperationHandle handle) { if (handle.m_Op != null) handle.m_Op.refCount--; }
    }

    [Serializable, JsonConverter(typeof(AssetReferenceConverter))]
    public class AssetReference
    {
        [SerializeField] protected internal string m_AssetGUID = "";

        public AssetReference() { }
        public AssetReference(string guid) => m_AssetGUID = guid;
        public virtual object RuntimeKey => m_AssetGUID;
        /// <summary>
        /// Each call starts a fresh, untracked load in this stub, unlike Addressables, where the
        /// reference keeps its operation handle and reports an error when it is loaded again before
        /// release.
        /// </summary>
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() => Addressables.LoadAssetAsync<TObject>(RuntimeKey);
        public override string ToString() => $"[{m_AssetGUID}]";
    }

    [Serializable, JsonConverter(typeof(AssetReferenceConverter))]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT() { }
        public AssetReferenceT(string guid) : base(guid) { }
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
    }

    [Serializable, JsonConverter(typeof(AssetReferenceConverter))]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject() { }
        public AssetReferenceGameObject(string guid) : base(guid) { }
    }

    /// <summary>Reads an asset reference written as its key ("key") or as {"m_AssetGUID": "key"}.</summary>
    internal sealed class AssetReferenceConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => typeof(AssetReference).IsAssignableFrom(objectType);
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            if (token.Type == JTokenType.Null) return null;
            var r = (AssetReference)Activator.CreateInstance(objectType, true);
            r.m_AssetGUID = token.Type == JTokenType.String ? (string)token : (string)token["m_AssetGUID"] ?? "";
            return r;
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
            new JObject { ["m_AssetGUID"] = ((AssetReference)value).m_AssetGUID }.WriteTo(writer);
    }
}
