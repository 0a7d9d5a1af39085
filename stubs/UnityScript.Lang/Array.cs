// Stand-in for the UnityScript runtime (UnityScript.Lang), holding only the members that src/ calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
    /// <summary>UnityScript's growable, untyped array.</summary>
    public class Array : IEnumerable
    {
        readonly List<object> items = new List<object>();

        public int length => items.Count;

        public object this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        /// <summary>Appends the value and answers the new length.</summary>
        public int Push(object value)
        {
            items.Add(value);
            return items.Count;
        }

        public void RemoveAt(int index) => items.RemoveAt(index);

        public void Clear() => items.Clear();

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public static class Extensions
    {
        public static int get_length(System.Array array) => array.Length;
    }

    public static class UnityRuntimeServices
    {
        /// <summary>An enumerator over anything a for-in loop takes: null gives an empty one, a list one that can write back.</summary>
        public static IEnumerator GetEnumerator(object value)
        {
            if (value == null) return new object[0].GetEnumerator();
            if (value is IList list) return new ListEnumerator(list);
            if (value is IEnumerable enumerable) return enumerable.GetEnumerator();
            if (value is IEnumerator enumerator) return enumerator;
            throw new System.ArgumentException("Cannot iterate over " + value.GetType());
        }

        /// <summary>Writes a changed loop value back into the list being enumerated.</summary>
        public static void Update(IEnumerator enumerator, object newValue)
        {
            if (enumerator is ListEnumerator listEnumerator) listEnumerator.Set(newValue);
        }

        public static System.Type GetTypeOf(object value) => value?.GetType();

        class ListEnumerator : IEnumerator
        {
            readonly IList list;
            int index = -1;

            public ListEnumerator(IList list) { this.list = list; }

            public object Current => list[index];

            public bool MoveNext() => ++index < list.Count;

            public void Reset() => index = -1;

            public void Set(object value)
            {
                if (!list.IsReadOnly || list is System.Array) list[index] = value;
            }
        }
    }
}
