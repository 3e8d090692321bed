/*
 * Adds a Distinct overload that takes equality and hash delegates and wraps them in
 * DelegateEqualityComparer for the standard Distinct.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GardeVia.Core
{
    public static class IEnumerableExt
    {
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> self, Func<T, T, bool> equality, Func<T, int> hashCode)
        {
            return self.Distinct(new DelegateEqualityComparer<T>(equality, hashCode));
        }
    }
}
