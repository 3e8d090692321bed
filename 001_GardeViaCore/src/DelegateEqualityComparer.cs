using System;
using System.Collections.Generic;

namespace GardeVia.Core
{
    /// <summary>
    /// Simple IEqualityComparer implementation that relies on delegates to handle equality and hash code generation
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DelegateEqualityComparer<T> : IEqualityComparer<T>
    {
        private Func<T, T, bool> _equality;
        private Func<T, int> _generateHashCode;

        /// <summary>
        /// Create a DelegateEqualityComparer
        /// </summary>
        /// <param name="equality">The delegate to use to check equality</param>
        /// <param name="generateHashCode">The delegate to use to generate hashing</param>
        public DelegateEqualityComparer(Func<T, T, bool> equality, Func<T, int> generateHashCode)
        {
            // null-checks
            if (equality == null)
                throw new ArgumentNullException("equality");
            if (generateHashCode == null)
                throw new ArgumentNullException("generateHashCode");

            // init 
            _equality = equality;
            _generateHashCode = generateHashCode;
        }

        /// <summary>
        /// Determines whether the specified objects are equal using the creation delegate
        /// </summary>
        public bool Equals(T x, T y)
        {
            // Two nulls are equal and one null is not, so the equality delegate is never handed
            // null.
            if (x == null || y == null)
                return x == null && y == null;
            // Different runtime types are never equal, whatever the delegate says, so the delegate
            // may assume both arguments share a type.
            if (x.GetType() != y.GetType())
                return false;
            return _equality(x, y);
        }
        /// <summary>
        /// Generates the hash code of an object using the creation delegate
        /// </summary>
        public int GetHashCode(T obj)
        {
            // The delegate must give equal hashes for values the equality delegate treats as
            // equal, or hashed lookups miss them.
            return _generateHashCode(obj);
        }
    }
}
