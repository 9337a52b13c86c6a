namespace QUALETRO.Types.Utilities
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Builds a hash step by step; a counter is mixed in on each step, so the position of each
    /// value matters.
    /// </summary>
    public class HashCodeBuilder
    {
        private int hash;
        private int counter;

        public HashCodeBuilder(int initialHashCode = 0)
        {
            hash = initialHashCode;
            counter = 0;
        }

        /// <summary>
        /// returns the current computed 32 bit HashCode
        /// </summary>
        public int Hash
        {
            get { return hash; }
        }

        /// <summary>
        /// Lets a builder be used directly wherever an int is expected.
        /// </summary>
        public static implicit operator int(HashCodeBuilder hashCodeBuilder)
        {
            return hashCodeBuilder.hash;
        }

        /// <summary>
        /// This default generator does not use the IEqualityComparer.
        /// </summary>
        /// <param name="obj">The object to be hashed</param>
        /// <returns>The resulting  32 bit hash.</returns>
        public static int DefaultHashCodeGenerator(object obj)
        {
            if (obj == null) return 0;
            return obj.GetHashCode();
        }

        /// <summary>
        /// Add an object to the hash.
        /// 
        /// If null is passed with the default generator, it is hashed as 0. Hashing of sequences of null objects will
        /// produce different results than hashing  an empty sequence.
        /// </summary>
        /// <param name="obj">object to be added</param>
        /// <param name="hashCodeGen">generator to use on the object to be hashed</param>
        public HashCodeBuilder Add(object obj, HashCodeGeneratorDelegate hashCodeGen = null)
        {
            UpdateHash((hashCodeGen ?? DefaultHashCodeGenerator)(obj));
            return this;
        }

        /// <summary>
        /// Add an object to the hash, first converting to a specific type so the 
        /// generators behave as expected.
        /// </summary>
        /// <param name="obj">the object to be added to the hash</param>
        /// <param name="equalityComparer">the EqualityComparer to be used to produce the hash</param>
        /// <remarks>
        /// If the equality comparer is null, the object is hashed as 0.
        /// </remarks>
        public HashCodeBuilder Add<T>(T obj, IEqualityComparer<T> equalityComparer)
        { 
            // A null comparer adds 0, but it still advances the counter.
            UpdateHash(equalityComparer != null ? equalityComparer.GetHashCode(obj) : 0);
            return this;
        }

        /// <summary>
        /// Add a sequence of items to the hash code.
        /// 
        /// With the default generator, null items in the collection are hashed as 0.
        /// A null collection is a no-op.
        /// </summary>
        /// <param name="objects">the sequence of objects to be added</param>
        /// <param name="hashCodeGen">The hashcode generator to be applied to each object in the collection</param>
        public HashCodeBuilder Add<T>(IEnumerable<T> objects, HashCodeGeneratorDelegate hashCodeGen = null)
        {
            // A null sequence leaves both the hash and the counter unchanged, while an empty one
            // does the same; null items still advance the counter.
            if (objects != null)
                foreach (var obj in objects)
                    UpdateHash((hashCodeGen ?? DefaultHashCodeGenerator)(obj));
            return this;
        }

        /// <summary>
        /// Add an integer to the hash.
        /// </summary>
        /// <param name="integer">the value to be added</param>
        public HashCodeBuilder Add(int integer)
        { 
            UpdateHash(integer.GetHashCode());
            return this;
        }
        
        /// <summary>
        /// Add a long integer to the hash.
        /// </summary>
        /// <param name="longInteger">the value to be added</param>
        public HashCodeBuilder Add(long longInteger)
        { 
            UpdateHash(longInteger.GetHashCode());
            return this;
        }
        
        /// <summary>
        /// Add a double precision number to the hash.
        /// </summary>
        /// <param name="doubleNumber">the value to be added</param>
        public HashCodeBuilder Add(double doubleNumber)
        { 
            UpdateHash(doubleNumber.GetHashCode());
            return this;
        }
        
        /// <summary>
        /// Add a string to the hash.
        /// </summary>
        /// <param name="stringValue">the value to be added</param>
        public HashCodeBuilder Add(string stringValue)
        { 
            UpdateHash(stringValue != null ? stringValue.GetHashCode() : 0);
            return this;
        }

        private void UpdateHash(int newHash)
        {
            // Precedence groups this as (hash * 31) ^ (newHash + counter), worked out in 64 bits
            // so the multiplication cannot overflow.
            long intermediateValue = hash * 31L ^ newHash + counter;

            // Folds the high 32 bits into the low 32 bits; for example, an intermediate value of
            // 0x1_00000002 becomes 1 ^ 2, which is 3.
            hash = (int)(intermediateValue >> 32) ^ (int)(intermediateValue);
            counter++;
        }

        public delegate int HashCodeGeneratorDelegate(object obj);
    }
}
