// Stand-in for the StringEnum package, which is not served here: enum-like classes whose members
// carry a string value, compare by that value and convert to it implicitly.
using System;

namespace StringEnum
{
    public abstract class StringEnum<T> : IEquatable<T> where T : StringEnum<T>, new()
    {
        public string Value { get; private set; }

        protected static T Create(string value) => new T { Value = value };

        public static implicit operator string(StringEnum<T> stringEnum) => stringEnum?.Value;

        public bool Equals(T other) => other is not null && Value == other.Value;

        public override bool Equals(object obj) => obj is T other && Equals(other);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override string ToString() => Value;
    }
}
