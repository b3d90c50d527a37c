using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WeightedGameObjectCollection
{
    [System.Serializable]
    protected class WeightStore
    {
        public float weight;
        public GameObject prefab;

        public WeightStore( GameObject o, float w )
        {
            prefab = o;
            weight = w;
        }
    }

    [SerializeField]
    protected List<WeightStore> collection = new List<WeightStore>();

    public void Push( GameObject obj, float weight )
    {
        // A prefab already present only has its weight replaced, so each prefab is stored once.
        WeightStore temp = collection.Find( ( ws ) => { return ws.prefab.Equals( obj ); } );
        if( temp != null )
        {
            temp.weight = weight;
            return;
        }

        collection.Add( new WeightStore( obj, weight ) );
    }

    public void Clear()
    {
        collection.Clear();
    }

    public GameObject Get()
    {
        return null;
    }

    public GameObject Get( System.Predicate<GameObject> validObjectPredicate )
    {
        float totalWeight = 0.00f;

        foreach( var v in collection )
        {
            if( !validObjectPredicate( v.prefab ) )
                continue;

            totalWeight += v.weight;
        }

        // Roulette pick over the entries that pass the predicate. The predicate is called twice
        // per entry and must give the same answer both times. Weights 1 and 3 with a roll of 2.5
        // pick the second. Zero-weight entries are never picked, and the result is null when
        // nothing matches. The range includes its maximum: a roll equal to the total picks the
        // last weighted entry.
        float randomValue = Random.Range( 0, totalWeight );
        totalWeight = 0;
        GameObject lastWeighted = null;

        foreach( var v in collection )
        {
            if( !validObjectPredicate( v.prefab ) )
                continue;

            totalWeight += v.weight;
            if( totalWeight > randomValue )
                return v.prefab;
            if( v.weight > 0 )
                lastWeighted = v.prefab;
        }

        return lastWeighted;
    }
}
