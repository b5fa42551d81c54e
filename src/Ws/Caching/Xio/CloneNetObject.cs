/*
 * GenericClone empties the table of copies, then passes the root to Copy, which recurses through
 * array elements and fields. Copy records each new array or object in that table before filling
 * it. A cycle or a second path to an object therefore ends at the copy already made. The table
 * lives on the instance and every GenericClone call resets it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Deep copies an object graph by its fields. Strings, primitives, types, delegates and
    /// objects that stand for outside resources (MarshalByRefObject, critical finalizer objects
    /// such as handles) are shared, not copied. Shared references stay shared in the copy.
    /// </summary>
    internal class CloneNetObject
    {
        private readonly Dictionary<object, object> copies = new Dictionary<object, object>(new IdentityComparer());

        public void GenericClone<T>(ref T src, ref T dest)
        {
            copies.Clear();
            dest = (T)Copy(src);
        }

        private object Copy(object o)
        {
            if (o == null) return null;
            Type t = o.GetType();
            if (t.IsPrimitive || t.IsEnum || o is string || o is decimal || o is Type || o is Delegate
                || o is MarshalByRefObject || o is CriticalFinalizerObject || t.IsPointer)
            {
                return o;
            }
            object done;
            if (copies.TryGetValue(o, out done)) return done;
            Array array = o as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                copies[o] = copy;
                // Clone has already copied primitive elements by value. Other element types,
                // strings and structs included, go through Copy one element at a time.
                if (!t.GetElementType().IsPrimitive)
                {
                    // Turns the flat position i into one index per dimension, with the last
                    // dimension moving fastest, each offset by its lower bound. For a 2x3 array
                    // with lower bounds 0, i = 4 gives index [1, 1].
                    int[] index = new int[array.Rank];
                    for (long i = 0; i < array.LongLength; i++)
                    {
                        long rest = i;
                        for (int d = array.Rank - 1; d >= 0; d--)
                        {
                            int len = array.GetLength(d);
                            index[d] = array.GetLowerBound(d) + (int)(rest % len);
                            rest /= len;
                        }
                        copy.SetValue(Copy(array.GetValue(index)), index);
                    }
                }
                return copy;
            }
            // Built without running any constructor, so only the fields copied below give it
            // state.
            object result = FormatterServices.GetUninitializedObject(t);
            copies[o] = result;
            // With DeclaredOnly on each type up the chain, the private fields of base classes are
            // reached, and each field is visited once.
            for (Type c = t; c != null; c = c.BaseType)
            {
                foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(result, Copy(f.GetValue(o)));
                }
            }
            return result;
        }

        /// <summary>
        /// Matches by reference, so distinct objects that override Equals to be equal still get
        /// separate copies.
        /// </summary>
        private sealed class IdentityComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object a, object b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(object o)
            {
                return RuntimeHelpers.GetHashCode(o);
            }
        }
    }
}
