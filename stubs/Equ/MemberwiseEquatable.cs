/*
 * Stand-in for the Equ library: value equality that compares every instance field of the runtime
 * type and its bases (auto-property backing fields included), skipping fields marked with
 * MemberwiseEqualityIgnoreAttribute. Arrays and other non-string sequences are compared item by
 * item. It declares no public properties, so serializers that reflect over subclasses see none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Equ
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class MemberwiseEqualityIgnoreAttribute : Attribute
    {
    }

    public abstract class MemberwiseEquatable<T> : IEquatable<T>
    {
        public bool Equals(T other)
        {
            if (other == null || other.GetType() != GetType())
            {
                return false;
            }

            return ReferenceEquals(this, other) || Fields(GetType()).All(f => ValuesEqual(f.GetValue(this), f.GetValue(other)));
        }

        public override bool Equals(object obj)
        {
            return obj is T && Equals((T)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                foreach (FieldInfo field in Fields(GetType()))
                {
                    hash = hash * 31 + ValueHash(field.GetValue(this));
                }

                return hash;
            }
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsDefined(typeof(MemberwiseEqualityIgnoreAttribute), false))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static bool ValuesEqual(object a, object b)
        {
            if (a is IEnumerable && !(a is string) && b is IEnumerable && !(b is string))
            {
                return ((IEnumerable)a).Cast<object>().SequenceEqual(((IEnumerable)b).Cast<object>());
            }

            return Equals(a, b);
        }

        private static int ValueHash(object value)
        {
            if (value is IEnumerable && !(value is string))
            {
                return ((IEnumerable)value).Cast<object>().Aggregate(19, (h, item) => unchecked(h * 31 + (item?.GetHashCode() ?? 0)));
            }

            return value?.GetHashCode() ?? 0;
        }
    }
}
