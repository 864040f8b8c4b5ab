// Stand-in for the AutoAuthoring plug-in: authoring MonoBehaviours that hold a component's fields
// (AutoAuthoring<T> for struct components, ManagedAutoAuthoring<T> for class components) and bake
// it onto an entity of the default world when their GameObject wakes in a scene (again into each
// new default world while they live), removing it when they are destroyed. Entity fields of the
// component are set from GameObjects named in EntityReferences: a GameObject outside any scene (a
// prefab) becomes a Prefab entity, with its children as entities (Parent, LocalTransform,
// LocalToWorld) and all of them in its LinkedEntityGroup; inactive objects are baked Disabled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace AutoAuthoring
{
    /// <summary>The GameObject an Entity field of the authored component refers to.</summary>
    [Serializable]
    public class EntityReference
    {
        public string field;
        public GameObject gameObject;
    }

    public abstract class AutoAuthoringBase : MonoBehaviour
    {
        /// <summary>GameObjects for the component's Entity fields, by field name.</summary>
        public List<EntityReference> EntityReferences = new List<EntityReference>();

        /// <summary>Names the GameObject (a prefab, or an object in the scene) an Entity field bakes from.</summary>
        public void SetEntityReference(string field, GameObject gameObject)
        {
            EntityReferences.RemoveAll(r => r.field == field);
            EntityReferences.Add(new EntityReference { field = field, gameObject = gameObject });
        }

        /// <summary>The baked component's value, with its Entity fields resolved by the baker.</summary>
        internal abstract object BakeValue(Baker baker);

        static readonly List<AutoAuthoringBase> s_Live = new List<AutoAuthoringBase>();
        World m_World;
        readonly List<GameObject> m_Used = new List<GameObject>();
        Entity m_Entity;
        Type m_BakedType;

        static AutoAuthoringBase() => DefaultWorldInitialization.DefaultWorldInitialized += world =>
        {
            foreach (var a in s_Live.ToArray()) a.Bake(world);
        };

        private void Awake()
        {
            s_Live.Add(this);
            if (World.DefaultGameObjectInjectionWorld is World world && world.IsCreated) Bake(world);
        }

        private void OnDestroy()
        {
            s_Live.Remove(this);
            Unbake();
        }

        void Bake(World world)
        {
            Unbake();
            var baker = Baker.For(world);
            var value = BakeValue(baker);
            m_World = world;
            m_Entity = baker.Use(gameObject, false, m_Used);
            m_BakedType = value.GetType();
            if (m_BakedType.IsValueType) world.EntityManager.SetBoxed(m_Entity, m_BakedType, value, true);
            else world.EntityManager.AddComponentObject(m_Entity, value);
            m_Used.AddRange(baker.Referenced);
        }

        void Unbake()
        {
            if (m_World == null) return;
            if (m_World.IsCreated)
            {
                var baker = Baker.For(m_World);
                if (m_World.EntityManager.Exists(m_Entity)) m_World.EntityManager.RemoveComponent(m_Entity, m_BakedType);
                foreach (var go in m_Used) baker.Release(go);
            }
            m_Used.Clear();
            m_World = null;
        }

        /// <summary>A world's entities made from GameObjects, shared by the authorings that use them.</summary>
        internal sealed class Baker
        {
            static readonly Dictionary<World, Baker> s_Bakers = new Dictionary<World, Baker>();
            readonly World m_World;
            readonly Dictionary<GameObject, (Entity entity, int uses)> m_Entities = new Dictionary<GameObject, (Entity, int)>();
            internal readonly List<GameObject> Referenced = new List<GameObject>();
            Baker(World world) => m_World = world;

            internal static Baker For(World world)
            {
                foreach (var w in s_Bakers.Keys.Where(w => !w.IsCreated).ToList()) s_Bakers.Remove(w);
                if (!s_Bakers.TryGetValue(world, out var b)) s_Bakers[world] = b = new Baker(world);
                b.Referenced.Clear();
                return b;
            }

            /// <summary>The entity of a GameObject an Entity field names (made with its transform and hierarchy).</summary>
            internal Entity GetEntity(GameObject go)
            {
                if (go == null) return Entity.Null;
                Referenced.Add(go);
                return Use(go, true, null);
            }

            internal Entity Use(GameObject go, bool withTransforms, List<GameObject> used)
            {
                used?.Add(go);
                if (m_Entities.TryGetValue(go, out var known) && m_World.EntityManager.Exists(known.entity))
                {
                    m_Entities[go] = (known.entity, known.uses + 1);
                    return known.entity;
                }
                var em = m_World.EntityManager;
                Entity entity;
                if (withTransforms)
                {
                    bool prefab = go.transform.root.gameObject.m_Scene == null;
                    var group = new List<Entity>();
                    entity = Convert(go.transform, Entity.Null, group, prefab);
                    var leg = em.AddBuffer<LinkedEntityGroup>(entity);
                    foreach (var e in group) leg.Add(new LinkedEntityGroup { Value = e });
                }
                else
                {
                    entity = em.CreateEntity();
                    if (!go.activeInHierarchy) em.AddComponent<Disabled>(entity);
                }
                m_Entities[go] = (entity, 1);
                return entity;
            }

            Entity Convert(Transform t, Entity parent, List<Entity> group, bool prefab)
            {
                var em = m_World.EntityManager;
                var e = em.CreateEntity();
                group.Add(e);
                bool root = parent == Entity.Null;
                var p = root ? t.position : t.localPosition;
                var r = root ? t.rotation : t.localRotation;
                var s = root ? t.lossyScale.x : t.localScale.x;
                em.AddComponentData(e, LocalTransform.FromPositionRotationScale(new float3(p.x, p.y, p.z), new quaternion(r.x, r.y, r.z, r.w), s));
                var wp = t.position; var wr = t.rotation;
                em.AddComponentData(e, new LocalToWorld { Value = math.TRS(new float3(wp.x, wp.y, wp.z), new quaternion(wr.x, wr.y, wr.z, wr.w), t.lossyScale.x) });
                if (!root) em.AddComponentData(e, new Parent { Value = parent });
                if (prefab) em.AddComponent<Prefab>(e);
                if (!t.gameObject.activeInHierarchy) em.AddComponent<Disabled>(e);
                foreach (Transform child in t) Convert(child, e, group, prefab);
                return e;
            }

            /// <summary>One user less; the entity (with its group) goes when nobody uses it.</summary>
            internal void Release(GameObject go)
            {
                if (ReferenceEquals(go, null) || !m_Entities.TryGetValue(go, out var known)) return;
                if (known.uses > 1) { m_Entities[go] = (known.entity, known.uses - 1); return; }
                m_Entities.Remove(go);
                m_World.EntityManager.DestroyEntity(known.entity);
            }
        }

        static readonly Dictionary<Type, FieldInfo[]> s_EntityFields = new Dictionary<Type, FieldInfo[]>();
        /// <summary>Sets the Entity fields of a boxed struct or an object from EntityReferences.</summary>
        internal object ResolveEntities(object value, Baker baker)
        {
            var t = value.GetType();
            if (!s_EntityFields.TryGetValue(t, out var fields))
                s_EntityFields[t] = fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(Entity)).ToArray();
            foreach (var f in fields)
                f.SetValue(value, baker.GetEntity(EntityReferences.LastOrDefault(r => r.field == f.Name)?.gameObject));
            return value;
        }
    }

    /// <summary>Authoring for a struct component: ComponentData holds its fields, EntityReferences its Entity fields.</summary>
    public abstract class AutoAuthoring<T> : AutoAuthoringBase where T : unmanaged, IComponentData
    {
        public T ComponentData;
        internal override object BakeValue(Baker baker) => ResolveEntities(ComponentData, baker);
    }

    /// <summary>Authoring for a class (managed) component; the baked component is a copy of ComponentData.</summary>
    public abstract class ManagedAutoAuthoring<T> : AutoAuthoringBase where T : class, IComponentData, new()
    {
        public T ComponentData = new T();
        static readonly MethodInfo s_Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal override object BakeValue(Baker baker) => ResolveEntities(s_Clone.Invoke(ComponentData ?? new T(), null), baker);
    }
}
