// Stand-in for Unity.Collections: Allocator, NativeArray and NativeList (managed arrays and lists
// behind a handle, so copies share their data as Unity's containers do) and the job attributes
// ReadOnly and GenerateTestsForBurstCompatibility (plain markers).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4 }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
    public sealed class GenerateTestsForBurstCompatibilityAttribute : Attribute { }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        internal T[] m_Array;
        /// <summary>
        /// The allocator is ignored here, so Invalid and None work, whereas Unity's NativeArray
        /// throws an ArgumentException for them.
        /// </summary>
        public NativeArray(int length, Allocator allocator) => m_Array = new T[length];
        public NativeArray(T[] array, Allocator allocator) => m_Array = (T[])array.Clone();
        public bool IsCreated => m_Array != null;
        public int Length => Array().Length;
        public T this[int index] { get => Array()[index]; set => Array()[index] = value; }
        public T[] ToArray() => (T[])Array().Clone();
        /// <summary>
        /// Only this copy loses the array: other copies of the struct keep reading and writing it,
        /// whereas Unity's safety checks make every copy throw once one is disposed.
        /// </summary>
        public void Dispose() { Array(); m_Array = null; }
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Array()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        T[] Array() => m_Array ?? throw new ObjectDisposedException("The NativeArray has been deallocated or was never allocated.");
    }

    public struct NativeList<T> : IDisposable where T : struct
    {
        internal sealed class Data { public List<T> list; }
        Data m_Data;
        public NativeList(Allocator allocator) : this(1, allocator) { }
        public NativeList(int initialCapacity, Allocator allocator) => m_Data = new Data { list = new List<T>(Math.Max(1, initialCapacity)) };
        public bool IsCreated => m_Data?.list != null;
        public int Length => List().Count;
        public int Capacity => List().Capacity;
        public T this[int index] { get => List()[index]; set => List()[index] = value; }
        public void Add(in T value) => List().Add(value);
        public void Clear() => List().Clear();
        public void RemoveAt(int index) => List().RemoveAt(index);
        /// <summary>Frees the list; every copy of this handle sees it freed.</summary>
        public void Dispose() { List(); m_Data.list = null; }
        public ParallelWriter AsParallelWriter() => new ParallelWriter { m_Data = m_Data };
        List<T> List() => m_Data?.list ?? throw new ObjectDisposedException("The NativeList has been deallocated or was never allocated.");

        /// <summary>Adds from jobs; the list never grows, so adding past its capacity throws.</summary>
        public struct ParallelWriter
        {
            internal Data m_Data;
            public void AddNoResize(T value)
            {
                var list = m_Data?.list ?? throw new ObjectDisposedException("The NativeList has been deallocated.");
                if (list.Count >= list.Capacity) throw new InvalidOperationException($"AddNoResize assumes that list capacity is sufficient (Capacity {list.Capacity}, Length {list.Count})!");
                list.Add(value);
            }
        }
    }
}
