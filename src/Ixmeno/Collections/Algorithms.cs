/*
 * Find returns the first item in enumeration order that matches, or default(T) when none does. A
 * matching default value therefore cannot be told apart from no match.
 */
using System;
using System.Collections.Generic;

namespace Ixmeno.Collections
{
	public static class Algorithms
	{
		public static T Find<T>(IEnumerable<T> items, Predicate<T> match)
		{
			foreach (T item in items) {
				if (match(item)) {
					return item;
				}
			}
			return default(T);
		}
	}
}
