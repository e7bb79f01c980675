using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Crucible.Collections;

namespace Crucible.Extensions
{

	/// <summary>
	/// A collection of extension methods for IEnumerable objects.
	/// </summary>
	public static class IEnumerableExtensions
	{

		/// <summary>
		/// Converts an item to a single item IEnumerable.
		/// </summary>
		/// <returns>The enumerable.</returns>
		/// <param name="item">An item.</param>
		/// <typeparam name="T">The type of the item.</typeparam>
		public static IEnumerable<T> AsEnumerable<T>(this T item)
		{
			// Iteration is deferred, so the item is read only when the result is enumerated. The
			// sequence always holds exactly that one element, even when the item is null.
			yield return item;
		}

		/// <summary>
		/// Unwraps all of the children enumerables into a single enumerable.
		/// </summary>
		/// <returns>The flatten.</returns>
		/// <param name="items">Items.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> items)
		{
			// Yields the inner sequences in order, with each one's elements kept in its own order.
			// An empty outer or inner sequence adds nothing.
			foreach (var list in items)
			{
				foreach (var item in list)
					yield return item;
			}
		}

		/// <summary>
		/// Pairs up two collections to form a new collection of consecutive pair items
		/// from each original collection.
		/// </summary>
		/// <returns>The zip.</returns>
		/// <param name="first">First.</param>
		/// <param name="second">Second.</param>
		/// <typeparam name="T0">The 1st type parameter.</typeparam>
		/// <typeparam name="T1">The 2nd type parameter.</typeparam>
		public static IEnumerable<Pair<T0,T1>> Zip<T0,T1>(this IEnumerable<T0> first, IEnumerable<T1> second)
		{
			// The second enumerator is advanced once per element of the first sequence. The result
			// stops at the shorter of the two, so trailing items of the longer one are dropped.
			using (var e = second.GetEnumerator())
			{
				foreach (var p in first)
				{
					if (e.MoveNext()) yield return new Pair<T0,T1>(p, e.Current);
					else break;
				}
			}
		}

		/// <summary>
		/// Shuffle the specified sequence.
		/// </summary>
		/// <param name="e">The sequence to be randomized.</param>
		/// <typeparam name="T">The element type of the collection.</typeparam>
		public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> e)
		{
			// The input is copied to an array first, so the source sequence is enumerated once and
			// never reordered. Sequences of zero or one element come back unchanged.
			var r = e.ToArray();

			for (int i = r.Length - 1; i > 0; i--)
			{
				// The integer overload of UnityEngine.Random.Range excludes its upper bound, so i + 1
				// lets an element stay where it is.
				int j = UnityEngine.Random.Range(0, i + 1);
				var tmp = r[i];
				r[i] = r[j];
				r[j] = tmp;
			}

			for (int i = r.Length - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				var tmp = r[i];
				r[i] = r[j];
				r[j] = tmp;
			}

			// The values are yielded only when the result is enumerated, and each enumeration
			// shuffles again.
			foreach (var x in r)
				yield return x;
		}

		/// <summary>
		/// Returns a random element of the sequence.
		/// </summary>
		/// <param name="e">The sequence to pick an item from.</param>
		/// <typeparam name="T">The element type of the sequence.</typeparam>
		public static T Random<T>(this IEnumerable<T> e)
		{
			// The source is enumerated twice, once by Count and once by Skip, so it should give
			// the same elements both times. An empty sequence makes First throw
			// InvalidOperationException.
			return e.Skip(UnityEngine.Random.Range(0, e.Count())).First();
		}

		/// <summary>
		/// Runs a routine on each element of an enumerable list.
		/// </summary>
		/// <param name="e">The list of elements.</param>
		/// <param name="f">The routine to run on each element.</param>
		/// <typeparam name="T">The element type.</typeparam>
		public static void Each<T>(this IEnumerable<T> e, Action<T> f)
		{
			// The action runs right away, in sequence order, rather than lazily.
			foreach (var x in e)
				f(x);
		}

		/// <summary>
		/// Skips elements in a sequence whose key occurs more than once.
		/// </summary>
		/// <returns>The elements which have a unique key.</returns>
		/// <param name="source">The collection.</param>
		/// <param name="keySelector">The method to use to produce the key.</param>
		/// <typeparam name="TSource">The element type of the sequence.</typeparam>
		/// <typeparam name="TKey">The key type.</typeparam>
		public static IEnumerable<TSource> DistinctBy<TSource, TKey> (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			// The first element seen for each key wins, and later elements with the same key are
			// skipped. Keys are compared with the default equality comparer for TKey.
			var knownKeys = new HashSet<TKey>();
			foreach (var element in source)
			{
				// HashSet.Add returns false when the key is already present.
				if (knownKeys.Add(keySelector(element)))
					yield return element;
			}
		}
	}
}
