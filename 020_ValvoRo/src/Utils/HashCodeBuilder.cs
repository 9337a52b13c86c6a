using System;
using System.Collections;
using System.Collections.Generic;

namespace ValvoRo.Utils
{
    /// <summary>
    /// Helper class that creates or updates hash codes.
    /// </summary>
    public class HashCodeBuilder
    {
        /// <summary>
        /// Running hash; starts from initialHashCode.
        /// </summary>
        private int hash;
        /// <summary>
        /// Number of values added so far; mixing it in makes the hash depend on the order of added
        /// values.
        /// </summary>
        private int counter;

        /// <summary>
        /// Initializes a new instance of the <see cref="HashCodeBuilder"/> class.
        /// </summary>
        /// <param name="initialHashCode">Initial hash code.</param>
        public HashCodeBuilder(int initialHashCode = default(int))
        {
            this.hash = initialHashCode;
            this.counter = 0;
        }

        /// <summary>
        /// Gets current hash code.
        /// </summary>
        public int Hash => this.hash;

        /// <summary>
        /// Converts the builder to its current hash code.
        /// </summary>
        /// <param name="hashCodeBuilder">The hash code builder instance.</param>
        /// <returns>Current hash code</returns>
        public static implicit operator int(HashCodeBuilder hashCodeBuilder)
        {
            // A null builder throws NullReferenceException here.
            return hashCodeBuilder.hash;
        }

        /// <summary>
        /// Adds the specifed object.
        /// </summary>
        /// <param name="obj">The object.</param>
        public void Add(object obj)
        {
            // A null object contributes 0 but still advances the counter.
            this.UpdateHash(obj?.GetHashCode() ?? 0);
        }

        /// <summary>
        /// Adds the specifed object by using eqaulity comparer.
        /// </summary>
        /// <typeparam name="T">The type of the object.</typeparam>
        /// <param name="obj">The object.</param>
        /// <param name="equalityComparer">The equality comparer. If it is null then zero is added.</param>
        public void Add<T>(T obj, IEqualityComparer<T> equalityComparer)
        {
            // With no comparer, 0 is added even when obj is not null.
            this.UpdateHash(equalityComparer?.GetHashCode(obj) ?? 0);
        }

        /// <summary>
        /// Adds the specified objects.
        /// </summary>
        /// <param name="objects">The objects.</param>
        public void Add(Array objects)
        {
            // A null array adds nothing and leaves the counter unchanged, whereas an empty element
            // adds 0.
            if (objects != null)
            {
                foreach (var obj in objects)
                {
                    this.UpdateHash(obj?.GetHashCode() ?? 0);
                }
            }
        }

        /// <summary>
        /// Adds the specifed integer value.
        /// </summary>
        /// <param name="integer">The integer.</param>
        public void Add(int integer)
        {
            this.UpdateHash(integer.GetHashCode());
        }

        /// <summary>
        /// Adds the specifed long integer value.
        /// </summary>
        /// <param name="longInteger">The long integer.</param>
        public void Add(long longInteger)
        {
            this.UpdateHash(longInteger.GetHashCode());
        }

        /// <summary>
        /// Adds the specifed double-precision floating-point number.
        /// </summary>
        /// <param name="doubleNumber">The double-precision floating-point number.</param>
        public void Add(double doubleNumber)
        {
            this.UpdateHash(doubleNumber.GetHashCode());
        }

        /// <summary>
        /// Adds the specifed string value.
        /// </summary>
        /// <param name="stringValue">The string value.</param>
        public void Add(string stringValue)
        {
            // string.GetHashCode can be randomised per process in .NET Core, so the result should
            // not be persisted.
            this.UpdateHash(stringValue?.GetHashCode() ?? 0);
        }

        /// <summary>
        /// Tries to update current hash code with a new one.
        /// </summary>
        /// <param name="newHash">New hash code.</param>
        private void UpdateHash(int newHash)
        {
            // The multiplication is done in long to avoid overflow. Example: with hash 1, counter
            // 0 and newHash 5, the result is 31 ^ 5 = 26.
            var longHash = ((long)this.hash * 31) ^ (newHash + this.counter);
            // Folds the upper 32 bits into the lower ones so the overflow bits still affect the
            // int result.
            this.hash = (int)(longHash >> 32) ^ (int)longHash;
            this.counter++;
        }
    }
}
