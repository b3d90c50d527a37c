using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Type agnostic list operations.
/// </summary>
public static class GenericListShifting
{
    /// <summary>
    /// Shifta an element in a list rightwards.
    /// </summary>
    /// <typeparam name="T"> The generic list's type. </typeparam>
    /// <param name="list"> The list to preform operation on. </param>
    /// <param name="index"> The index to shift. </param>
    public static bool ShiftRight<T>( this List<T> list, int index )
    {
        // Swaps the element with its right neighbour. The last index returns false and leaves the
        // list unchanged.
        if( list.Count - 1 <= index )
        {
            return false;
        }
        var temp = list[ index + 1 ];
        list[ index + 1 ] = list[ index ];
        list[ index ] = temp;
        return true;
    }

    /// <summary>
    /// Shifta an element in a list leftwards
    /// </summary>
    /// <typeparam name="T"> The generic list's type. </typeparam>
    /// <param name="list"> The list to preform operation on. </param>
    /// <param name="index"> The index to shift.</param>
    public static bool ShiftLeft<T>( this List<T> list, int index )
    {
        if( index <= 0 && list.Count > index )
        {
            return false;
        }
        // Swaps the element with its left neighbour.
        var temp = list[ index - 1 ];
        list[ index - 1 ] = list[ index ];
        list[ index ] = temp;
        return true;
    }
}
