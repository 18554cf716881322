/*
 * Builds a new dictionary by inserting the source's pairs in ascending key order, leaving the
 * source untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class Extensions {

	public static Dictionary<TKey, TValue> SortByKey<TKey, TValue>(this Dictionary<TKey, TValue> source) {
		return source.OrderBy( kvp => kvp.Key )
			.ToDictionary( item => item.Key, item => item.Value );
	}
}
