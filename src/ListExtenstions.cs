/*
 * Adds an AddMany list extension that appends any number of items in argument order.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListExtenstions
{
    public static void AddMany<T>(this List<T> list, params T[] elements)
    {
        list.AddRange(elements);
    }
}
