/*
 * Array helpers. Reverse swaps pairs in place and returns the same array. Subarray copies a slice
 * into a new array. SetRange overwrites the target in place from a start index, with no bounds
 * checks of its own.
 */
using UnityEngine;
using System;



/// <summary>
/// An extension method to all arrays that reverses the elements
/// in an array.
/// </summary>
public static class ArrayExtensions
{
    public static T[] Reverse< T >(this T[] array)
    {
        // Stops at the midpoint so each pair swaps once. For length 5 it swaps 0 with 4 and 1 with
        // 3, and leaves index 2 alone.
        for(int i = 0; i  < array.Length/2; i++)
        {
            T t = array[i];
            array[i] = array[array.Length - i - 1];
            array[array.Length - i - 1] = t;
        }
        return array;
    }
    
    public static T[] Subarray< T >(this T[] array, int start, int length)
    {
        T[] range = new T[length];
        Array.Copy(array, start, range, 0, length);
        return range;
    }
    
    public static T[] SetRange< T >(this T[] array, int start, T[] range)
    {
        for(int i = 0; i  < range.Length; i++)
            array[start + i] = range[i];
        
        return array;
    }
}
