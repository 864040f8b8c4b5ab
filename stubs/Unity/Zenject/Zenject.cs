// Stand-in for the Zenject dependency-injection plug-in: a small working container with the
// bindings, injection, prefab instantiation, installers and scene context the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    public class DiContainer
    {
        private class Binding
        {
            public Type Type;
            public object Id;
            public Type WhenInjectedInto;
            public bool HasInstance;
            public object Instance;
        }

        private readonly List<Binding> _bindings = new();
        private readonly DiContainer _parent;

        public DiContainer(DiContainer parent = null)
        {
            _parent = parent;
        }

        public ConcreteIdBinderGeneric<T> Bind<T>()
        {
            var binding = new Binding { Type = typeof(T) };
            _bindings.Add(binding);
            return new ConcreteIdBinderGeneric<T>(
                id => binding.Id = id,
                instance => { binding.Instance = instance; binding.HasInstance = true; },
                target => binding.WhenInjectedInto = target);
        }

        public T Resolve<T>() => (T)Resolve(typeof(T), null, null);
        public T ResolveId<T>(object id) => (T)Resolve(typeof(T), id, null);

        public bool HasBinding<T>() => Find(typeof(T), null, null) != null;

        /// <summary>
        /// Several matching bindings are allowed here, and the last one added wins. Zenject's
        /// Resolve throws when more than one binding matches.
        /// </summary>
        private Binding Find(Type type, object id, Type injectedInto) =>
            _bindings.LastOrDefault(b => b.Type == type && Equals(b.Id, id)
                && (b.WhenInjectedInto == null || (injectedInto != null && b.WhenInjectedInto.IsAssignableFrom(injectedInto))));

        private object Resolve(Type type, object id, Type injectedInto)
        {
            if (type == typeof(DiContainer) && id == null)
                return this;
            var binding = Find(type, id, injectedInto);
            if (binding == null)
                return _parent != null ? _parent.Resolve(type, id, injectedInto)
                    : throw new ZenjectException($"Unable to resolve '{type.Name}'{(id != null ? $" with ID '{id}'" : "")}{(injectedInto != null ? $" while injecting into '{injectedInto.Name}'" : "")}.");
            // Only a parameterless constructor is called, and no constructor parameters are
            // injected, unlike Zenject. A binding made without FromInstance also stays one shared
            // instance here, where Zenject's default scope makes a new one per resolve.
            if (!binding.HasInstance)
            {
                // AsSingle and AsCached make the instance on first use and keep it.
                binding.Instance = Activator.CreateInstance(type);
                binding.HasInstance = true;
                Inject(binding.Instance);
            }
            return binding.Instance;
        }

        /// <summary>
        /// Fills the [Inject] fields and properties of the object and its base classes.
        /// </summary>
        public void Inject(object target)
        {
            var type = target.GetType();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var member in t.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attribute = member.GetCustomAttribute<InjectAttribute>();
                    if (attribute == null)
                        continue;
                    // Methods run as GetMembers meets them, derived class first, possibly before
                    // the fields. Zenject injects fields and properties before it calls inject
                    // methods.
                    if (member is MethodInfo method)
                    {
                        method.Invoke(target, method.GetParameters().Select(p => Resolve(p.ParameterType, null, type)).ToArray());
                        continue;
                    }
                    var memberType = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                    object value;
                    try
                    {
                        value = Resolve(memberType, attribute.Id, type);
                    }
                    catch (ZenjectException) when (attribute.Optional)
                    {
                        continue;
                    }
                    if (member is FieldInfo field)
                        field.SetValue(target, value);
                    else
                        ((PropertyInfo)member).SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// Injects every component of the object and its children, active or not.
        /// </summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var component in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                Inject(component);
        }

        /// <summary>
        /// The copy is injected before its Awake runs, as the prefab is copied inactive.
        /// </summary>
        public GameObject InstantiatePrefab(Object prefab, Transform parent = null)
        {
            var original = prefab as GameObject ?? ((Component)prefab).gameObject;
            var wasActive = original.activeSelf;
            original.SetActive(false);
            var copy = Object.Instantiate(original, parent);
            original.SetActive(wasActive);
            InjectGameObject(copy);
            copy.SetActive(wasActive);
            return copy;
        }
    }

    public class ConcreteIdBinderGeneric<T>
    {
        private readonly Action<object> _setId;
        private readonly Action<object> _setInstance;
        private readonly Action<Type> _setTarget;

        internal ConcreteIdBinderGeneric(Action<object> setId, Action<object> setInstance, Action<Type> setTarget)
        {
            _setId = setId;
            _setInstance = setInstance;
            _setTarget = setTarget;
        }

        public ConcreteIdBinderGeneric<T> WithId(object id)
        {
            _setId(id);
            return this;
        }

        public ConcreteIdBinderGeneric<T> FromInstance(T instance)
        {
            _setInstance(instance);
            return this;
        }

        /// <summary>
        /// Both return the binder unchanged. The caching in Resolve applies to every binding,
        /// whatever scope is named.
        /// </summary>
        public ConcreteIdBinderGeneric<T> AsSingle() => this;
        public ConcreteIdBinderGeneric<T> AsCached() => this;

        public ConcreteIdBinderGeneric<T> WhenInjectedInto<TTarget>()
        {
            _setTarget(typeof(TTarget));
            return this;
        }
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        [Inject] protected DiContainer Container;

        public abstract void InstallBindings();
    }

    /// <summary>
    /// Runs its installers into a new container, then injects every object of its scene. With
    /// autoRun it does so in its Awake; otherwise whoever loads the scene calls Run.
    /// </summary>
    public class SceneContext : MonoBehaviour
    {
        public bool autoRun = true;
        public List<MonoInstaller> Installers = new();

        public DiContainer Container { get; private set; }
        public bool HasInitialized { get; private set; }

        private void Awake()
        {
            if (autoRun && !HasInitialized)
                Run();
        }

        public void Run()
        {
            if (HasInitialized)
                throw new ZenjectException("SceneContext already initialized");
            HasInitialized = true;
            Container = new DiContainer();
            foreach (var installer in Installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var root in gameObject.scene.GetRootGameObjects())
                Container.InjectGameObject(root);
        }
    }
}
