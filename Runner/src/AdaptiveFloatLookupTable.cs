using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A *Stupidly Over-Tuned* Sorted List to give closest match lookups.
/// </summary>
/// <typeparam name="T"> The generic type to hold in the table. </typeparam>
public class AdaptiveFloatLookupTable<T>
{
    // avoid garbage collection
    private int index;
    /// <summary>
    /// The search cursors below are overwritten by every lookup, so two lookups on one instance
    /// must not run at the same time.
    /// </summary>
    private float key;
    private int indexLow;
    private int indexHigh;
    private float low;
    private float high;
    /// <summary>
    /// Array copies of the table's keys and values, used by the blending lookup. AddLookup rebuilds
    /// them so they always match the table.
    /// </summary>
    private float[] keys;
    private T[] vals;

    /// <summary>
    /// Largest distance between the query and the chosen key that still counts as a hit. Queries
    /// farther away return false with default outputs.
    /// </summary>
    public float minimumDistanceToLookup = 1f;

    #region Testing
    [SerializeField]
    protected SortedList<float, T> table = new SortedList<float, T>();

    /// <summary>
    /// Get closest value from the list.
    /// </summary>
    /// <param name="closestOut"> The closest out. </param>
    /// <param name="value"> The value to get closest match. </param>
    public bool TryLookup( out T closestOut, float value )
    {
        // early outs for null tables, tables of 1 value, and exact matches
        if( table.Count == 0 )
        {
            closestOut = default( T );
            return false;
        }
        // With a single entry the distance must be strictly below the limit. The search further
        // down also accepts a distance exactly equal to it.
        if( table.Count == 1 )
        {
            if( Mathf.Abs( table.Keys[ 0 ] - value ) < minimumDistanceToLookup )
            {
                closestOut = table.Values[ 0 ];
                return true;
            }
            else
            {
                closestOut = default( T );
                return false;
            }
        }
        if( table.TryGetValue( value, out closestOut ) )
        {
            return true;
        }


        // Binary search. Each pass moves index halfway toward the bound on the query's side, until
        // it sits next to or on a bound; then the closer of the two keys wins. Example with keys
        // 0,10,20,30, value 12 and limit 5: index 2 (key 20) is not below 12, so high becomes 2
        // and index becomes 1 (key 10). Key 10 is below 12 and index is next to high, so key 10
        // (distance 2) beats key 20 (distance 8).
        index = ( table.Count ) / 2; // start mid. int div.
        key = table.Keys[ index ];
        indexLow = 0;
        indexHigh = table.Count - 1;

        closestOut = default( T );

        while( true )
        {
            if( key < value )
            {    // evaluate top half
                // Reached when the query lies between the current key and the high bound. A tie
                // goes to the high key.
                if( index == indexHigh - 1 )
                {    // if the current index is one away from the highest...
                    float diffCurrent = Mathf.Abs( table.Keys[ index ] - value );
                    float diffNext = Mathf.Abs( table.Keys[ indexHigh ] - value );
                    if( diffCurrent < diffNext )
                    {
                        if( diffCurrent > minimumDistanceToLookup ) return false;
                        else
                        {
                            closestOut = table.Values[ index ];
                            return true;
                        }
                    }
                    else
                    {
                        if( diffNext > minimumDistanceToLookup ) return false;
                        else
                        {
                            closestOut = table.Values[ indexHigh ];  // ...the current index or the highest element
                            return true;
                        }
                    }
                }
                if( index == indexHigh )
                {    // if the current index IS the highest
                    if( Mathf.Abs( table.Keys[ index ] - value ) > minimumDistanceToLookup ) return false;
                    else
                    {
                        closestOut = table.Values[ index ];
                        return true;
                    }
                }
                // else set the new low, increment the index up
                indexLow = index;
                index = index + ( ( indexHigh - index ) / 2 );
            }
            else
            {  // evaluate the bottom half
                // A tie here goes to the low-bound key.
                if( index == indexLow + 1 )
                {
                    float diffCurrent = Mathf.Abs( table.Keys[ indexLow ] - value );
                    float diffNext = Mathf.Abs( table.Keys[ index ] - value );
                    if( diffNext < diffCurrent )
                    {
                        if( diffNext > minimumDistanceToLookup ) return false;
                        else
                        {
                            closestOut = table.Values[ index ];
                            return true;
                        }
                    }
                    else
                    {
                        if( diffCurrent > minimumDistanceToLookup ) return false;
                        else
                        {
                            closestOut = table.Values[ indexLow ];
                            return true;
                        }
                    }
                }
                if( index == indexLow )
                {
                    if( Mathf.Abs( table.Keys[ index ] - value ) > minimumDistanceToLookup ) return false;
                    else
                    {
                        closestOut = table.Values[ index ];
                        return true;
                    }
                }
                // else set the new high, decrement the index down
                indexHigh = index;
                index = indexLow + ( ( index - indexLow ) / 2 );
            }
            key = table.Keys[ index ];
        }
    }

    /// <summary>
    /// Gets the two table values around the closest match and the interpolation factor between them.
    /// </summary>
    /// <param name="lowOut"> The lower value. </param>
    /// <param name="highOut"> The higher value. </param>
    /// <param name="lerpValue"> The interpolation factor between the lower and higher value. </param>
    /// <param name="value"> The value to perform closest lookup on. </param>
    public bool TryLookup( ref T lowOut, ref T highOut, ref float lerpValue, float value )
    {
        // The cached arrays are filled here if AddLookup has never run, and reused on later calls.
        if( keys == null )
        {
            IList<float> k = table.Keys;
            keys = new float[ k.Count ];
            k.CopyTo( keys, 0 );
        }
        if( vals == null )
        {
            IList<T> v = table.Values;
            vals = new T[ v.Count ];
            v.CopyTo( vals, 0 );
        }

        // early outs for null tables, tables of 1 value, and exact matches
        if( table.Count == 0 )
        {
            lowOut = default( T );
            highOut = default( T );
            lerpValue = 0.5f;
            return false;
        }
        if( table.Count == 1 )
        {
            if( Mathf.Abs( keys[ 0 ] - value ) < minimumDistanceToLookup )
            {
                lowOut = vals[ 0 ];
                highOut = vals[ 0 ];
                lerpValue = 0.5f;
                return true;
            }
            else
            {
                lowOut = default( T );
                highOut = default( T );
                lerpValue = 0.5f;
                return false;
            }
        }

        // Same search as the single-value lookup, but with no exact-match shortcut: a query equal
        // to a key is found by the search rather than returned directly.
        index = ( table.Count ) / 2;
        key = keys[ index ];
        indexLow = 0;
        indexHigh = table.Count - 1;

        lerpValue = 0.5f;

        while( true )
        {
            if( key < value )
            {    // evaluate top half
                if( index == indexHigh - 1 )
                {    // if the current index is one away from the highest...
                    low = Mathf.Abs( keys[ index ] - value );
                    high = Mathf.Abs( keys[ indexHigh ] - value );
                    // Only the closer of the two keys is checked against the limit, so the other
                    // neighbour may lie farther away. The factor is clamped to 0..1. Example: keys
                    // 10 and 20 with query 12 give InverseLerp(10, 20, 12) = 0.2.
                    if( low<high )
                    {
                        if( low > minimumDistanceToLookup )
                        {
                            lowOut = default(T);
                            highOut = default(T);
                            return false;
                        }
                        else
                        {
                            lowOut = vals[index];
                            highOut = vals[indexHigh];
                            lerpValue = MathExt.InverseLerp( keys[ index ], keys[ indexHigh ], value );
                            return true;
                        }
                    }
                    else
                    {
                        if( high > minimumDistanceToLookup )
                        {
                            lowOut = default( T );
                            highOut = default( T );
                            return false;
                        }
                        else
                        {
                            lowOut = vals[index];
                            highOut = vals[indexHigh];
                            lerpValue = MathExt.InverseLerp( keys[ index ], keys[ indexHigh ], value );
                            return true;
                        }
                    }
                }
                // When the search stops on a bound itself, both outputs are the same entry and the
                // factor stays 0.5.
                if( index == indexHigh )
                {    // if the current index IS the highest
                    low = Mathf.Abs( keys[ index ] - value );
                    if ( low > minimumDistanceToLookup )
                    {
                        lowOut = default(T);
                        highOut = default(T);
                        return false;
                    }
                    else
                    {
                        lowOut = vals[index];
                        highOut = vals[indexHigh];
                        lerpValue = 0.5f;
                        return true;
                    }
                }
                // else set the new low, increment the index up
                indexLow = index;
                index = index + ( ( indexHigh - index ) / 2 );
            }
            else
            {  // evaluate the bottom half
                if( index == indexLow + 1 )
                {
                    low = Mathf.Abs( keys[ indexLow ] - value );
                    high = Mathf.Abs( keys[ index ] - value );
                    if( high<low )
                    {
                        if( high > minimumDistanceToLookup )
                        {
                            lowOut = default( T );
                            highOut = default( T );
                            return false;
                        }
                        else
                        {
                            lowOut = vals[indexLow];
                            highOut = vals[index];
                            lerpValue = MathExt.InverseLerp( keys[ indexLow ], keys[ index ], value );
                            return true;
                        }
                    }
                    else
                    {
                        if( low > minimumDistanceToLookup )
                        {
                            lowOut = default( T );
                            highOut = default( T );
                            return false;
                        }
                        else
                        {
                            lowOut = vals[indexLow];
                            highOut = vals[index];
                            lerpValue = MathExt.InverseLerp( keys[ indexLow ], keys[ index ], value );
                            return true;
                        }
                    }
                }
                if( index == indexLow )
                {
                    low = Mathf.Abs( keys[ index ] - value );
                    if( low>minimumDistanceToLookup )
                    {
                        lowOut = default( T );
                        highOut = default( T );
                        return false;
                    }
                    else
                    {
                        lowOut = vals[indexLow];
                        highOut = vals[index];
                        lerpValue = 0.5f;
                        return true;
                    }
                }
                // else set the new high, decrement the index down
                indexHigh = index;
                index = indexLow + ( ( index - indexLow ) / 2 );
            }
            key = keys[ index ];
        }
    }


    /// <summary>
    /// Returns the single closest value, with no blending and no distance limit, so any non-empty
    /// table gives a result.
    /// </summary>
    public T InterpolateBetweenClosest( float value )
    {
        if( table.Count == 0 ) return default( T );
        else if( table.Count == 1 ) return table.Values[ 0 ];

        index = table.Count / 2;
        key = table.Keys[ index ];
        indexLow = 0;
        indexHigh = table.Count - 1;

        while( true )
        {
            if( key < value )
            {    // evaluate top half
                if( index == indexHigh - 1 )
                {    // if the current index is one away from the highest...
                    if( Mathf.Abs( table.Keys[ index ] - value ) < Mathf.Abs( table.Keys[ indexHigh ] - value ) )
                        return table.Values[ index ];    // ...check which is closer but ...
                    else
                        return table.Values[ indexHigh ];    // ...the current index or the highest element
                }
                if( index == indexHigh )
                {    // if the current index IS the highest
                    return table.Values[ index ];    // just return that
                }
                // else set the new low, increment the index up
                indexLow = index;
                index = index + ( ( indexHigh - index ) / 2 );
            }
            else
            {  // evaluate the bottom half
                if( index == indexLow + 1 )
                {
                    if( Mathf.Abs( table.Keys[ index ] - value ) < Mathf.Abs( table.Keys[ indexLow ] - value ) )
                        return table.Values[ index ];
                    else
                        return table.Values[ indexLow ];
                }
                if( index == indexLow )
                {
                    return table.Values[ index ];
                }
                // else set the new high, decrement the index down
                indexHigh = index;
                index = indexLow + ( ( index - indexLow ) / 2 );
            }
            key = table.Keys[ index ];
        }
    }

    /// <summary>
    /// Adds to the lookup table.
    /// </summary>
    /// <param name="toSave"> To save. </param>
    /// <param name="value"> The value. </param>
    public void AddLookup( T toSave, float value )
    {
        // An existing key is overwritten. Both cached arrays are then rebuilt in full, so each add
        // costs time linear in the table size.
        table[ value ] = toSave;
        IList<float> k = table.Keys;
        keys = new float[ k.Count ];
        k.CopyTo( keys, 0 );
        IList<T> v = table.Values;
        vals = new T[ v.Count ];
        v.CopyTo( vals, 0 );
    }

    #endregion
}
