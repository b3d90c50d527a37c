/*
 * Gives a value's place between two ends as 0 to 1, clamped at both ends; from 2 to 6 with 3 gives
 * 0.25, and from 6 to 2 gives 0.75.
 */
using UnityEngine;

public static class MathExt
{
    public static float InverseLerp( float from, float to, float value )
    {
        if( from < to )
        {
            if( value < from )
                return 0.0f;
            if( value > to )
                return 1.0f;
            value -= from;
            value /= to - from;
            return value;
        }
        else
        {
            // Reached only when from equals to, giving 0.
            if( from <= to )
                return 0.0f;
            if( value < to )
                return 1.0f;
            if( value > from )
                return 0.0f;
            return 1.0f - ( ( value - to ) / ( from - to ) );
        }
    }
}
