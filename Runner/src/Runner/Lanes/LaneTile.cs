/*
 * Models one lane cell of a spline-based track. The cell slides along the path as its percentage
 * falls, and it carries the spawned obstacles and at most one decoration that ride on it. Advance
 * and AdvanceTo move the cell. Once its percentage drops below endPercent they release every
 * attached object back to its PathologicalGames pool, or destroy it, and return false. While the
 * cell is live, Advance lets each obstacle's data decide whether it moves to previousTile or
 * nextTile, then places the objects between worldNear and worldFar. Material and tk2d UV quads
 * come from the pattern, a matching transition, or the postLoopTile, and are cached until
 * ResetOverlay clears the overlay cache whenever the object list changes.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

namespace Runner.Lanes
{
    [System.Serializable]
    public class LaneTile
    {
        /// <summary>
        /// Pairs the tile's own ObstacleData with the spawned transform; the data's TilePosition
        /// drives placement and its Advance decides hand-offs between neighbouring tiles.
        /// </summary>
        [System.Serializable]
        public class ObjectOnTile
        {
            public ObstaclePattern.ObstacleData data;
            public Transform objectTransform;
        }

        /// <summary>
        /// At most one decoration per tile: while this is non-null, both AddDecorativeObject and
        /// AddInteractiveObject refuse to spawn.
        /// </summary>
        public Transform decorativeObjectTransform;
        /// <summary>
        /// Overlay sprite name that myUV2 tries after the objects' own overlay names, and only when
        /// tiles[0] of the pattern has overlay data.
        /// </summary>
        public string overlayName;
        public ObstaclePattern.ObstacleData decorativeObjectData;

        /// <summary>
        /// Position along the path; Advance subtracts from it, AdvanceTo sets it, and it is
        /// compared with endPercent for removal and with startPercent for the one-time generate
        /// signal.
        /// </summary>
        public float currentPercentage = 1f;
        /// <summary>
        /// Set by AddDecorativeObject and added to the decoration's position on every placement
        /// step.
        /// </summary>
        protected Vector3 decoObjectOffset = Vector3.zero;
        /// <summary>
        /// Obstacles can move between tiles, so an ObjectOnTile may end up in a neighbour's list
        /// after AdvanceObjectData.
        /// </summary>
        protected List<ObjectOnTile> objects = new List<ObjectOnTile>();
        /// <summary>
        /// Each pool is cached by the lookup in the spawn methods; the obstacle pool is also looked
        /// up lazily during cleanup if still null.
        /// </summary>
        protected SpawnPool decorationPool;
        protected SpawnPool obstaclePool;
        /// <summary>
        /// Makes AdvanceTo report addToGenerate at most once per tile.
        /// </summary>
        private bool addedToGenerate;
        /// <summary>
        /// The first constructor leaves this at 0, so such a tile is only removed once its
        /// percentage goes below zero.
        /// </summary>
        protected float endPercent;
        private float startPercent = 1f;

        public bool generateTile = true;
        public int extendTile;
        /// <summary>
        /// Set only by SetAsUndecoratable; once true, both AddDecorativeObject paths and canBeDeco
        /// fail for the rest of the tile's life.
        /// </summary>
        protected bool forceDecoOff;
        /// <summary>
        /// laneNumber is derived from centralAlignedLaneNumber through CenterToWorldLane, and the
        /// sign of the central number picks left, right or center prefabs.
        /// </summary>
        public int tileNumber, laneNumber, centralAlignedLaneNumber;
        public float laneOffset;
        /// <summary>
        /// Used as the up vector of placed objects and blended with neighbouring tiles' normals in
        /// AdvanceObjectLocations.
        /// </summary>
        public Vector3 normal = Vector3.up;
        /// <summary>
        /// Objects spawned before the first Advance or AdvanceTo are positioned from this starting
        /// value.
        /// </summary>
        protected Vector3 worldPosition = new Vector3(0f, 0f, -100f);
        /// <summary>
        /// worldNear and worldFar are the lerp endpoints for object placement; they are not written
        /// anywhere in this class.
        /// </summary>
        public Vector3 worldFar = Vector3.zero;
        public Vector3 worldNear = Vector3.zero;

        /// <summary>
        /// Newly spawned objects are parented here; the parent setter also reparents objects that
        /// already exist.
        /// </summary>
        public Transform _parent;
        /// <summary>
        /// Neighbour links are needed for obstacle hand-off and for normal blending; a missing link
        /// stops hand-off for that step.
        /// </summary>
        public LaneTile previousTile, nextTile;

        /// <summary>
        /// Set when a multi-tile decoration could not claim its neighbour tiles; the spawned object
        /// is then released at the start of the next Advance.
        /// </summary>
        private bool toDespawnDecoration = false;

        protected GroundTilePattern myPattern;
        protected int patternNumber;
        protected string transitionFrom;

        /// <summary>
        /// Each Fetched flag is set before the lookup runs, so a null result is cached too and the
        /// lookup is not retried.
        /// </summary>
        private Vector2[] uvs1;
        private bool uvs1Fetched = false;
        private Vector2[] uvs2;
        private bool uvs2Fetched = false;

        /// <summary>
        /// Light constructor: no transition, laneOffset 0, endPercent 0, startPercent 1, and no
        /// Advance call, so worldPosition keeps its starting value.
        /// </summary>
        public LaneTile(GroundTilePattern pattern, int patternIndex, int centralLaneNum, int tileNum, float beginAt)
        {
            centralAlignedLaneNumber = centralLaneNum;
            laneNumber = Singleton<SplineLanes>.Instance.CenterToWorldLane(centralAlignedLaneNumber);
            tileNumber = tileNum;
            myPattern = pattern;
            patternNumber = patternIndex;

            currentPercentage = beginAt;
        }

        /// <summary>
        /// Full constructor: records a transition only when the previous pattern differs from this
        /// one, then calls Advance(0) so worldPosition is computed at once without moving the tile.
        /// </summary>
        public LaneTile(GroundTilePattern pattern, string transitionFromPattern, int patternIndex, int centralLaneNum, int tileNum, float beginAt, float startGenerate, float destroyPercent, float laneOffsetValue)
        {
            centralAlignedLaneNumber = centralLaneNum;
            laneNumber = Singleton<SplineLanes>.Instance.CenterToWorldLane(centralAlignedLaneNumber);
            tileNumber = tileNum;
            myPattern = pattern;
            patternNumber = patternIndex;
            // Reading pattern.name here means pattern is non-null whenever transitionFrom is set,
            // which the transition lookups below rely on.
            if (transitionFromPattern != pattern.name)
            {
                transitionFrom = transitionFromPattern;
            }

            currentPercentage = beginAt;
            startPercent = startGenerate;
            endPercent = destroyPercent;

            laneOffset = laneOffsetValue;

            Advance(0f);
        }

        /// <summary>
        /// Shared by all tiles; when on, AdvanceTo shows each obstacle's text label only while the
        /// character is within 10 units of it.
        /// </summary>
        static public bool showNames = false;

        /// <summary>
        /// True only for a non-runnable tile whose pattern has weighted decorations, that holds no
        /// decoration yet and was not forced off.
        /// </summary>
        public bool canBeDeco
        {
            get
            {
                if (myPattern == null || forceDecoOff || tileTag != ETileTags.nonRunable || !hasDecoAvailable || decorativeObjectTransform != null)
                    return false;
                return true;
            }
        }

        public Vector3 pathOffset
        {
            get
            {
                return new Vector3(laneOffset, 0f, 0f);
            }
        }

        /// <summary>
        /// Write-only; besides storing the value it moves every existing obstacle and the
        /// decoration under the new parent.
        /// </summary>
        public Transform parent
        {
            set
            {
                _parent = value;
                foreach (ObjectOnTile o in objects)
                {
                    if (o.objectTransform != null)
                    {
                        o.objectTransform.parent = value;
                    }
                }
                if (decorativeObjectTransform != null)
                    decorativeObjectTransform.parent = value;
            }
        }

        public GroundTilePattern GetPattern()
        {
            return myPattern;
        }

        /// <summary>
        /// A transition entry matching transitionFrom that has a usingTile overrides the pattern's
        /// tag; with no pattern the tile counts as non-runnable.
        /// </summary>
        public ETileTags tileTag
        {
            get
            {
                if (!string.IsNullOrEmpty(transitionFrom))
                {
                    GroundTileTransition t = myPattern.transitions.Find(tr => tr.fromPattern == transitionFrom);
                    if (t != null && t.usingTile != null)
                    {
                        return t.transitionTag;
                    }
                }
                return myPattern == null ? ETileTags.nonRunable : myPattern.tileTag;
            }
        }

        /// <summary>
        /// Same priority as the tag: a matching transition's tile first, then tiles[patternNumber].
        /// An index past the list, e.g. patternNumber 3 with 3 tiles, falls back to postLoopTile.
        /// </summary>
        public Material myMaterial
        {
            get
            {
                if (myPattern == null)
                {
                    Debug.LogWarning("Pattern for tile is null, cannot return material");
                    return null;
                }

                if (!string.IsNullOrEmpty(transitionFrom))
                {
                    GroundTileTransition t = myPattern.transitions.Find(tr => tr.fromPattern == transitionFrom);
                    if (t != null && t.usingTile != null)
                    {
                        return t.usingTile.material;
                    }
                }

                return myPattern.tiles.Count <= patternNumber ? myPattern.postLoopTile.material : myPattern.tiles[patternNumber].material;
            }
        }

        /// <summary>
        /// Finds the opaque sprite by name in the chosen tk2d collection, using the transition
        /// tile, tiles[patternNumber] or postLoopTile in that order, and accepts only a definition
        /// with exactly 4 UVs.
        /// </summary>
        public Vector2[] myUV1
        {
            get
            {
                if (uvs1Fetched)
                    return uvs1;

                if (myPattern == null)
                {
                    Debug.LogWarning("Pattern for tile is null, cannot return uv1");
                    return null;
                }
                // Nothing in this class resets this cache, so the first result, null included, is
                // kept for the tile's lifetime.
                uvs1Fetched = true;

                string tileName = null;
                bool flipOpaque = false;
                tk2dSpriteCollectionData opaqueData = null;

                if (!string.IsNullOrEmpty(transitionFrom))
                {
                    GroundTileTransition t = myPattern.transitions.Find(tr => tr.fromPattern == transitionFrom);
                    if (t != null && t.usingTile != null)
                    {
                        tileName = t.usingTile.opaqueName;
                        flipOpaque = t.usingTile.flipOpaque;
                        opaqueData = t.usingTile.opaqueData;
                    }
                }

                if (string.IsNullOrEmpty(tileName))
                {
                    if (myPattern.tiles.Count > patternNumber)
                    {
                        tileName = myPattern.tiles[patternNumber].opaqueName;
                        flipOpaque = myPattern.tiles[patternNumber].flipOpaque;
                        opaqueData = myPattern.tiles[patternNumber].opaqueData;
                    }
                    else if (myPattern.postLoopTile != null)
                    {
                        tileName = myPattern.postLoopTile.opaqueName;
                        flipOpaque = myPattern.postLoopTile.flipOpaque;
                        opaqueData = myPattern.postLoopTile.opaqueData;
                    }
                }
                if (string.IsNullOrEmpty(tileName) || opaqueData == null)
                {
                    return null;
                }
                foreach (tk2dSpriteDefinition def in opaqueData.spriteDefinitions)
                {
                    if (def.name == tileName)
                    {
                        if (def.uvs.Length != 4)
                        {
                            return null;
                        }
                        uvs1 = new Vector2[4];
                        for (int i = 0; i < 4; ++i)
                        {
                            uvs1[i] = def.uvs[i];
                        }
                        // Swaps corners 0 with 1 and 2 with 3; for example [a, b, c, d] becomes
                        // [b, a, d, c].
                        if (flipOpaque)
                        {
                            Vector2 v = uvs1[0];
                            uvs1[0] = uvs1[1];
                            uvs1[1] = v;

                            v = uvs1[2];
                            uvs1[2] = uvs1[3];
                            uvs1[3] = v;
                        }
                        return uvs1;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Clears only the overlay cache, because the overlay depends on which obstacles are on the
        /// tile while the opaque UVs do not.
        /// </summary>
        public void ResetOverlay()
        {
            uvs2 = null;
            uvs2Fetched = false;
        }

        /// <summary>
        /// Overlay priority: the first obstacle whose overlayName is found, then the tile's
        /// overlayName, both looked up in tiles[0]'s overlay collection; then the transition tile,
        /// then tiles[patternNumber] or postLoopTile via TryGetOverlay.
        /// </summary>
        public Vector2[] myUV2
        {
            get
            {
                if (uvs2Fetched)
                    return uvs2;

                string tileName = null;
                tk2dSpriteCollectionData overlayData = null;

                if (myPattern == null)
                {
                    Debug.LogWarning("Pattern for tile is null, cannot return uv1");
                    return null;
                }
                uvs2Fetched = true;

                // Obstacle and tile overlay names are always searched in the first tile's
                // collection, whatever patternNumber is.
                if (myPattern.tiles.Count > 0 && myPattern.tiles[0].overlayData != null)
                {
                    overlayData = myPattern.tiles[0].overlayData;
                    foreach (ObjectOnTile o in objects)
                    {
                        if (!string.IsNullOrEmpty(o.data.overlayName))
                        {
                            foreach (tk2dSpriteDefinition def in overlayData.spriteDefinitions)
                            {
                                if (def.name == o.data.overlayName)
                                {
                                    if (def.uvs.Length != 4)
                                    {
                                        // Skips only this definition, so a later definition with
                                        // the same name and 4 UVs can still be used.
                                        continue;
                                    }
                                    uvs2 = new Vector2[4];
                                    for (int i = 0; i < 4; ++i)
                                    {
                                        uvs2[i] = def.uvs[i];
                                    }
                                    return uvs2;
                                }
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(overlayName))
                    {
                        foreach (tk2dSpriteDefinition def in overlayData.spriteDefinitions)
                        {
                            if (def.name == overlayName)
                            {
                                if (def.uvs.Length != 4)
                                {
                                    continue;
                                }
                                uvs2 = new Vector2[4];
                                for (int i = 0; i < 4; ++i)
                                {
                                    uvs2[i] = def.uvs[i];
                                }
                                return uvs2;
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(transitionFrom))
                {
                    GroundTileTransition t = myPattern.transitions.Find(tr => tr.fromPattern == transitionFrom);
                    if (t != null && t.usingTile != null)
                    {
                        // When TryGetOverlay fails only overlayData is replaced; tileName keeps
                        // whatever the out parameter received.
                        if (!t.usingTile.TryGetOverlay(out tileName, out overlayData))
                        {
                            overlayData = t.usingTile.overlayData;
                        }
                    }
                }

                // The pattern tile is consulted only if the transition produced no name, so a
                // named transition overlay always wins.
                if (string.IsNullOrEmpty(tileName))
                {
                    if (myPattern.tiles.Count > patternNumber)
                    {
                        if (!myPattern.tiles[patternNumber].TryGetOverlay(out tileName, out overlayData))
                        {
                            overlayData = myPattern.tiles[patternNumber].overlayData;
                        }
                    }
                    else if (myPattern.postLoopTile != null)
                    {
                        if (!myPattern.postLoopTile.TryGetOverlay(out tileName, out overlayData))
                        {
                            overlayData = myPattern.postLoopTile.overlayData;
                        }
                    }
                }
                if (overlayData == null)
                {
                    return null;
                }
                if (string.IsNullOrEmpty(tileName))
                {
                    return null;
                }
                foreach (tk2dSpriteDefinition def in overlayData.spriteDefinitions)
                {
                    if (def.name == tileName)
                    {
                        if (def.uvs.Length != 4)
                        {
                            return null;
                        }
                        uvs2 = new Vector2[4];
                        for (int i = 0; i < 4; ++i)
                        {
                            uvs2[i] = def.uvs[i];
                        }
                        return uvs2;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Samples the shared spline and shifts only x by the lane offset; for example laneOffset 2
        /// and path point (0, 0, 10) give (2, 0, 10).
        /// </summary>
        public Vector3 PathWorldPoint(float p)
        {
            Vector3 pos = Singleton<SplineLanes>.Instance.GetPathPosition(p);
            pos.x += laneOffset;
            return pos;
        }

        /// <summary>
        /// Returns the decoration and every obstacle to their pools, or destroys them when no pool
        /// is found. The objects list and decorativeObjectTransform are left as they are.
        /// </summary>
        public void ClearObjects()
        {
            if (decorativeObjectTransform != null)
            {
                if (decorationPool != null)
                {
                    // Reparenting to the pool's transform first takes the instance out of the
                    // tile's hierarchy before it is despawned.
                    decorativeObjectTransform.parent = decorationPool.transform;
                    decorationPool.Despawn(decorativeObjectTransform);
                }
                else
                {
                    Debug.LogWarning("destroying deco Object");
                    GameObject.Destroy(decorativeObjectTransform.gameObject);
                }
            }
            foreach (ObjectOnTile o in objects)
            {
                if (o.objectTransform != null)
                {
                    // A missing obstaclePool is looked up here. If the "ObstacleObjects" pool does
                    // not exist, the object is destroyed instead.
                    if (obstaclePool != null || PoolManager.Pools.TryGetValue("ObstacleObjects", out obstaclePool))
                    {
                        o.objectTransform.parent = obstaclePool.transform;
                        obstaclePool.Despawn(o.objectTransform);
                    }
                    else
                    {
                        Debug.LogWarning("Destroying oot object");
                        GameObject.Destroy(o.objectTransform.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the tile toward the player by percentageBy. For example, 0.30 minus 0.05 gives
        /// 0.25, and with endPercent 0.27 everything is released and false is returned. Otherwise
        /// it recomputes the position, hands off obstacles, then places them, and returns true.
        /// </summary>
        public bool Advance(float percentageBy)
        {
            currentPercentage -= percentageBy;

            // A decoration refused by the multi-tile check in AddDecorativeObject is released
            // here, one step after it was spawned.
            if (toDespawnDecoration)
            {
                if (decorativeObjectTransform != null)
                {
                    if (decorationPool != null)
                    {
                        decorativeObjectTransform.parent = decorationPool.transform;
                        decorationPool.Despawn(decorativeObjectTransform);
                    }
                    else
                    {
                        Debug.LogWarning("destroying deco Object");
                        GameObject.Destroy(decorativeObjectTransform.gameObject);
                    }
                }
                decorativeObjectTransform = null;
                toDespawnDecoration = false;
            }

            // Past the end, the tile releases its decoration and obstacles and reports false;
            // nothing further is updated this step.
            if (currentPercentage < endPercent)
            {
                if (decorativeObjectTransform != null)
                {
                    if (decorationPool != null)
                    {
                        decorativeObjectTransform.parent = decorationPool.transform;
                        decorationPool.Despawn(decorativeObjectTransform);
                    }
                    else
                    {
                        Debug.LogWarning("destroying deco Object");
                        GameObject.Destroy(decorativeObjectTransform.gameObject);
                    }
                }
                foreach (ObjectOnTile o in objects)
                {
                    if (o.objectTransform != null)
                    {
                        if (obstaclePool != null || PoolManager.Pools.TryGetValue("ObstacleObjects", out obstaclePool))
                        {
                            o.objectTransform.parent = obstaclePool.transform;
                            obstaclePool.Despawn(o.objectTransform);
                        }
                        else
                        {
                            Debug.LogWarning("Destroying oot object");
                            GameObject.Destroy(o.objectTransform.gameObject);
                        }
                    }
                }
                return false;
            }

            worldPosition = PathWorldPoint(currentPercentage);

            // Hand-off must run before placement, so each obstacle is positioned against the tile
            // that now owns it.
            AdvanceObjectData();
            AdvanceObjectLocations();
            return true;
        }

        /// <summary>
        /// Sets the percentage directly and takes a path point computed by the caller instead of
        /// sampling the spline. It does not hand off or place objects, and does not process a
        /// pending decoration despawn.
        /// </summary>
        public bool AdvanceTo(float newPercent, Vector3 pathWorldPoint, out bool addToGenerate)
        {
            currentPercentage = newPercent;

            // Signals generation once, on the first call at or below startPercent. With
            // startPercent 0.8, calls at 0.9, 0.8 and 0.7 give false, true, false. The signal is
            // returned even when the same call also ends the tile.
            if (!addedToGenerate && currentPercentage <= startPercent)
            {
                addToGenerate = true;
                addedToGenerate = true;
            }
            else
            {
                addToGenerate = false;
            }

            if (currentPercentage < endPercent)
            {
                if (decorativeObjectTransform != null)
                {
                    if (decorationPool != null)
                    {
                        decorativeObjectTransform.parent = decorationPool.transform;
                        decorationPool.Despawn(decorativeObjectTransform);
                    }
                    else
                    {
                        Debug.LogWarning("destroying decorative object");
                        GameObject.Destroy(decorativeObjectTransform.gameObject);
                    }
                }
                foreach (ObjectOnTile o in objects)
                {
                    if (o.objectTransform != null)
                    {
                        if (obstaclePool != null || PoolManager.Pools.TryGetValue("ObstacleObjects", out obstaclePool))
                        {
                            o.objectTransform.parent = obstaclePool.transform;
                            obstaclePool.Despawn(o.objectTransform);
                        }
                        else
                        {
                            Debug.LogWarning("destroying oot object");
                            GameObject.Destroy(o.objectTransform.gameObject);
                        }
                    }
                }
                return false;
            }

            // Labels are only toggled for obstacles whose transform carries a UnityTextAtSelf,
            // which AddInteractiveObject attaches when a CharacterManager exists.
            if (showNames && Singleton<CharacterManager>.Instance != null)
            {
                foreach (ObjectOnTile o in objects)
                {
                    UnityTextAtSelf t = o.objectTransform.GetComponent<UnityTextAtSelf>();
                    if (t == null)
                        continue;
                    if ((Singleton<CharacterManager>.Instance.transform.position - o.objectTransform.position).magnitude < 10)
                    {
                        t.enabled = true;
                    }
                    else
                    {
                        t.enabled = false;
                    }
                }
            }

            // Applies laneOffset to x exactly as PathWorldPoint does, keeping both advance paths
            // consistent.
            worldPosition = new Vector3(pathWorldPoint.x + laneOffset, pathWorldPoint.y, pathWorldPoint.z);

            return true;
        }

        /// <summary>
        /// Walks the list backwards so RemoveAt(i) never shifts an item that has not been visited
        /// yet. Each obstacle's data returns -1, 0 or 1: -1 moves it to previousTile, 1 moves it to
        /// nextTile, and anything else leaves it in place after logging.
        /// </summary>
        public void AdvanceObjectData()
        {
            ObjectOnTile o = null;
            int tileStep;
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                o = objects[i];
                tileStep = o.data.Advance(this);
                if (tileStep < -1 || tileStep > 1)
                {
                    Debug.LogError("error here");
                }
                switch (tileStep)
                {
                    case -1:
                        if (previousTile == null)
                        {
                            Debug.LogWarning("Trying to goto previous tile, but none there");
                            // Returning ends the whole pass, so obstacles at lower indices are not
                            // advanced this step and this one stays on the tile.
                            return;
                        }
                        // Both tiles' overlay caches are cleared because the overlay depends on
                        // the obstacles each tile holds.
                        previousTile.objects.Add(o);
                        previousTile.ResetOverlay();
                        objects.RemoveAt(i);
                        ResetOverlay();
                        break;
                    case 1:
                        if (nextTile == null)
                        {
                            Debug.LogWarning("Trying to goto next tile, but none there");
                            return;
                        }
                        nextTile.objects.Add(o);
                        nextTile.ResetOverlay();
                        objects.RemoveAt(i);
                        ResetOverlay();
                        break;
                    default:
                        break;
                }

            }
        }

        /// <summary>
        /// Scratch value reused across iterations of AdvanceObjectLocations.
        /// </summary>
        private float tPos;

        /// <summary>
        /// Places each obstacle at its offset plus a lerp from worldNear to worldFar by its clamped
        /// TilePosition. It then tilts the obstacle's up vector toward the neighbour on the side it
        /// sits nearer to. The decoration is placed with the tile's own normal.
        /// </summary>
        public void AdvanceObjectLocations()
        {
            for (int i = 0; i < objects.Count; ++i)
            {
                tPos = Mathf.Clamp01(objects[i].data.TilePosition(this));
                objects[i].objectTransform.position = objects[i].data.offset + Vector3.Lerp(worldNear, worldFar, tPos);
                // Since tPos is clamped to 0..1, the next-tile blend reaches at most 0.5: tPos 1
                // maps to 0.5, a halfway mix of the two normals.
                if (tPos > 0.5f)
                {
                    tPos = Mathf.InverseLerp(.5f, 1.5f, tPos);
                    if (nextTile != null)
                    {
                        objects[i].objectTransform.up = Vector3.Lerp(normal, nextTile.normal, tPos);
                    }
                    else
                    {
                        objects[i].objectTransform.up = normal;
                    }
                }
                else
                {
                    // On this side tPos 0 maps to 0.25 and tPos 0.5 maps to 0, so the previous
                    // normal contributes at most a quarter.
                    tPos = Mathf.InverseLerp(.5f, -1.5f, tPos);
                    if (previousTile != null)
                    {
                        objects[i].objectTransform.up = Vector3.Lerp(normal, previousTile.normal, tPos);
                    }
                    else
                    {
                        objects[i].objectTransform.up = normal;
                    }
                }
            }
            if (decorativeObjectTransform != null)
            {
                // With data, the decoration follows its TilePosition without clamping; without
                // data it sits at the tile position plus its offset.
                if (decorativeObjectData != null)
                {
                    decorativeObjectTransform.position = decoObjectOffset + Vector3.Lerp(worldNear, worldFar, decorativeObjectData.TilePosition(this));
                    decorativeObjectTransform.up = normal;
                }
                else
                {
                    decorativeObjectTransform.position = decoObjectOffset + worldPosition;
                    decorativeObjectTransform.up = normal;
                }
            }
        }

        /// <summary>
        /// For each recurring decoration, a counter in the shared since list is keyed by name and
        /// counts tiles once the active tile number reaches beginAfterTileNumber. With
        /// recurseEveryTiles 3, the counter goes 1, 2, 3 and the fourth call resets it and rolls
        /// the chance. Only the first successful roll on a tile adds anything. It uses the
        /// protected overload, so canBeDeco's tag check does not apply here.
        /// </summary>
        public bool RecursiveDecorativeObject(List<StringInt> since)
        {
            if (myPattern == null)
            {
                return false;
            }
            bool added = false;
            foreach (GroundTilePattern.RecursiveData data in myPattern.recursiveObjects)
            {
                StringInt ints = since.Find(s => s.str == data.recursiveDeco);
                if (ints == null)
                {
                    ints = new StringInt(data.recursiveDeco, 0);
                    since.Add(ints);
                }

                if (ints.i >= data.recurseEveryTiles 
                    && Singleton<SplineLanes>.Instance.GetActiveTileNumber() >= data.beginAfterTileNumber)
                {
                    // The counter resets even when the roll fails or a decoration was already
                    // added, so each entry gets at most one roll per cycle.
                    ints.i = 0;
                    if (Random.value < data.recursiveChance && !added)
                        added = AddDecorativeObject(data.recursiveDeco, myPattern.objectOffset);
                }
                else
                {
                    if (Singleton<SplineLanes>.Instance.GetActiveTileNumber()
                        >= data.beginAfterTileNumber)
                        ints.i++;
                }
            }
            // When no recurring decoration was placed, a matching transition can add its own
            // decoration with its own chance.
            if (!added)
            {
                if (!string.IsNullOrEmpty(transitionFrom))
                {
                    GroundTileTransition t = myPattern.transitions.Find(tr => tr.fromPattern == transitionFrom);
                    if (t != null && t.usingTile != null)
                    {
                        if (!string.IsNullOrEmpty(t.decoOnTransition) && Random.value < t.decoChance)
                        {
                            added = AddDecorativeObject(t.decoOnTransition, myPattern.objectOffset);
                        }
                    }
                }
            }
            return added;
        }

        public bool hasDecoAvailable
        {
            get
            {
                return myPattern == null || myPattern.weightedDecorations.Count == 0 ? false : true;
            }
        }

        /// <summary>
        /// Weighted pick: the weights are summed and r is drawn in 0..total, then the running sum
        /// is walked until it reaches r. With weights 1 and 3 and r = 2.5, the sums 1 and 4 select
        /// the second entry.
        /// </summary>
        public bool AddDecorativeObject()
        {
            if (!canBeDeco)
                return false;
            float totalWeight = 0f;
            string toSpawn = null;
            foreach (StringFloatPair spawn in myPattern.weightedDecorations)
            {
                totalWeight += spawn.value;
            }
            float r = Random.Range(0f, totalWeight);
            totalWeight = 0f;
            foreach (StringFloatPair spawn in myPattern.weightedDecorations)
            {
                totalWeight += spawn.value;
                if (r <= totalWeight)
                {
                    toSpawn = spawn.str;
                    break;
                }
            }
            // If the chosen entry has an empty name, a uniformly random entry is taken instead.
            toSpawn = !string.IsNullOrEmpty(toSpawn) ? toSpawn : myPattern.weightedDecorations[Random.Range(0, myPattern.weightedDecorations.Count)].str;
            return AddDecorativeObject(toSpawn, myPattern.objectOffset);
        }

        /// <summary>
        /// Spawns a named decoration from the "DecorativeObjects" pool, or instantiates it when the
        /// pool is absent. A multi-tile decoration first checks every neighbour tile it covers and
        /// claims them only if all are free. On refusal it keeps the spawned transform, flags it
        /// for release on the next Advance and returns false.
        /// </summary>
        protected bool AddDecorativeObject(string toSpawn, Vector3 offset)
        {
            if (forceDecoOff)
            {
                return false;
            }
            if (decorativeObjectTransform != null)
            {
                return false;
            }

            SpawnObject thisObject = DecorativePatterns.GetDecorativeObject(toSpawn);
            if (thisObject == null)
            {
                return false;
            }

            // The lane side picks the prefab variant; for example centralAlignedLaneNumber -2
            // gives left, 0 gives center and 1 gives right.
            GameObject prefab = centralAlignedLaneNumber < 0 ? thisObject.GetPrefab(ELaneAlignment.left) : centralAlignedLaneNumber > 0 ? thisObject.GetPrefab(ELaneAlignment.right) : thisObject.GetPrefab(ELaneAlignment.center);

            if (prefab == null)
            {
                Debug.LogWarning("Problem with prefab getting for decorative object : " + thisObject.name);
                return false;
            }
            Transform t;
            // Clears any release pending from an earlier refusal before spawning a new object.
            toDespawnDecoration = false;
            GameObject makingObject = null;
            // The lookup overwrites decorationPool, which the later release code reads to choose
            // between despawn and destroy.
            if (PoolManager.Pools.TryGetValue("DecorativeObjects", out decorationPool))
            {
                t = decorationPool.Spawn(prefab.transform);
                if (t != null)
                {
                    makingObject = t.gameObject;
                }
            }
            else
            {
                Debug.LogWarning("instantiating instead of pooling");
                makingObject = (GameObject)GameObject.Instantiate(prefab);
            }
            if (makingObject == null)
            {
                return false;
            }

            MultiTileDecoration multi = makingObject.GetComponentInChildren<MultiTileDecoration>();
            bool canDecorate = true;
            if (multi != null)
            {
                foreach (MultiTileDecoration.OffsetInts o in multi.takeOvers)
                {
                    // The zero offset is this tile itself, which is never marked.
                    if (o.laneOffset == 0 && o.tileOffset == 0)
                    {
                        continue;
                    }
                    if (!Singleton<SplineLanes>.Instance.CanAddUndecoratable(new SplineLanes.TileID(laneNumber + o.laneOffset, tileNumber + o.tileOffset)))
                    {
                        canDecorate = false;
                        break;
                    }
                }
            }
            decorativeObjectTransform = makingObject.transform;
            // Assigning the transform before this check keeps the refused object referenced, so it
            // blocks further decorations until Advance releases it.
            if (decorativeObjectTransform != null && !canDecorate)
            {
                toDespawnDecoration = true;
                return false;
            }
            decorativeObjectTransform.parent = _parent;

            decoObjectOffset = offset;
            decorativeObjectTransform.position = worldPosition + decoObjectOffset;
            if (multi != null)
            {
                foreach (MultiTileDecoration.OffsetInts o in multi.takeOvers)
                {
                    if (o.laneOffset == 0 && o.tileOffset == 0)
                    {
                        continue;
                    }
                    // Marks the neighbour; for example laneNumber 1, tileNumber 10 and takeover
                    // (1, 2) mark TileID(2, 12).
                    Singleton<SplineLanes>.Instance.AddUndecoratable(new SplineLanes.TileID(laneNumber + o.laneOffset, tileNumber + o.tileOffset));
                }
            }
            return true;
        }

        /// <summary>
        /// Releases any current decoration and forbids further ones permanently; obstacles on the
        /// tile are not touched.
        /// </summary>
        public void SetAsUndecoratable()
        {
            if (decorativeObjectTransform != null)
            {
                if (decorationPool != null)
                {
                    decorativeObjectTransform.parent = decorationPool.transform;
                    decorationPool.Despawn(decorativeObjectTransform);
                }
                else
                {
                    Debug.LogWarning("destroying decorative object");
                    GameObject.Destroy(decorativeObjectTransform.gameObject);
                }
                decorativeObjectTransform = null;
            }
            forceDecoOff = true;
        }

        /// <summary>
        /// Ignores the type and reports success without spawning anything.
        /// </summary>
        public bool AddInteractiveObject(ECollisionType ofType)
        {
            return true;
        }

        /// <summary>
        /// Spawns an obstacle from the "ObstacleObjects" pool, or instantiates it when the pool is
        /// absent, and adds it to the tile's list. Neighbour tiles it covers are marked
        /// undecoratable without the availability check decorations use. Returns false, spawning
        /// nothing, when a decoration is present, the data is null or unnamed, or no prefab is
        /// found.
        /// </summary>
        public bool AddInteractiveObject(ObstaclePattern.ObstacleData toSpawn, string patternName, int patternLane, string extraText)
        {
            if (decorativeObjectTransform != null)
            {
                Debug.LogWarning("Trying to spawn an object on tile, that already has a object");
                return false;
            }
            if (toSpawn == null)
            {
                Debug.LogWarning("Trying to spawn an object on tile, but no object data sent ( == null )");
                return false;
            }
            if (string.IsNullOrEmpty(toSpawn.nameOfObstacle))
            {
                return false;
            }
            // The tile stores and advances this new ObstacleData built with its own tileNumber;
            // toSpawn itself is not kept.
            ObstaclePattern.ObstacleData myCopy = new ObstaclePattern.ObstacleData(toSpawn, tileNumber);
            SpawnObject thisObject = ObstaclePatterns.GetInteractiveObject(toSpawn.nameOfObstacle);

            if (thisObject == null)
            {
                Debug.LogWarning("Problem getting interactive object : " + toSpawn.nameOfObstacle);
                return false;
            }

            GameObject prefab = centralAlignedLaneNumber < 0 ? thisObject.GetPrefab(ELaneAlignment.left) : centralAlignedLaneNumber > 0 ? thisObject.GetPrefab(ELaneAlignment.right) : thisObject.GetPrefab(ELaneAlignment.center);

            if (prefab == null)
            {
                Debug.LogWarning("Problem with prefab getting for interactive object : " + thisObject.name);
                return false;
            }

            GameObject makingObject = null;
            // Overwrites obstaclePool, which the release code in Advance, AdvanceTo and
            // ClearObjects then reuses.
            if (PoolManager.Pools.TryGetValue("ObstacleObjects", out obstaclePool))
            {
                Transform t = obstaclePool.Spawn(prefab.transform);
                if (t != null)
                {
                    makingObject = t.gameObject;
                }
            }
            else
            {
                Debug.LogWarning("pool spawn failed for " + prefab.name);
                makingObject = (GameObject)GameObject.Instantiate(prefab);
            }
            if (makingObject == null)
            {
                return false;
            }

            MultiTileDecoration multi = makingObject.GetComponentInChildren<MultiTileDecoration>();
            if (multi != null)
            {
                foreach (MultiTileDecoration.OffsetInts o in multi.takeOvers)
                {
                    if (o.laneOffset == 0 && o.tileOffset == 0)
                    {
                        continue;
                    }
                    Singleton<SplineLanes>.Instance.AddUndecoratable(new SplineLanes.TileID(laneNumber + o.laneOffset, tileNumber + o.tileOffset));
                }
            }
            ObjectOnTile ot = new ObjectOnTile();
            ot.data = myCopy;
            ot.objectTransform = makingObject.transform;
            ot.objectTransform.parent = _parent;
            // The label starts disabled and records the pattern, lane, tile and extra text;
            // AdvanceTo enables it only when showNames is on and the character is near.
            if (Singleton<CharacterManager>.Instance != null)
            {
                UnityTextAtSelf at = ot.objectTransform.GetComponent<UnityTextAtSelf>();
                if (at == null)
                {
                    at = ot.objectTransform.gameObject.AddComponent<UnityTextAtSelf>();
                }
                at.text = patternName;
                at.laneNum = patternLane;
                at.tilenum = tileNumber;
                at.extra = extraText;
                at.enabled = false;
            }
            // Initial placement from the current tile position; the next AdvanceObjectLocations
            // recomputes it from worldNear and worldFar.
            ot.objectTransform.position = worldPosition + myCopy.offset;
            objects.Add(ot);
            // The obstacle's overlay name may change the overlay UVs, so the cache is cleared.
            ResetOverlay();
            return true;
        }
    }
}
