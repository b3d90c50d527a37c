/*
 * Scrolls an endless grid of lane tiles along an iTween path and builds rows, obstacles,
 * decoration and meshes for them. Each frame Update turns game time and speed into a fraction of
 * the path, and Travel moves every tile down by that fraction; whenever the accumulated travel
 * passes tileGap, a new row is created and obstacles and decoration are pulled for it. Tiles are
 * stored per world lane number, and activeCenter offsets world numbers to the centred numbering
 * used by lanesSetups, so a lane shift only moves that offset. LateUpdate then builds per-material
 * meshes from the on-screen tiles, merges raised geometry into shared buffers, advances tile
 * objects and ages the cached path points. Init must have run first; Start calls it, and it does
 * its work once.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Runner.Obstacles;

namespace Runner.Lanes
{
    /// <summary>
    /// Shared through Singleton; every public query here answers in world lane numbers unless it
    /// converts with WorldToCenterLane.
    /// </summary>
    public class SplineLanes : Singleton<SplineLanes>
    {
        /// <summary>
        /// Divides the per-frame travel in Update: travel = deltaTime * GameplayController.speed *
        /// 0.1 / movementSpeed. With deltaTime 0.02, speed 10 and the default 10, a frame moves
        /// 0.002 of the path.
        /// </summary>
        [SerializeField]
        private float movementSpeed = 10f;
        /// <summary>
        /// Path fraction between two rows; at 0.02 and 0.002 per frame a row is created every ten
        /// frames.
        /// </summary>
        [SerializeField]
        private float tileGap = .02f;
        /// <summary>
        /// World X spacing per lane number, used for tile placement and passed to mesh generation.
        /// </summary>
        [SerializeField]
        private float laneGap = 1f;

        /// <summary>
        /// Lower bound of the integer Random.Range that sets how many rows pass between random
        /// decorations; the upper bound is exclusive, so 1 and 3 give 1 or 2.
        /// </summary>
        [SerializeField]
        private int decoMinRowRange = 1;
        [SerializeField]
        private int decoMaxRowRange = 3;

        /// <summary>
        /// Bounds for how many random decorations one decorated row gets; when both are 1 the range
        /// yields 1.
        /// </summary>
        [SerializeField]
        private int decoMinPerRow = 1;
        [SerializeField]
        private int decoMaxPerRow = 1;

        /// <summary>
        /// Its nodes are copied once into pathNodes, so edits to the path after the first query are
        /// not seen.
        /// </summary>
        [SerializeField]
        private iTweenPath path;
        private Vector3[] pathNodes;
        /// <summary>
        /// Read once in Init through IntWithSave.value, which may write a PlayerPrefs key as a side
        /// effect.
        /// </summary>
        [SerializeField]
        private IntWithSave minimumRowsBeforeShift = new IntWithSave();

        /// <summary>
        /// One entry per centred lane, lowest first; index 0 and the last entry bound the centred
        /// range checked throughout the class.
        /// </summary>
        public List<LanePatterns> lanesSetups = new List<LanePatterns>();

        /// <summary>
        /// Runs when inspector values change, numbering setups symmetrically around zero.
        /// </summary>
        private void OnValidate()
        {
            // Integer division centres the numbers: 5 setups give -2..2, 4 setups give -2..1.
            int lowestLane = -(lanesSetups.Count / 2);
            for (int i = 0; i < lanesSetups.Count; i++)
            {
                lanesSetups[i].laneNumber = lowestLane + i;
            }
        }

        #region path information
        /// <summary>
        /// Lazy copy of the path nodes, built on the first call and reused afterwards.
        /// </summary>
        public Vector3[] GetPathNodes()
        {
            if(pathNodes != null)
                return pathNodes;

            List<Vector3> mine = new List<Vector3>();
            foreach(Vector3 v in path.nodes)
                mine.Add(new Vector3(v.x, v.y, v.z));
            pathNodes = mine.ToArray();

            return pathNodes;
        }

        /// <summary>
        /// Scratch values filled by TryLookup and blended in GetPathPosition.
        /// </summary>
        private Vector3 t1 = Vector3.zero, t2 = Vector3.zero;
        private float v;
        /// <summary>
        /// Lookup tolerances are set in Init (0.075 here, 0.05 for positions).
        /// </summary>
        public AdaptiveFloatLookupTable<Vector3> normalsAdaptiveTable = new AdaptiveFloatLookupTable<Vector3>();
        public AdaptiveFloatLookupTable<Vector3> positionsAdaptiveTable = new AdaptiveFloatLookupTable<Vector3>();

        /// <summary>
        /// Returns a point at fraction p of the path. When the table can bracket p, the two stored
        /// points are lerped by the returned blend; otherwise the exact point comes from
        /// iTween.PointOnPath and is stored, so sampling grows as new fractions are asked for.
        /// </summary>
        public Vector3 GetPathPosition(float p)
        {
            if(positionsAdaptiveTable.TryLookup(ref t1, ref t2, ref v, p))
            {
                return Vector3.Lerp(t1, t2, v);
            }

            t1 = iTween.PointOnPath(GetPathNodes(), p);
            positionsAdaptiveTable.AddLookup(t1, p);
            return t1;
        }
        #endregion

        #region lane helpers
        /// <summary>
        /// Lane 3 with laneGap 1 gives 3; negative lanes give negative X.
        /// </summary>
        public float NodesXForLane(int lane)
        {
            return lane * laneGap;
        }

        /// <summary>
        /// Tag of the tile in a world lane nearest to pAlong. The scan stops as soon as the
        /// distance stops shrinking, so it relies on the lane's tiles being ordered by
        /// currentPercentage; a missing lane, or an empty one after the logged error, counts as
        /// nonRunable.
        /// </summary>
        public ETileTags TagForLaneTile (int lane, float pAlong)
        {
            List<LaneTile> tileList = null;
            if(lanes.TryGetValue(lane, out tileList))
            {
                if(tileList.Count == 0)
                {
                    Debug.LogError("no tiles, something gone wrong");
                    return ETileTags.nonRunable;
                }

                LaneTile tile = tileList[0];
                float distance = Mathf.Abs(tileList[0].currentPercentage - pAlong);

                // Example: percentages 0.2, 0.4, 0.6 and pAlong 0.45 give distances 0.25, 0.05,
                // 0.15, so the loop returns at the third tile with the second one.
                for(int i = 1; i < tileList.Count; i++)
                {
                    float d = Mathf.Abs(tileList[i].currentPercentage - pAlong);
                    if(d < distance)
                    {
                        tile = tileList[i];
                        distance = d;
                    }else
                    {
                        return tile.tileTag;
                    }
                }
                return tile.tileTag;
            }
            return ETileTags.nonRunable;
        }

        /// <summary>
        /// Same nearest-tile scan as TagForLaneTile, returning the tile itself, or null for a
        /// missing or empty lane.
        /// </summary>
        public LaneTile TileForLanePoint(int lane, float pAlong)
        {
            List<LaneTile> tileList = null;
            if(lanes.TryGetValue(lane, out tileList))
            {
                if(tileList.Count == 0)
                {
                    Debug.LogError("no tiles, something gone wrong");
                    return null;
                }

                LaneTile tile = tileList[0];
                float distance = Mathf.Abs(tileList[0].currentPercentage - pAlong);

                for(int i = 1; i < tileList.Count; i++)
                {
                    float d = Mathf.Abs(tileList[i].currentPercentage - pAlong);
                    if(d < distance)
                    {
                        tile = tileList[i];
                        distance = d;
                    }else
                    {
                        return tile;
                    }
                }
                return tile;
            }
            return null;
        }

        #endregion

        /// <summary>
        /// True from the row where a swap becomes due until CreateGroundRow finishes the lane
        /// change.
        /// </summary>
        public bool isShifting { get { return clearForLanesAdjustment; } }

        #region path saving for tiles
        /// <summary>
        /// Per-row caches of path points, keyed by tileNumber only, so every lane of one row shares
        /// an entry.
        /// </summary>
        private List<PathSave> nearPathPoints = new List<PathSave>();
        private List<PathSave> farPathPoints = new List<PathSave>();

        /// <summary>
        /// A cached point plus a freshness flag that CleanPaths clears each LateUpdate and the
        /// getters set again on use.
        /// </summary>
        private class PathSave
        {
            public int tileNumber = -1;
            public Vector3 pointOnPath = Vector3.zero;
            public bool isValid = true;

            /// <summary>
            /// Leaves tileNumber at -1, which no row created by NewRowAtPercentage carries.
            /// </summary>
            public PathSave(Vector3 p)
            {
                pointOnPath = p;
            }

            public PathSave(int tn, Vector3 p)
            {
                tileNumber = tn;
                pointOnPath = p;
            }
        }

        /// <summary>
        /// Returns the cached point for the tile's row, recomputing it at percent on the first call
        /// after CleanPaths marked it stale; within one frame the first caller's percent wins for
        /// that row.
        /// </summary>
        public Vector3 GetPathNear(LaneTile tile, float percent)
        {
            for(int i = 0; i < nearPathPoints.Count; i++)
            {
                if(nearPathPoints[i].tileNumber == tile.tileNumber)
                {
                    if(nearPathPoints[i].isValid)
                    {
                        return nearPathPoints[i].pointOnPath;
                    }else
                    {
                        nearPathPoints[i].isValid = true;
                        nearPathPoints[i].pointOnPath = GetPathPosition(percent);
                        return nearPathPoints[i].pointOnPath;
                    }
                }
            }

            PathSave ps = new PathSave(tile.tileNumber, GetPathPosition(percent));
            nearPathPoints.Add(ps);
            return(ps.pointOnPath);
        }

        /// <summary>
        /// Same caching scheme as GetPathNear, kept in a separate list so a row can hold both a
        /// near and a far point.
        /// </summary>
        public Vector3 GetPathFar(LaneTile tile, float percent)
        {
            for(int i = 0; i < farPathPoints.Count; i++)
            {
                if(farPathPoints[i].tileNumber == tile.tileNumber)
                {
                    if(farPathPoints[i].isValid)
                    {
                        return farPathPoints[i].pointOnPath;
                    }else
                    {
                        farPathPoints[i].isValid = true;
                        farPathPoints[i].pointOnPath = GetPathPosition(percent);
                        return farPathPoints[i].pointOnPath;
                    }
                }
            }

            PathSave ps = new PathSave(tile.tileNumber, GetPathPosition(percent));
            farPathPoints.Add(ps);
            return(ps.pointOnPath);
        }

        /// <summary>
        /// Runs at the end of LateUpdate: entries unused since the previous call are dropped, and
        /// the rest are marked stale so their next request recomputes them. Walking backwards keeps
        /// RemoveAt from shifting unvisited entries.
        /// </summary>
        private void CleanPaths()
        {
            for(int i = nearPathPoints.Count - 1; i >= 0; i--)
            {
                if(!nearPathPoints[i].isValid)
                {
                    nearPathPoints.RemoveAt(i);
                }else
                {
                    nearPathPoints[i].isValid = false;
                }
            }
            for(int i = farPathPoints.Count - 1; i >= 0; i--)
            {
                if(!farPathPoints[i].isValid)
                {
                    farPathPoints.RemoveAt(i);
                }else
                {
                    farPathPoints[i].isValid = false;
                }
            }
        }
        #endregion


        /// <summary>
        /// World lane number to its tiles, oldest first, since each row is appended as it is
        /// created.
        /// </summary>
        private Dictionary<int, List<LaneTile>> lanes = new Dictionary<int, List<LaneTile>>();
        /// <summary>
        /// Newest tile per world lane; it links each new tile to its predecessor and marks which
        /// lanes took part in the current row.
        /// </summary>
        private Dictionary<int, LaneTile> lastInLane = new Dictionary<int, LaneTile>();
        /// <summary>
        /// Per-lane state handed to RecursiveDecorativeObject each row.
        /// </summary>
        private Dictionary<int, List<StringInt>> rowsSinceRecursive = new Dictionary<int, List<StringInt>>();

        /// <summary>
        /// Scene parents for tiles, created on demand and keyed by the tile's
        /// centralAlignedLaneNumber.
        /// </summary>
        private Dictionary<int, Transform> laneParents = new Dictionary<int, Transform>();

        //meshes
        private Dictionary<Material, List<LaneTile>> tilesForMesh = new Dictionary<Material, List<LaneTile>>();
        /// <summary>
        /// One LanesTileMesh per material, found by a linear search in LateUpdate.
        /// </summary>
        private List<LanesTileMesh> meshes = new List<LanesTileMesh>();
        /// <summary>
        /// When false, mesh objects are still created, but Generate is never called on them.
        /// </summary>
        public bool generateMeshes = true;

        /// <summary>
        /// Starts at -1 and returns to -1 after each decoration, so one comes every nextDecoAt + 1
        /// rows: with nextDecoAt 2 the counter reads 0, 1, 2 and the third row is decorated.
        /// </summary>
        private int tilesSinceDeco = -1;
        private int nextDecoAt = 1;
        /// <summary>
        /// Undecoratable requests for tiles not yet created, consumed when NewRowAtPercentage
        /// builds the matching tile.
        /// </summary>
        private List<TileID> undecoratables = new List<TileID>();

        private bool inited = false;

        /// <summary>
        /// Tracks which pattern list each lane currently draws ground patterns from.
        /// </summary>
        private LaneListManager lanesLists = new LaneListManager();

        /// <summary>
        /// Switches for the three per-row steps in Travel.
        /// </summary>
        public bool gGround = true;
        public bool gDecorate = true;
        public bool gObstacles = true;

        /// <summary>
        /// Calls ClearObjects on every tile in every listed lane.
        /// </summary>
        public void ClearTileObjects()
        {
            for(int i = 0; i < listedLanes.Count; i++)
            {
                for(int j = 0; j < listedLanes[i].tiles.Count; j++)
                {
                    listedLanes[i].tiles[j].ClearObjects();
                }
            }
        }

        protected void Start()
        {
            Init();
        }

        /// <summary>
        /// Sets up lanes and pre-fills the path; returns early when already done, and with no
        /// setups it logs and returns without setting inited, so a later call tries again.
        /// </summary>
        public void Init()
        {
            if(inited)
                return;

            if(lanesSetups.Count == 0)
            {
                Debug.LogError("Problem with the lanes");
                return;
            }

            normalsAdaptiveTable.minimumDistanceToLookup = .075f;
            positionsAdaptiveTable.minimumDistanceToLookup = .05f;

            // Upper bound is exclusive for integer Random.Range.
            nextDecoAt = Random.Range(decoMinRowRange, decoMaxRowRange);
            
            
            // Twenty spare lanes on each side of the setups mean shifts of up to twenty lanes find
            // their lane already present. Three setups numbered -1..1 give world lanes -21..21, 43
            // in all.
            for(int i = -20; i < 0; i++)
            {
                lanes.Add(lanesSetups[0].laneNumber + i, new List<LaneTile>());
            }

            for(int i = 0; i < lanesSetups.Count; i++)
            {
                lanes.Add(lanesSetups[i].laneNumber, new List<LaneTile>());
                lanesLists.ManageLane(lanesSetups[i]);
            }

            for(int i = 1; i <= 20; i++)
            {
                lanes.Add(lanesSetups[lanesSetups.Count - 1].laneNumber + i, new List<LaneTile>());
            }

            // Builds the sorted list that Travel and LateUpdate iterate.
            RefreshLaneList();

            ObstaclePatterns op = GameObject.FindObjectOfType<ObstaclePatterns>();
            if(op != null)
                op.Init();

            minRowsBeforeShift = minimumRowsBeforeShift.value;

            // Pre-fills the whole path. The lanes are still empty so nothing moves, and the row
            // loop runs about 1 / tileGap times; with tileGap 0.02 the first row sits at 1 - 0.98
            // = 0.02, the next at 0.04, and so on, as if they had been created earlier and already
            // travelled.
            Travel(1f);

            inited = true;
        }

        /// <summary>
        /// activeTileNumber is the number the next row gets and rises by one per row; activeCenter
        /// is the world lane that centred lane 0 maps to.
        /// </summary>
        private int activeCenter = 0, activeTileNumber = 0;
        private float traveledSinceLastCreation = 0f;

        /// <summary>
        /// With activeCenter 2, world lane 3 is centred lane 1.
        /// </summary>
        public int WorldToCenterLane(int i)
        {
            return i - activeCenter;
        }
        public int CenterToWorldLane(int i)
        {
            return i + activeCenter;
        }

        public int GetActiveTileNumber()
        {
            return activeTileNumber;
        }

        /// <summary>
        /// Called each frame; whether Init has run is not checked here.
        /// </summary>
        protected void Update()
        {
            float currentSpeed = Singleton<GameTime>.Instance.deltaTime * GameplayController.speed;
            Travel((1f / movementSpeed) * currentSpeed * .1f);
        }

        /// <summary>
        /// When true, obstacle data is still pulled but never placed.
        /// </summary>
        public bool forceNoObstacles = false;
        /// <summary>
        /// Set when a swap is due and cleared when the second qualifying row after the shift is
        /// built.
        /// </summary>
        private bool clearForLanesAdjustment = false;
        /// <summary>
        /// Set once a shift is permitted, switching new rows to each lane's listDuringShift list.
        /// </summary>
        private bool activelyShifting = false;
        /// <summary>
        /// Marks that the lane offset has already moved during the current swap.
        /// </summary>
        private bool beenAdjusted = false;
        /// <summary>
        /// Rows since the swap began with no obstacle data; a shift needs at least two.
        /// </summary>
        private int rowsWithoutObstacles = 0;
        private int trackerIndex = 0;
        /// <summary>
        /// Distance travelled beyond the row threshold, used to place the new row further down the
        /// path.
        /// </summary>
        private float overshoot = 0f;
        private int minRowsBeforeShift = 0;
        /// <summary>
        /// Rows to wait before a shift may happen; reset to 10 while at most one lane's newest tile
        /// is runnable.
        /// </summary>
        private int availableAfter = 0;
        
        /// <summary>
        /// Moves every tile down the path by travel, then creates as many rows as the accumulated
        /// distance allows.
        /// </summary>
        protected void Travel (float travel)
        {
            traveledSinceLastCreation += travel;

            #region move tiles
            outWorldPoint = Vector3.zero;
            highTile = int.MinValue;
            lowTile = int.MaxValue;

            // One tracker per lane; rebuilt whenever the lane count changes, such as after a shift
            // adds a lane.
            if(trackers.Count != lanes.Count)
            {
                trackers = new List<TileLaneTracker>(lanes.Count);
                for(int i = 0; i < lanes.Count; i++)
                    trackers.Add(new TileLaneTracker(null));
            }
            // Each tracker starts at its lane's newest tile; listedLanes and lanes have the same
            // count, so each tracker gets a lane.
            trackerIndex = 0;
            for(int j = 0; j < listedLanes.Count; j++)
            {
                trackers[trackerIndex].Set(listedLanes[j].tiles);
                trackerIndex++;
                
                // Finds the tile-number range over all lanes; with no tiles, highTile stays below
                // lowTile and the walk below does nothing.
                for(int i = 0; i < listedLanes[j].tiles.Count; i++)
                {
                    if(listedLanes[j].tiles[i].tileNumber > highTile)
                    {
                        highTile = listedLanes[j].tiles[i].tileNumber;
                    }
                    if(listedLanes[j].tiles[i].tileNumber < lowTile)
                    {
                        lowTile = listedLanes[j].tiles[i].tileNumber;
                    }
                }
            }

            first = true;
            // Walks rows from newest to oldest, stepping every lane's tracker back in step. Lanes
            // are ordered by tileNumber, so a tracker's current tile is either in this row or in
            // an older one; each row's path point is computed once and shared by all its tiles.
            for(int i = highTile; i >= lowTile; i--)
            {
                first = true;

                for(int j = 0; j < trackers.Count; j++)
                {
                    trackedLane = trackers[j];

                    // An index of -1 marks a lane with no tiles or one whose tiles are all
                    // visited.
                    if(trackedLane.index < 0)
                        continue;

                    if(trackedLane.tiles[trackedLane.index].tileNumber == i)
                    {
                        if(first)
                        {
                            outWorldPoint = GetPathPosition(trackedLane.tiles[trackedLane.index].currentPercentage);
                            first = false;
                        }

                        bool onscreen = false;
                        // Tiles that AdvanceTo rejects leave both the lane and the mesh queue;
                        // removing at the current index is fine because the walk only moves to
                        // lower indices.
                        if(!trackedLane.tiles[trackedLane.index].AdvanceTo(trackedLane.tiles[trackedLane.index].currentPercentage 
                            - travel, outWorldPoint, out onscreen))
                        {
                            RemoveTilePieceForGeneration(trackedLane.tiles[trackedLane.index]);
                            trackedLane.tiles.RemoveAt(trackedLane.index);   
                        }else{

                            // Visible tiles are handed to the per-material mesh lists each frame.
                            if(onscreen)
                            {
                                AddTilePieceForGeneration(trackedLane.tiles[trackedLane.index]);
                            }
                        }

                        trackedLane.index--;
                    }
                }
            }
            #endregion

            // Example: tileGap 0.02 and 0.045 accumulated give two rows, the first with overshoot
            // 0.025 at 0.975, the next with overshoot 0.005 at 0.995, leaving 0.005 for later
            // frames.
            while(traveledSinceLastCreation >= tileGap)
            {
                overshoot = traveledSinceLastCreation - tileGap;

                // Ground first: obstacles and decoration look up the tiles whose tileNumber equals
                // activeTileNumber, so they need this row's tiles to exist and the counter not yet
                // raised.
                if(gGround)
                    CreateGroundRow(1f - overshoot);
                if(gObstacles)
                    GenerateObstacles();
                if(gDecorate)
                    DecorateRow();

                activeTileNumber++;

                traveledSinceLastCreation -= tileGap;
            }
        }

        /// <summary>
        /// Moves the centred range one world lane lower, adding the new outermost lane and
        /// refreshing the sorted list when it was missing.
        /// </summary>
        protected void LaneShiftLeft()
        {
            activeCenter--;
            if(!lanes.ContainsKey(lanesSetups[0].laneNumber + activeCenter))
            {
                lanes.Add(lanesSetups[0].laneNumber + activeCenter, new List<LaneTile>());
                RefreshLaneList();
            }
        }

        /// <summary>
        /// Mirror of LaneShiftLeft, moving the centred range one world lane higher.
        /// </summary>
        protected void LaneShiftRight()
        {
            activeCenter++;
            if(!lanes.ContainsKey(lanesSetups[lanesSetups.Count - 1].laneNumber + activeCenter))
            {
                lanes.Add(lanesSetups[lanesSetups.Count - 1].laneNumber + activeCenter, new List<LaneTile>());
                RefreshLaneList();
            }
        }

        /// <summary>
        /// Holds the same list object stored in lanes, so removals made through it change the
        /// dictionary's list too.
        /// </summary>
        [System.Serializable]
        public class ListedLane
        {
            public int laneNumber;
            public List<LaneTile> tiles = new List<LaneTile>();

            public ListedLane(int ln, List<LaneTile> tileList)
            {
                laneNumber = ln;
                tiles = tileList;
            }
        }

        /// <summary>
        /// Rebuilds the lane view in ascending lane number; dictionary enumeration order is not
        /// guaranteed, so the sort is needed.
        /// </summary>
        private void RefreshLaneList()
        {
            listedLanes.Clear();

            foreach(KeyValuePair<int, List<LaneTile>> kvp in lanes)
            {
                listedLanes.Add(new ListedLane(kvp.Key, kvp.Value));
            }

            listedLanes.Sort(
                delegate(ListedLane x, ListedLane y)
                {
                    return x.laneNumber.CompareTo(y.laneNumber);
                }
            );
        }

        /// <summary>
        /// Drives lane swaps before building the row. A swap becomes due every rowsUntilSwap rows
        /// after minRowsBeforeShift, for example at rows 60, 90 and so on with 30 and 40. It then
        /// waits for the countdown, more than one runnable lane, two obstacle-free rows and no
        /// running patterns. The first qualifying row moves the centre left or right at random; the
        /// next qualifying row ends the swap.
        /// </summary>
        protected void CreateGroundRow(float rowPercentage)
        {
            if(activeTileNumber > minRowsBeforeShift && activeTileNumber % Singleton<GameplayController>.Instance.rowsUntilSwap == 0)
            {
                rowsWithoutObstacles = 0;
                beenAdjusted = false;
                clearForLanesAdjustment = true;
            }
            if(clearForLanesAdjustment)
            {
                // Only each lane's newest tile is checked, since that is the row about to be
                // extended.
                int runnableLaneCount = 0;
                foreach(ListedLane ll in listedLanes)
                {
                    if(ll.tiles.Count == 0)
                        continue;
                    if(ll.tiles[ll.tiles.Count - 1].tileTag == ETileTags.runable)
                    {
                        runnableLaneCount++;
                    }
                }
                // A single open lane blocks the shift and restarts the ten-row countdown.
                if(runnableLaneCount <= 1)
                {
                    availableAfter = 10;
                }
                if(availableAfter <= 0 && runnableLaneCount > 1 && ! DecorativePatterns.hasRunningPatterns && !ObstaclePatterns.isRunningPattern)
                {
                    activelyShifting = true;
                }
                if(availableAfter <= 0
                    && runnableLaneCount > 1
                    && rowsWithoutObstacles >= 2
                    && !DecorativePatterns.hasRunningPatterns
                    && !ObstaclePatterns.isRunningPattern
                    )
                {
                    // Second qualifying row: build it, leave shift mode and return so the row is
                    // not built twice.
                    if(beenAdjusted)
                    {
                        NewRowAtPercentage(rowPercentage);

                        clearForLanesAdjustment = false;
                        activelyShifting = false;
                        return;
                    }
                    
                    // The shift happens before this row is built, so the row already uses the new
                    // centre.
                    if(UnityEngine.Random.value < .5f)
                    {
                        LaneShiftRight();
                    }else
                    {
                        LaneShiftLeft();
                    }
                    beenAdjusted = true;
                    Singleton<GameplayController>.Instance.Swapped();
                }else
                {
                    // Also runs while still waiting for obstacle-free rows or for patterns to end.
                    availableAfter--;
                }
            }
            NewRowAtPercentage(rowPercentage);
        }

        /// <summary>
        /// Builds one tile per world lane inside the centred range, with its pattern, links and
        /// parent. Lanes outside the range, left behind by shifts, get no new tiles and so fall out
        /// of later per-row steps.
        /// </summary>
        protected void NewRowAtPercentage(float rowPercentage)
        {
            foreach(KeyValuePair<int, List<LaneTile>> kvp in lanes)
            {
                int centeredLane = WorldToCenterLane(kvp.Key);
                if( centeredLane < lanesSetups[0].laneNumber ||
                    centeredLane > lanesSetups[lanesSetups.Count - 1].laneNumber)
                        continue;

                GroundTilePattern ground = null;
                int groundIndex = 0;
                // A running ground pattern for this world lane takes priority; the flag is false
                // while a swap is pending.
                IndexedPattern ip = DecorativePatterns.PullActiveGroundPattern(
                                    kvp.Key, 
                                    clearForLanesAdjustment ? false : true);

                LanePatterns lanePattern = lanesSetups.Find(
                    (LanePatterns lp) => { return lp.laneNumber == centeredLane; });

                if(ip == null)
                {
                    if(lanePattern == null)
                    {
                        Debug.Log("Not found the lane setup for the lane : " + centeredLane);
                        continue;
                    }

                    // A list switch can be scheduled for an exact tile number in this lane.
                    LanePatterns.ListAt la = lanePattern.listsAtTiles.Find(
                        l => l.atTileNumber == activeTileNumber && l.IsValid(centeredLane));

                    if(la != null && la.IsValid(centeredLane))
                    {
                        lanesLists.SetList(lanePattern.laneNumber, la.UseListName(centeredLane));
                    }

                    string use = null, patName = null;
                    // During a shift, the lane's shift list supplies a random pattern, falling
                    // back to the normal list when it yields none.
                    if(activelyShifting && !string.IsNullOrEmpty(lanePattern.listDuringShift))
                    {
                        LanePatterns.PatternList shiftList = lanePattern.patternLists.Find((LanePatterns.PatternList lp) => {
                            return lp.listName == lanePattern.listDuringShift;
                        });
                        if(shiftList != null)
                        {
                            patName = shiftList.randomPattern;
                        }
                        if(patName == null)
                        {
                            use = lanesLists.GetPattern(lanePattern);
                            patName = lanePattern.GetPatternName(use);
                        }
                    }else
                    {
                        use = lanesLists.GetPattern(lanePattern);
                        patName = lanePattern.GetPatternName(use);
                    }
                    // No pattern name leaves this lane without a tile in this row.
                    if(patName == null)
                        continue;
                    ground = GroundPatterns.Get(patName);
                    // A missing ground pattern returns from the method, so later lanes in the
                    // enumeration get no tile this row.
                    if(ground == null)
                    {
                        Debug.LogWarning("No pattern returned for thr ground pattern : " + patName);
                        return;
                    }
                    groundIndex = 0;
                    // Registers the new pattern so later rows in this lane continue it through
                    // PullActiveGroundPattern.
                    DecorativePatterns.SubmitNewGroundPattern(ground, kvp.Key);
                }else
                {
                    ground = ip.pattern;
                    groundIndex = ip.index;
                }
                
                LaneTile previousTile = null;
                string previousTileName = null;
                if(lastInLane.TryGetValue(kvp.Key, out previousTile))
                {
                    previousTileName = previousTile.GetPattern().name;
                }

                // X position uses the world lane number, so a shifted centre moves new tiles
                // sideways.
                LaneTile tile = new LaneTile(ground, previousTileName, groundIndex, centeredLane, activeTileNumber, rowPercentage
                    , lanePattern.generateAfter, lanePattern.destroyBelow, kvp.Key * laneGap);
                tile.extendTile = lanePattern.extendTiles;
                tile.generateTile = lanePattern.generateTiles;
                
                // Doubly links tiles within a lane, and lastInLane keeps the newest.
                tile.previousTile = previousTile;
                if(previousTile != null)
                {
                    previousTile.nextTile = tile;
                }
                lastInLane[kvp.Key] = tile;
                
                kvp.Value.Add(tile);
                
                // Applies an undecoratable request queued before this tile existed, then drops it.
                TileID foundUndeco = undecoratables.Find(
                    delegate(TileID d)
                    {
                        return d.laneNumber == kvp.Key
                        && d.tileNumber == activeTileNumber;
                    }
                );
                if(foundUndeco != null)
                {
                    tile.SetAsUndecoratable();
                    undecoratables.Remove(foundUndeco);
                }
                
                Transform parent = null;
                // Parents are created lazily under this object, one per key.
                if(!laneParents.TryGetValue(tile.centralAlignedLaneNumber, out parent))
                {
                    parent = new GameObject("lane : " + tile.centralAlignedLaneNumber).transform;
                    parent.parent = this.transform;
                    laneParents.Add(tile.centralAlignedLaneNumber, parent);
                }
                tile.parent = parent;

                newRow = true;

                // New tiles wait in tilesForData until Travel finds them on screen.
                AddTilePieceForData(tile);
            }
        }

        /// <summary>
        /// Set by NewRowAtPercentage; LateUpdate also reuses it as its found-a-mesh flag and passes
        /// it to Generate.
        /// </summary>
        private bool newRow = false;

        #region Elevated Lanes
        /// <summary>
        /// Rows to skip before the trail continues, trail pieces left, and how many of the last
        /// pieces use highProp.
        /// </summary>
        private int waitHighRemaining = 0;
        private int highRemaining = 0;
        private int highEndProps = 0;

        public ObstaclePattern.ObstacleData highStars = new ObstaclePattern.ObstacleData();
        public ObstaclePattern.ObstacleData highProp = new ObstaclePattern.ObstacleData();

        /// <summary>
        /// Pieces left before the trail steps to a neighbouring lane, and the section length it
        /// resets to.
        /// </summary>
        private int amountUntilHighShift = 2;
        private int highSectionLength = 2;
        /// <summary>
        /// Index among the row's runnable lanes, sorted by lane, where the next piece goes; -1
        /// means pick at random.
        /// </summary>
        private int highCreateAt = -1;
        /// <summary>
        /// -1 while the coroutine places pieces, so GenerateObstacles does not add more;
        /// afterwards, the first row GenerateObstacles may continue from.
        /// </summary>
        private int lockHighUntilTile = -1;

        /// <summary>
        /// Coroutine that places the opening stretch of an elevated trail on rows that already
        /// exist, one row every 0.05 seconds, starting from the oldest row still on the path. It
        /// stops early when a row has no runnable tile, then hands any remaining pieces to
        /// GenerateObstacles.
        /// </summary>
        public IEnumerator AddHighStars(int waitLength, int length, int endingProps, int sectionLength)
        {
            Debug.Log("Creating high objects for length : " + length);

            highRemaining = length;
            highEndProps = endingProps;
            waitHighRemaining = waitLength;
            highCreateAt = -1;
            highSectionLength = sectionLength;
            amountUntilHighShift = sectionLength;

            if(lanes.Count == 0)
            {
                Debug.LogError("cannot add high stars, no lanes");
                yield break;
            }

            List<LaneTile>[] lanesList = new List<LaneTile>[lanes.Count];
            lanes.Values.CopyTo(lanesList, 0);
            int lowest = int.MaxValue;
            foreach(List<LaneTile> l in lanesList)
            {
                if((l.Count - 1) < 0)
                    continue;
                
                if(l[0].tileNumber < lowest)
                {
                    lowest = l[0].tileNumber;
                }
            }
            Debug.Log("lowest = " + lowest + "     active = " + activeTileNumber);

            int targetTile = 0;
            // Worked cases with lowest 10 and active 60: a wait of 5 gives target 10 + 5 = 15; a
            // wait of 55 fails the bound check and gives target 10.
            if(activeTileNumber - waitHighRemaining < lowest)
            {
                waitHighRemaining -= activeTileNumber - lowest;
                targetTile = activeTileNumber;
                
                waitHighRemaining = 0;
            }
            targetTile = lowest + waitHighRemaining;
            waitHighRemaining = 0;
            lockHighUntilTile = -1;

            while(highRemaining > 0)
            {
                // Re-read every step because rows may have been added or removed during the wait.
                lanesList = new List<LaneTile>[lanes.Count];
                lanes.Values.CopyTo(lanesList, 0);

                if(!CreateHighTile(lanesList, targetTile))
                {
                    break;
                }

                targetTile++;

                yield return new WaitForSeconds(0.05f);
            }

            Debug.Log("---------------------- Initial creation ended ---------------- ");
            // From this row onward GenerateObstacles continues the trail on newly created rows.
            lockHighUntilTile = targetTile;
        }

        /// <summary>
        /// Places one trail piece on the runnable tile at the chosen index in row targetTile;
        /// returns false when that row has no runnable tile.
        /// </summary>
        protected bool CreateHighTile(IList<List<LaneTile>> lanesList, int targetTile)
        {
            List<LaneTile> runables = new List<LaneTile>();
            foreach(List<LaneTile> l in lanesList)
            {
                if((l.Count - 1) < 0)
                {
                    continue;
                }

                foreach(LaneTile d in l)
                {
                    if(d.tileNumber == targetTile)
                    {
                        if(d.tileTag == ETileTags.runable)
                        {
                            runables.Add(d);
                        }
                    }
                }
            }
            // Sorting by lane makes the index mean left-to-right position.
            runables.Sort(
                delegate(LaneTile x, LaneTile y)
                {
                    return x.laneNumber.CompareTo(y.laneNumber);
                }
            );

            if(runables.Count == 0)
            {
                Debug.LogWarning("No runnable tiles found for tileNumber : " + targetTile);
                return false;
            }

            if(highCreateAt < 0)
            {
                highCreateAt = UnityEngine.Random.Range(0, runables.Count);
            }

            // Every highSectionLength pieces the trail moves one lane, bouncing at the edges: with
            // section length 2 the third and fifth pieces move.
            if(amountUntilHighShift <= 0)
            {
                amountUntilHighShift = highSectionLength;
                if(highCreateAt == 0)
                {
                    highCreateAt = 1;
                }else if(highCreateAt == runables.Count - 1)
                {
                    highCreateAt = highCreateAt - 1;
                }else
                {
                    highCreateAt = (UnityEngine.Random.value < .5f) ? highCreateAt - 1 : highCreateAt + 1;
                }
            }
            amountUntilHighShift--;

            ObstaclePattern.ObstacleData use = null;
            // The last highEndProps pieces use highProp. With length 10 and 2 ending props, pieces
            // run stars while highRemaining is 10..3, then props at 2 and 1.
            if(highRemaining <= highEndProps)
            {
                highEndProps--;
                use = highProp;
            }else
            {
                use = highStars;
            }            
            // The runnable count can fall below the index in a later row; the piece is then
            // skipped but still counted.
            if(runables.Count > highCreateAt)
                runables[highCreateAt].AddInteractiveObject(use, "Balloons", 0, string.Empty);
            highRemaining--;

            return true;
        }

        #endregion

        private bool first = true;
        private int highTile = int.MinValue, lowTile = int.MaxValue;
        /// <summary>
        /// After the opening rows, pulls one obstacle slot per runnable lane in the new row, left
        /// to right, and applies lane-list changes, objects or overlays. It also continues any
        /// elevated trail and counts obstacle-free rows for lane swaps.
        /// </summary>
        protected void GenerateObstacles()
        {
            if(activeTileNumber > Singleton<GameplayController>.Instance.skipObjectForFirstRowCount)
            {
                List<LaneTile> checkable = new List<LaneTile>();
                
                // Only the newest row counts: a lane that a shift left behind keeps its old last tile.
                foreach(KeyValuePair<int, LaneTile> lt in lastInLane)
                {
                    if(lt.Value.tileTag == ETileTags.runable && lt.Value.tileNumber == activeTileNumber)
                    {
                        checkable.Add(lt.Value);
                    }
                }

                checkable.Sort(
                    delegate(LaneTile x, LaneTile y)
                    {
                        return x.laneNumber.CompareTo(y.laneNumber);
                    }
                );

                bool wasObstacle = false;
                for(int i = 0; i < checkable.Count; i++)
                {
                    string patternName = ObstaclePatterns.patternName;
                    // The last argument is false while obstacles are forced off or a swap is
                    // pending.
                    spawn = ObstaclePatterns.PullPatternObstacle(i, checkable.Count, 
                        forceNoObstacles || clearForLanesAdjustment ? false : true);
                    if(!forceNoObstacles && spawn != null && spawn.obstacleData != null)
                    {
                        // Any returned obstacle data counts, even when it only sets an overlay or
                        // a lane list.
                        wasObstacle = true;
                        if(!string.IsNullOrEmpty(spawn.obstacleData.laneListSetTo))
                        {
                            int centeredLane = WorldToCenterLane(checkable[i].laneNumber);
                            lanesLists.SetList(centeredLane, spawn.obstacleData.laneListSetTo);
                        }
                        if(spawn.obstacleData.validObstacle)
                        {
                            checkable[i].AddInteractiveObject(spawn.obstacleData, patternName, i, "ln:" + checkable[i].laneNumber);
                            wasObstacle = true;
                        }else
                        {
                            if(!string.IsNullOrEmpty(spawn.obstacleData.overlayName))
                            {
                                checkable[i].overlayName = spawn.obstacleData.overlayName;
                            }
                        }
                    }
                    // The high-trail step runs once per row, on its first runnable lane.
                    if(i > 0)
                        continue;
                    if(waitHighRemaining > 0)
                    {
                        waitHighRemaining--;
                    }else if(highRemaining > 0 && lockHighUntilTile > 0 && lockHighUntilTile <= activeTileNumber)
                    {
                        Debug.Log("\t\tcreating new high at active");
                        
                        List<LaneTile>[] lanesList = new List<LaneTile>[lanes.Count];
                        lanes.Values.CopyTo(lanesList, 0);

                        CreateHighTile(lanesList, activeTileNumber);
                    }
                }
                // A row-wide list change applies to every lane through the single-argument
                // SetList.
                string addListTo = ObstaclePatterns.PullRowLaneList(checkable.Count);
                if(!string.IsNullOrEmpty(addListTo))
                {
                    lanesLists.SetList(addListTo);
                }
                // Feeds the two-row requirement in CreateGroundRow.
                if(!wasObstacle)
                {
                    rowsWithoutObstacles++;
                }
            }
        }
        /// <summary>
        /// The last slot pulled in GenerateObstacles.
        /// </summary>
        protected ObstacleTileData spawn = null;

        /// <summary>
        /// Runs the per-lane recursive decoration on the new row, then places random decorations on
        /// it every nextDecoAt + 1 rows.
        /// </summary>
        protected void DecorateRow()
        {
            foreach(KeyValuePair<int, LaneTile> kvp in lastInLane)
            {
                // As for obstacles, a lane left behind by a shift is skipped.
                if(kvp.Value != null && kvp.Value.tileNumber == activeTileNumber)
                {
                    List<StringInt> rows = null;

                    // The lane's state list is created on first use and passed in so the tile can
                    // read and update it.
                    if(rowsSinceRecursive.TryGetValue(kvp.Key, out rows))
                    {
                        if(kvp.Value.RecursiveDecorativeObject(rows))
                        {
                            rowsSinceRecursive[kvp.Key] = rows;
                        }
                    }else
                    {
                        rows = new List<StringInt>();
                        rowsSinceRecursive.Add(kvp.Key, rows);
                        if(kvp.Value.RecursiveDecorativeObject(rows))
                        {
                            rowsSinceRecursive[kvp.Key] = rows;
                        }
                    }
                }
            }
            
            tilesSinceDeco++;

            if(tilesSinceDeco >= nextDecoAt)
            {
                // Integer Random.Range, so the count is decoMinPerRow up to decoMaxPerRow - 1, or
                // decoMinPerRow when the two are equal.
                for(int i = 0,
                    count = UnityEngine.Random.Range(decoMinPerRow, decoMaxPerRow);
                    i < count; i++)
                    RandomDecorationOnLastRow();

                nextDecoAt = UnityEngine.Random.Range(decoMinRowRange, decoMaxRowRange);

                tilesSinceDeco = -1;
            }
        }

        /// <summary>
        /// Weighted pick of one centred lane whose newest tile is in the new row and can be
        /// decorated, followed by a decoration attempt on that lane's last tile. Both passes skip
        /// the same lanes, so the running sum reaches the same total.
        /// </summary>
        protected void RandomDecorationOnLastRow()
        {
            float totalWeights = 0f;

            foreach(LanePatterns lp in lanesSetups)
            {
                LaneTile t = null;
                if(lastInLane.TryGetValue(CenterToWorldLane(lp.laneNumber), out t))
                {
                    if(!(t.tileNumber == activeTileNumber && t.canBeDeco))
                    {
                        continue;
                    }
                }else
                    continue;

                totalWeights += lp.laneDecoWeight;
            }

            // Example: eligible weights 1, 2, 1 total 4; a roll of 2.5 passes 1, then 3 > 2.5, so
            // the middle lane is chosen. A total of 0 chooses nothing, and the method returns.
            totalWeights = UnityEngine.Random.Range(0, totalWeights);

            float passed = 0f;
            int chosenLane = int.MinValue;

            foreach(LanePatterns lp in lanesSetups)
            {
                LaneTile t = null;
                if(lastInLane.TryGetValue(CenterToWorldLane(lp.laneNumber), out t))
                {
                    if(!(t.tileNumber == activeTileNumber && t.canBeDeco))
                    {
                        continue;
                    }
                }else
                    continue;
                
                passed += lp.laneDecoWeight;
                if(totalWeights < passed)
                {
                    chosenLane = CenterToWorldLane(lp.laneNumber);
                    break;
                }
            }

            if(chosenLane == int.MinValue)
                return;

            List<LaneTile> selectedLane = new List<LaneTile>();
            if(lanes.TryGetValue(chosenLane, out selectedLane))
            {
                if(selectedLane.Count == 0)
                {
                    Debug.LogError("trying to create deco on a lane with no tiles");
                }
                else if(selectedLane[selectedLane.Count - 1] != null)
                {
                    if(!selectedLane[selectedLane.Count - 1].AddDecorativeObject())
                    {
                    }
                }
            }else
            {
                Debug.LogError("problem with getting decoable lane");
            }
        }

        /// <summary>
        /// Whether a world tile position lies in the centred range and its lane setup allows
        /// undecoratable marks.
        /// </summary>
        public bool CanAddUndecoratable(TileID tile)
        {
            int centeredLane = WorldToCenterLane(tile.laneNumber);
            if( centeredLane < lanesSetups[0].laneNumber ||
                centeredLane > lanesSetups[lanesSetups.Count - 1].laneNumber)
                return false;
                
            LanePatterns lp = lanesSetups.Find(ls => { return ls.laneNumber == centeredLane; });

            if(lp.deneiUndecorate)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A world lane number and row number, as used by undecoratables.
        /// </summary>
        [System.Serializable]
        public class TileID
        {
            public int laneNumber;
            public int tileNumber;

            public TileID()
            {
                
            }

            public TileID(int lane, int tile)
            {
                laneNumber = lane;
                tileNumber = tile;
            }
        }
        /// <summary>
        /// Marks a world tile position as undecoratable unless it lies outside the centred range or
        /// its setup denies or refuses it. An existing tile is marked now; otherwise the request is
        /// queued for NewRowAtPercentage, and both paths return true.
        /// </summary>
        public bool AddUndecoratable(TileID tile)
        {
            int centeredLane = WorldToCenterLane(tile.laneNumber);
            if( centeredLane < lanesSetups[0].laneNumber ||
                centeredLane > lanesSetups[lanesSetups.Count - 1].laneNumber)
                return false;

            LanePatterns lp = lanesSetups.Find(ls => { return ls.laneNumber == centeredLane; });
            
            if(lp.deneiUndecorate || lp.refuseUndecorate)
            {
                return false;
            }

            List<LaneTile> tileSet = null;
            if(lanes.TryGetValue(tile.laneNumber, out tileSet))
            {
                LaneTile tTile = tileSet.Find(l => { return l.tileNumber == tile.tileNumber;});
                if(tTile != null)
                {
                    tTile.SetAsUndecoratable();
                    return true;
                }
            }
            undecoratables.Add(tile);
            
            return true;
        }

        /// <summary>
        /// New tiles go here and are removed when they become visible or are destroyed.
        /// </summary>
        private void AddTilePieceForData(LaneTile lt)
        {
            tilesForData.Add(lt);
        }

        private List<LaneTile> tilesForData = new List<LaneTile>();
        /// <summary>
        /// Snapshot of tilesForMesh values, rebuilt when a material is added; the lists are shared,
        /// so later additions show through.
        /// </summary>
        private List<LaneTile>[] tilesForMeshArray = null;
        private GameObject tempGameObject = null;
        private Material tempMaterial = null;
        /// <summary>
        /// Raised geometry returned by the last Generate call, merged below into raisedMeshes.
        /// </summary>
        private List<MeshData> raisedMeshGenerationData = null;

        /// <summary>
        /// Per-material buffers for raised geometry, their write cursors, and the objects that
        /// render them.
        /// </summary>
        private Dictionary<Material, MeshData> raisedMeshes = new Dictionary<Material, MeshData>();
        private List<MaterialVertexIndex> activeVertexIndex = new List<MaterialVertexIndex>();
        private Dictionary<Material, MeshFromData> meshObjects = new Dictionary<Material, MeshFromData>();
        
        /// <summary>
        /// Builds the meshes once all of this frame's Update travel is done. It does nothing before
        /// any tile has been on screen, and stops once meshes exist and the game state is not
        /// running.
        /// </summary>
        protected void LateUpdate()
        {
            if(tilesForMeshArray == null
                || (Singleton<GameplayController>.Instance.state != EGameplayState.running && meshObjects.Count > 0)
                )
                return;

            // Write cursors restart each frame, so this frame's data overwrites last frame's slots
            // instead of growing the buffers; the slots it does not reach are cut off below.
            for(int j = 0; j < activeVertexIndex.Count; j++)
            {
                activeVertexIndex[j].index = 0;
            }

            MaterialVertexIndex recycled = null;

            for(int i = 0; i < tilesForMeshArray.Length; i++)
            {
                if(tilesForMeshArray[i].Count == 0)
                    continue;
                
                tempMaterial = tilesForMeshArray[i][0].myMaterial;
                raisedMeshGenerationData = null;

                newRow = false;
                // Reuses the mesh for this material if one exists; otherwise a new mesh object is
                // created below.
                for(int j = 0; j < meshes.Count; j++)
                {
                    if(meshes[j].forMaterial == tempMaterial)
                    {
                        if(generateMeshes)
                        {
                            meshes[j].Generate(tilesForMeshArray[i], tilesForData, laneGap, tileGap, out raisedMeshGenerationData, newRow);
                        }
                        newRow = true;
                        break;
                    }
                }
                if(!newRow)
                {
                    tempGameObject = new GameObject("MeshObject : " + tempMaterial.name);
                    LanesTileMesh ltm = tempGameObject.AddComponent<LanesTileMesh>();
                    tempGameObject.transform.parent = this.transform;
                    ltm.forMaterial = tempMaterial;
                    if(generateMeshes)
                    {
                        ltm.Generate(tilesForMeshArray[i], tilesForData, laneGap, tileGap, out raisedMeshGenerationData, newRow);
                    }
                    meshes.Add(ltm);
                }
                newRow = false;

                // Appends each piece at the material's cursor. Example: a first piece of 8
                // vertices goes to slots 0..7, and a second of 4 starts at 8 with its triangle
                // indices written from (8 / 4) * 6 = 12 and each raised by 8.
                if(raisedMeshGenerationData != null)
                {
                    foreach(MeshData md in raisedMeshGenerationData)
                    {
                        if(md.forMaterial == null || md.vertices.Count == 0)
                        {
                            continue;
                        }

                        MeshData addTo = null;
                        // First piece of a material: create its buffer and find or create its
                        // cursor.
                        if(!raisedMeshes.TryGetValue(md.forMaterial, out addTo))
                        {
                            addTo = new MeshData();
                            addTo.forMaterial = md.forMaterial;
                            raisedMeshes.Add(addTo.forMaterial, addTo);

                            recycled = null;
                            recycled = activeVertexIndex.Find(
                                delegate(MaterialVertexIndex a)
                                {
                                    return ((a.m == addTo.forMaterial));                                    
                                }
                            );

                            if(recycled == null)
                            {
                                recycled = new MaterialVertexIndex(addTo.forMaterial, 0);
                                activeVertexIndex.Add(recycled);
                            }else
                            {
                                recycled.index = 0;
                            }
                        }

                        if(addTo == null)
                            continue;

                        recycled = null;
                        recycled = activeVertexIndex.Find(
                            delegate(MaterialVertexIndex a)
                            {
                                return ((a.m == addTo.forMaterial));                                    
                            }
                        );

                        if(recycled == null)
                            continue;

                        int baseLoop = recycled.index;

                        //recycle a vertice if it exists, otherwise add a new one to the end
                        for(int j = 0; j < md.vertices.Count; j++)
                        {
                            // Vertex slots already present are overwritten, and new ones are
                            // appended along with normals and uvs.
                            if(addTo.vertices.Count > (j + baseLoop))
                            {
                                addTo.vertices[j + baseLoop] = md.vertices[j];
                            }else
                            {
                                addTo.vertices.Add(md.vertices[j]);
                                addTo.normals.Add(md.normals[j]);
                                addTo.uvs.Add(md.uvs[j]);
                            }
                        }
                        recycled.index += md.vertices.Count;
                        
                        int baseFaceLoop = (baseLoop / 4) * 6; //there are 6 face indices for every 4 vertices
                        //recycle a face if it exists, otherwise add a new one to the end
                        for(int j = 0; j < md.tris.Count; j++)
                        {
                            if(addTo.tris.Count > (j + baseFaceLoop))
                            {
                                addTo.tris[j + baseFaceLoop] = md.tris[j] + baseLoop;
                            }else
                            {
                                addTo.tris.Add(md.tris[j] + baseLoop);
                            }
                        }
                    }
                }
            }

            // Creates each material's render object on first use, trims the buffers to this
            // frame's data and regenerates the mesh.
            foreach(KeyValuePair<Material, MeshData> kvp in raisedMeshes)
            {
                MeshFromData mfd = null;
                
                if(!meshObjects.TryGetValue(kvp.Key, out mfd))
                {
                    mfd = new GameObject("RaiseMesh_" + kvp.Key.name)
                    {
                        transform = { parent = this.transform }
                    }.AddComponent<MeshFromData>();
                    meshObjects.Add(kvp.Key, mfd);                    
                }

                if(mfd == null)
                    continue;

                // Slots past this frame's write cursor hold an earlier frame's data, so they go.
                int used = activeVertexIndex.Find(a => a.m == kvp.Key).index;
                kvp.Value.vertices.RemoveRange(used, kvp.Value.vertices.Count - used);
                kvp.Value.normals.RemoveRange(used, kvp.Value.normals.Count - used);
                kvp.Value.uvs.RemoveRange(used, kvp.Value.uvs.Count - used);
                kvp.Value.tris.RemoveRange((used / 4) * 6, kvp.Value.tris.Count - (used / 4) * 6);
                mfd.Generate(kvp.Value);
            }

            // All tiles update their object data before any moves its objects, in two separate
            // passes.
            for(int i = 0; i < listedLanes.Count; i++)
            {
                for(int j = 0; j < listedLanes[i].tiles.Count; j++)
                {
                    listedLanes[i].tiles[j].AdvanceObjectData();
                }
            }

            for(int i = 0; i < listedLanes.Count; i++)
            {
                for(int j = 0; j < listedLanes[i].tiles.Count; j++)
                {
                    listedLanes[i].tiles[j].AdvanceObjectLocations();
                }
            }

            // Last, so the path cache is aged after every lookup of this frame.
            CleanPaths();
        }

        private TileLaneTracker trackedLane;
        private Vector3 outWorldPoint = Vector3.zero;
        private List<TileLaneTracker> trackers = new List<TileLaneTracker>();

        /// <summary>
        /// A cursor over one lane's tiles for Travel's row walk, starting at the newest tile; -1
        /// when the list is empty or null.
        /// </summary>
        protected class TileLaneTracker
        {
            public List<LaneTile> tiles;
            public int index = -1;

            public TileLaneTracker(List<LaneTile> tileList)
            {
                tiles = tileList;
                if(tiles != null)
                {
                    index = tiles.Count - 1;
                }
            }

            public void Set(List<LaneTile> tileList)
            {
                tiles = tileList;
                if(tiles != null)
                {
                    index = tiles.Count - 1;
                }
            }
        }

        /// <summary>
        /// Moves a visible tile from the data list to its material's mesh list; tiles without a
        /// material are not added and give false.
        /// </summary>
        private bool AddTilePieceForGeneration(LaneTile lt)
        {
            tilesForData.Remove(lt);
            
            Material m = lt.myMaterial;
            if(m != null)
            {
                List<LaneTile> list = null;
                if(tilesForMesh.TryGetValue(m, out list))
                {
                    list.Add(lt);
                }else
                {
                    list = new List<LaneTile>();
                    list.Add(lt);
                    tilesForMesh.Add(m, list);
                    Dictionary<Material, List<LaneTile>>.ValueCollection values = tilesForMesh.Values;
                    tilesForMeshArray = new List<LaneTile>[values.Count];
                    values.CopyTo(tilesForMeshArray, 0);
                }
                return true;
            }

            return false;
        }
        /// <summary>
        /// Drops a tile from both the data list and its material list; true only when it was in a
        /// material list.
        /// </summary>
        private bool RemoveTilePieceForGeneration(LaneTile lt)
        {
            tilesForData.Remove(lt);

            Material m = lt.myMaterial;
            if(m != null)
            {
                List<LaneTile> list = null;
                if(tilesForMesh.TryGetValue(m, out list))
                {
                    return list.Remove(lt);
                }
            }
            return false;
        }

        /// <summary>
        /// Sorted view of lanes, rebuilt by RefreshLaneList whenever a lane is added.
        /// </summary>
        private List<ListedLane> listedLanes = new List<ListedLane>();

        /// <summary>
        /// An inspector integer that returns the first listed value whose PlayerPrefs key is not
        /// yet set, and otherwise the default.
        /// </summary>
        [System.Serializable]
        public class IntWithSave
        {
            [System.Serializable]
            public class IntKey
            {
                public int i;
                public string key;
                public bool setOnDone = true;

                public IntKey()
                {
                    
                }

                /// <summary>
                /// An entry counts until its key exists in PlayerPrefs.
                /// </summary>
                public bool isValid{ get { return !PlayerPrefs.HasKey(key); } }
            }

            [SerializeField]
            private int defaultValue = 0;
            [SerializeField]
            private List<IntKey> values = new List<IntKey>();

            /// <summary>
            /// Reading can write PlayerPrefs: with setOnDone, the chosen entry's key is stored, so
            /// the next read moves on. Entries 5 and 10 with setOnDone give 5, then 10, then the
            /// default on later reads.
            /// </summary>
            public int value
            {
                get
                {
                    foreach(IntKey i in values)
                    {
                        if(i.isValid)
                        {
                            if(i.setOnDone)
                            {
                                PlayerPrefs.SetInt(i.key, i.i);
                            }
                            return i.i;
                        }
                    }
                    return defaultValue;
                }
            }

            public IntWithSave()
            {

            }
        }
        /// <summary>
        /// Write cursor into one material's raised-mesh buffer, reset to zero at the start of each
        /// LateUpdate.
        /// </summary>
        private class MaterialVertexIndex
        {
            public Material m;
            public int index;

            public MaterialVertexIndex()
            {
                m = null;
                index = 0;
            }

            public MaterialVertexIndex(Material mat, int ind)
            {
                m = mat;
                index = ind;
            }
        }
    }
}
