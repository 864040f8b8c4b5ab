// Stand-in for Unity.Entities' IJobEntity: the job's Execute runs at once, on the main thread, for
// each entity the query matches (in index order), on one copy of the job. Execute's parameters are
// bound by type: Entity, components (in or ref; ref ones are written back) and DynamicBuffers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Unity.Jobs;

namespace Unity.Entities
{
    /// <summary>A job with an Execute method whose parameters name what it reads and writes of each entity.</summary>
    public interface IJobEntity { }

    public static class IJobEntityExtensions
    {
        /// <summary>
        /// Both Schedule and ScheduleParallel here run the job at once on the calling thread,
        /// ignore dependsOn and return a default, already complete handle; Unity queues the job for
        /// worker threads and returns a handle that completes later.
        /// </summary>
        public static JobHandle ScheduleParallel<T>(this T jobData, EntityQuery query, JobHandle dependsOn) where T : struct, IJobEntity
        {
            Run(jobData, query);
            return default;
        }
        public static JobHandle Schedule<T>(this T jobData, EntityQuery query, JobHandle dependsOn) where T : struct, IJobEntity
        {
            Run(jobData, query);
            return default;
        }
        public static void Run<T>(this T jobData, EntityQuery query) where T : struct, IJobEntity
        {
            var records = query.EntityManager.m_Records;
            var execute = JobEntityRunner<T>.Execute;
            foreach (var entity in query.Match())
                execute(ref jobData, entity, records[entity.Index].Components);
        }
    }

    /// <summary>Execute, compiled once per job type into a call that fetches and writes back the components.</summary>
    static class JobEntityRunner<T> where T : struct
    {
        internal delegate void Invoker(ref T job, Entity entity, Dictionary<Type, object> components);
        internal static readonly Invoker Execute = Build();

        static Invoker Build()
        {
            var method = typeof(T).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(m => m.Name == "Execute")
                ?? throw new InvalidOperationException($"{typeof(T).FullName} has no Execute method.");
            var job = Expression.Parameter(typeof(T).MakeByRefType(), "job");
            var entity = Expression.Parameter(typeof(Entity), "entity");
            var components = Expression.Parameter(typeof(Dictionary<Type, object>), "components");
            var get = typeof(JobEntityRunner<T>).GetMethod(nameof(Get), BindingFlags.Static | BindingFlags.NonPublic);
            var set = typeof(Dictionary<Type, object>).GetProperty("Item").GetSetMethod();
            var locals = new List<ParameterExpression>();
            var body = new List<Expression>();
            var after = new List<Expression>();
            var args = new List<Expression>();
            foreach (var p in method.GetParameters())
            {
                var type = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
                var local = Expression.Variable(type, p.Name);
                locals.Add(local);
                args.Add(local);
                if (type == typeof(Entity)) { body.Add(Expression.Assign(local, entity)); continue; }
                bool buffer = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(DynamicBuffer<>);
                var stored = buffer ? type.GetGenericArguments()[0] : type;
                Expression value = Expression.Call(get, components, entity, Expression.Constant(stored, typeof(Type)));
                value = buffer
                    ? Expression.New(type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).Single(), Expression.Convert(value, typeof(List<>).MakeGenericType(stored)))
                    : (Expression)Expression.Convert(value, type);
                body.Add(Expression.Assign(local, value));
                if (p.ParameterType.IsByRef && !p.IsIn && !buffer)
                    after.Add(Expression.Call(components, set, Expression.Constant(type, typeof(Type)), Expression.Convert(local, typeof(object))));
            }
            body.Add(Expression.Call(job, method, args));
            body.AddRange(after);
            return Expression.Lambda<Invoker>(Expression.Block(locals, body), job, entity, components).Compile();
        }
        static object Get(Dictionary<Type, object> components, Entity entity, Type type) => components.TryGetValue(type, out var value) ? value
            : throw new ArgumentException($"{typeof(T).Name}.Execute needs a {type.Name}, which the entity {entity} does not have (the query should require it).");
    }
}
