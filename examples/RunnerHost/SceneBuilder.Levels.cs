using System.Collections.Generic;
using UnityEngine;
using Runner;
using Runner.Lanes;
using Runner.Obstacles;

namespace RunnerHost
{
	public static partial class SceneBuilder
	{
		static tk2dSpriteCollectionData groundAtlas;
		static tk2dSpriteCollectionData overlayAtlas;

		/// <summary>Shared decoration and obstacle prefabs, by the names the patterns use.</summary>
		static List<SpawnObject> decorations;
		static List<SpawnObject> obstacles;
		static GameObject starVisual;

		static void BuildPools(GameObject root)
		{
			foreach (string pool in new string[] { "PickUpObjects", "DecorativeObjects", "ObstacleObjects" })
				New(pool, root).AddComponent<PathologicalGames.SpawnPool>().poolName = pool;
		}

		/// <summary>The tile sprite collections: each sprite a quad in a 4x4 atlas.</summary>
		static void BuildAtlases(GameObject root)
		{
			GameObject atlases = New("Atlases", root);
			groundAtlas = Atlas(atlases, "GroundAtlas", "road", "roadBlock", "roadBlockStart", "roadBlockEnd", "grass", "fence");
			overlayAtlas = Atlas(atlases, "OverlayAtlas", "stripes", "arrows", "puddle");
		}

		static tk2dSpriteCollectionData Atlas(GameObject parent, string name, params string[] sprites)
		{
			tk2dSpriteCollectionData atlas = New(name, parent).AddComponent<tk2dSpriteCollectionData>();
			atlas.spriteDefinitions = new tk2dSpriteDefinition[sprites.Length];
			for (int i = 0; i < sprites.Length; i++)
			{
				float u = (i % 4) * 0.25f, v = (i / 4) * 0.25f;
				tk2dSpriteDefinition def = new tk2dSpriteDefinition();
				def.name = sprites[i];
				def.uvs = new Vector2[] { new Vector2(u, v), new Vector2(u + 0.25f, v), new Vector2(u, v + 0.25f), new Vector2(u + 0.25f, v + 0.25f) };
				atlas.spriteDefinitions[i] = def;
			}
			return atlas;
		}

		/// <summary>
		/// The level manager with the five levels: for each, two difficulties and the four prefabs it
		/// instantiates (decorations, obstacles, tiles, lanes).
		/// </summary>
		static void BuildLevels(GameObject root)
		{
			decorations = new List<SpawnObject> {
				Spawn("Tree", Decoration("Tree", C(0.2f, 0.6f, 0.2f), true)),
				Spawn("Bush", Decoration("Bush", C(0.3f, 0.7f, 0.3f), true)),
				Spawn("Lamp", Decoration("Lamp", C(0.5f, 0.5f, 0.5f), false)),
				Spawn("Cone", Decoration("ConeDeco", C(1f, 0.5f, 0f), false)),
				Spawn("Arch", Arch()) };
			obstacles = new List<SpawnObject> {
				Spawn("Hurdle", Obstacle("Hurdle", V(0f, 0.35f, 0f), V(1.2f, 0.7f, 0.3f))),
				Spawn("Bar", Bar()),
				Spawn("Wall", Wall()),
				Spawn("Crate", Crate()),
				Spawn("Car", Car()),
				Spawn("Cone", Decoration("Cone", C(1f, 0.5f, 0f), false)),
				Spawn("Star", StarPickup()),
				Spawn("HighStar", HighStarPickup()),
				Spawn("Prop", PropPickup()) };

			GameObject go = New("LevelManager", root);
			LevelManager manager = go.AddComponent<LevelManager>();
			List<LevelManager.LevelData> levels = new List<LevelManager.LevelData>();
			for (LevelManager.ELevel l = LevelManager.ELevel.suburbs; l < LevelManager.ELevel.end; l++)
			{
				int n = (int)l;
				LevelManager.LevelData data = new LevelManager.LevelData();
				data.forLevel = l;
				data.decorationsPrefab = DecorationsPrefab(l);
				data.obstaclesPrefab = ObstaclesPrefab(l);
				data.tilesPrefab = TilesPrefab(l);
				data.lanesPrefab = LanesPrefab(l);
				data.generationSettings.Add(Settings(20, 40, 0.8f + 0.05f * n, 1.4f + 0.05f * n, 100f + 10f * n, 60, 90, 20, 0.01f));
				data.generationSettings.Add(Settings(12, 30, 1f + 0.05f * n, 1.8f + 0.05f * n, 150f + 10f * n, 80, 120, 15, 0.02f));
				levels.Add(data);
			}
			manager.availableLevels = levels.ToArray();
		}

		static LevelManager.LevelSettings Settings(int swapLow, int swapHigh, float minSpeed, float maxSpeed, float props, int minGrab, int maxGrab, int emptyRows, float speedRate)
		{
			LevelManager.LevelSettings s = new LevelManager.LevelSettings();
			s.rowSwapAtLow = swapLow;
			s.rowSwapAtHigh = swapHigh;
			s.minMaxRunSpeed = new Vector2(minSpeed, maxSpeed);
			s.propValueRequired = props;
			s.minTilesPreGrab = minGrab;
			s.maxTilesPreGrab = maxGrab;
			s.emptyRowsAtStart = emptyRows;
			s.speedIncRate = speedRate;
			return s;
		}

		static SpawnObject Spawn(string name, GameObject prefab)
		{
			SpawnObject s = new SpawnObject();
			s.name = name;
			s.leftPrefab = prefab;
			s.rightPrefab = prefab;
			s.centerPrefab = prefab;
			return s;
		}

		#region the four level prefabs
		static GameObject DecorationsPrefab(LevelManager.ELevel level)
		{
			GameObject prefab = EngineHost.CreatePrefab("Decorations_" + level);
			prefab.AddComponent<DecorativePatterns>().objects = new List<SpawnObject>(decorations);
			return prefab;
		}

		/// <summary>
		/// The obstacle objects by name; the patterns come from the fetched data. Each level opens
		/// with props in the middle lane, then the star grab that is due.
		/// </summary>
		static GameObject ObstaclesPrefab(LevelManager.ELevel level)
		{
			GameObject prefab = EngineHost.CreatePrefab("Obstacles_" + level);
			ObstaclePatterns patterns = prefab.AddComponent<ObstaclePatterns>();
			Set(patterns, "objects", new List<SpawnObject>(obstacles));
			patterns.patternOrder = new PatternOrder();
			patterns.patternOrder.patternNames.Add("Props3");
			return prefab;
		}

		/// <summary>
		/// The ground patterns: the road (runnable), a road block (blocked, with a start and an end
		/// transition), and grass at either side (blocked, decorated, with a fence wall).
		/// </summary>
		static GameObject TilesPrefab(LevelManager.ELevel level)
		{
			GameObject prefab = EngineHost.CreatePrefab("Tiles_" + level);
			GroundPatterns ground = prefab.AddComponent<GroundPatterns>();
			Material road = new Material("Road_" + level);
			Material block = new Material("RoadBlock_" + level);
			Material fence = new Material("Fence_" + level);

			GroundTilePattern roadPattern = Pattern("Road", ETileTags.runable, Tile(road, "road"));
			roadPattern.transitions.Add(Transition("RoadBlock", Tile(road, "roadBlockEnd"), ETileTags.runable, null));

			GroundTile blockTile = Tile(block, "roadBlock");
			GroundTile flipped = Tile(block, "roadBlock");
			flipped.flipOpaque = true;
			GroundTilePattern blockPattern = Pattern("RoadBlock", ETileTags.nonRunable, blockTile, flipped, blockTile);
			blockPattern.postLoopTile = blockTile;
			blockPattern.transitions.Add(Transition("Road", Tile(block, "roadBlockStart"), ETileTags.nonRunable, "Cone"));
			blockPattern.weightedDecorations.Add(new StringFloatPair("Cone", 1f));

			ground.patterns.Add(roadPattern);
			ground.patterns.Add(blockPattern);
			// Each side its own ground, both with the same fence: their walls share one mesh.
			ground.patterns.Add(Grass("GrassLeft", new Material("GrassLeft_" + level), fence, -1f));
			ground.patterns.Add(Grass("GrassRight", new Material("GrassRight_" + level), fence, 1f));
			return prefab;
		}

		static GroundTile Tile(Material material, string sprite)
		{
			GroundTile tile = new GroundTile();
			tile.material = material;
			tile.opaqueName = sprite;
			tile.opaqueData = groundAtlas;
			tile.overlayData = overlayAtlas;
			return tile;
		}

		static GroundTilePattern Pattern(string name, ETileTags tag, params GroundTile[] tiles)
		{
			GroundTilePattern p = new GroundTilePattern();
			p.name = name;
			p.tileTag = tag;
			p.tiles.AddRange(tiles);
			return p;
		}

		static GroundTileTransition Transition(string from, GroundTile tile, ETileTags tag, string deco)
		{
			GroundTileTransition t = new GroundTileTransition();
			t.fromPattern = from;
			t.usingTile = tile;
			t.transitionTag = tag;
			if (deco != null)
			{
				t.decoOnTransition = deco;
				t.decoChance = 1f;
			}
			return t;
		}

		/// <summary>Grass beside the road: trees and bushes, a lamp every eight rows, a fence on the road side.</summary>
		static GroundTilePattern Grass(string name, Material grass, Material fence, float side)
		{
			GroundTile tile = Tile(grass, "grass");
			tile.overlayName = "puddle";
			GroundTilePattern p = Pattern(name, ETileTags.nonRunable, tile);
			p.objectOffset = V(side, 0f, 0f);
			p.weightedDecorations.Add(new StringFloatPair("Tree", 2f));
			p.weightedDecorations.Add(new StringFloatPair("Bush", 2f));
			p.weightedDecorations.Add(new StringFloatPair("Arch", 0.3f));
			GroundTilePattern.RecursiveData lamp = new GroundTilePattern.RecursiveData();
			lamp.recursiveDeco = "Lamp";
			lamp.recurseEveryTiles = 8;
			lamp.recursiveChance = 1f;
			p.recursiveObjects.Add(lamp);
			p.raisedData = new RaiseData();
			p.raisedData.material = fence;
			p.raisedData.raiseHeight = 0.6f;
			p.raisedData.data = groundAtlas;
			p.raisedData.uvFromData = "fence";
			p.raisedData.wallHorizontal = side < 0f ? 1f : 0f;
			return p;
		}

		/// <summary>
		/// The track: a path curving up and aside ahead, three road lanes between two grass lanes.
		/// </summary>
		static GameObject LanesPrefab(LevelManager.ELevel level)
		{
			GameObject prefab = EngineHost.CreatePrefab("Lanes_" + level);
			iTweenPath path = prefab.AddComponent<iTweenPath>();
			path.nodes = new List<Vector3> { V(0f, 0f, -4f), V(0f, 0f, 16f), V(0f, 1f, 36f), V(2f, 3f, 56f), V(5f, 5f, 76f) };
			SplineLanes lanes = prefab.AddComponent<SplineLanes>();
			Set(lanes, "movementSpeed", 1f);
			Set(lanes, "laneGap", 1.5f);
			Set(lanes, "decoMaxPerRow", 3);
			Set(lanes, "path", path);
			// Lanes shift after 30 rows; a new player's first run waits 80.
			SplineLanes.IntWithSave minRows = new SplineLanes.IntWithSave();
			Set(minRows, "defaultValue", 30);
			SplineLanes.IntWithSave.IntKey firstRun = new SplineLanes.IntWithSave.IntKey();
			firstRun.i = 80;
			firstRun.key = "firstRunShiftDelay";
			Set(minRows, "values", new List<SplineLanes.IntWithSave.IntKey> { firstRun });
			Set(lanes, "minimumRowsBeforeShift", minRows);

			lanes.lanesSetups.Add(GrassLane("GrassLeft", -2));
			lanes.lanesSetups.Add(RoadLane(-1, true));
			lanes.lanesSetups.Add(RoadLane(0, false));
			lanes.lanesSetups.Add(RoadLane(1, true));
			lanes.lanesSetups.Add(GrassLane("GrassRight", 2));

			// The balloon's trail of stars, and the props that end it, high above the lanes.
			lanes.highStars.nameOfObstacle = "HighStar";
			lanes.highStars.offset = V(0f, 2.5f, 0f);
			lanes.highProp.nameOfObstacle = "Prop";
			lanes.highProp.offset = V(0f, 2.5f, 0f);
			return prefab;
		}

		/// <summary>A lane setup; laneNumber is what SplineLanes.OnValidate (editor-only) would set.</summary>
		static LanePatterns Lane(int number, string list, params object[] patternsAndWeights)
		{
			LanePatterns lane = new LanePatterns(number);
			lane.defaultList = list;
			lane.patternLists.Add(PatternList(list, patternsAndWeights));
			return lane;
		}

		static LanePatterns.PatternList PatternList(string name, params object[] patternsAndWeights)
		{
			LanePatterns.PatternList pl = new LanePatterns.PatternList();
			pl.listName = name;
			for (int i = 0; i < patternsAndWeights.Length; i += 2)
			{
				LanePatterns.WeightedPattern wp = new LanePatterns.WeightedPattern();
				wp.patternName = (string)patternsAndWeights[i];
				wp.weight = (float)patternsAndWeights[i + 1];
				pl.patterns.Add(wp);
			}
			return pl;
		}

		static LanePatterns GrassLane(string pattern, int number)
		{
			LanePatterns lane = Lane(number, "grass", pattern, 1f);
			lane.extendTiles = number < 0 ? -2 : 2;
			return lane;
		}

		/// <summary>
		/// A road lane: clear at first; from tile 40 the outer ones sometimes get a road block, and
		/// the roadworks list (set by a pattern's cone) has many.
		/// </summary>
		static LanePatterns RoadLane(int number, bool blocks)
		{
			LanePatterns lane = Lane(number, "clear", "Road", 1f);
			lane.patternLists.Add(blocks ? PatternList("road", "Road", 60f, "RoadBlock", 1f) : PatternList("road", "Road", 1f));
			lane.patternLists.Add(PatternList("roadworks", "RoadBlock", 1f, "Road", 1f));
			lane.patternLists.Add(PatternList("shift", "Road", 1f));
			lane.listDuringShift = "shift";
			lane.refuseUndecorate = true;
			LanePatterns.ListAt open = new LanePatterns.ListAt();
			open.atTileNumber = 40;
			Set(open, "listName", "road");
			lane.listsAtTiles.Add(open);
			return lane;
		}
		#endregion

		#region decorations and obstacles
		static GameObject Decoration(string name, Color color, bool fades)
		{
			GameObject prefab = EngineHost.CreatePrefab(name);
			tk2dSprite sprite = Sprite2D(prefab, color);
			if (fades)
			{
				// Fades out as it passes the camera.
				FadeObjectByZ fade = prefab.AddComponent<FadeObjectByZ>();
				fade.belowZ = -1f;
				fade.overDistance = 3f;
				fade.targets.Add(sprite);
			}
			return prefab;
		}

		/// <summary>An arch over its tile and the next one.</summary>
		static GameObject Arch()
		{
			GameObject prefab = Decoration("Arch", Color.white, false);
			MultiTileDecoration multi = prefab.AddComponent<MultiTileDecoration>();
			MultiTileDecoration.OffsetInts next = new MultiTileDecoration.OffsetInts();
			next.tileOffset = 1;
			multi.takeOvers.Add(new MultiTileDecoration.OffsetInts());
			multi.takeOvers.Add(next);
			return prefab;
		}

		/// <summary>A deadly box (tag KillZone) under a KillZone root.</summary>
		static GameObject Obstacle(string name, Vector3 center, Vector3 size)
		{
			GameObject prefab = EngineHost.CreatePrefab(name);
			prefab.AddComponent<KillZone>();
			Box(New(name + "Box", prefab), center, size, true, "KillZone");
			return prefab;
		}

		/// <summary>High enough to run into with the top of the body: slide under it.</summary>
		static GameObject Bar()
		{
			GameObject prefab = Obstacle("Bar", V(0f, 1.55f, 0f), V(1.2f, 1.1f, 0.3f));
			Box(New("BarTop", prefab), V(0f, 2.15f, 0f), V(1.2f, 0.1f, 0.3f), true, "SlideZone");
			return prefab;
		}

		/// <summary>Too high to jump and slide: change lanes. It covers the next tile too.</summary>
		static GameObject Wall()
		{
			GameObject prefab = Obstacle("Wall", V(0f, 1.25f, 0f), V(1.3f, 2.5f, 0.5f));
			MultiTileDecoration multi = prefab.AddComponent<MultiTileDecoration>();
			MultiTileDecoration.OffsetInts next = new MultiTileDecoration.OffsetInts();
			next.tileOffset = 1;
			multi.takeOvers.Add(next);
			return prefab;
		}

		/// <summary>Jump over it; its top is a landing zone.</summary>
		static GameObject Crate()
		{
			GameObject prefab = Obstacle("Crate", V(0f, 0.5f, 0f), V(1.2f, 1f, 1f));
			Box(New("CrateTop", prefab), V(0f, 1.05f, 0f), V(1.2f, 0.1f, 1f), true, "LandZone");
			return prefab;
		}

		/// <summary>A car driving at the player; a ray from its front catches a fast pass.</summary>
		static GameObject Car()
		{
			GameObject prefab = Obstacle("Car", V(0f, 0.7f, 0f), V(1.2f, 1.4f, 2f));
			ObjectRays rays = prefab.AddComponent<ObjectRays>();
			ObjectRays.RayTransform front = new ObjectRays.RayTransform();
			front.tran = New("Front", prefab, 0f, 0.5f, -1f).transform;
			rays.rayPoints = new ObjectRays.RayTransform[] { front };
			rays.mask = 1 << PlayerLayer;
			return prefab;
		}

		/// <summary>
		/// A star on the track: the placed object creates the pickup base, which takes a visual. The
		/// visual plays its collect animation; "double" tints it while stars count double.
		/// </summary>
		static GameObject StarPickup()
		{
			GameObject pickBase = EngineHost.CreatePrefab("StarBase");
			Box(pickBase, Vector3.zero, V(0.8f, 0.8f, 0.8f), true, "PickUp");
			pickBase.AddComponent<AnimatedPickUp>().visualParent = pickBase.transform;

			GameObject visual = EngineHost.CreatePrefab("StarVisual");
			tk2dSprite sprite = Sprite2D(visual, C(1f, 0.9f, 0f));
			PickUpVisual pv = visual.AddComponent<PickUpVisual>();
			pv.pickupType = EPickup.star;
			pv.collectedAnimation = Anim(visual, 0.3f, "Collect");
			pv.playOnCollected = "Collect";
			pv.sfxOnCollected = Clip("Star", 0.3f);
			PickUpVisualEvent_SpriteColor doubled = visual.AddComponent<PickUpVisualEvent_SpriteColor>();
			doubled.onEventName = "double";
			doubled.sprite = sprite;
			doubled.toColor = C(1f, 0f, 1f);
			PickUpVisualEvent_SpriteColor plain = visual.AddComponent<PickUpVisualEvent_SpriteColor>();
			plain.onEventName = "default";
			plain.sprite = sprite;
			plain.toColor = C(1f, 0.9f, 0f);
			pv.visualEvents = new PickUpVisualEvent[] { doubled, plain };

			starVisual = visual;
			return Placer("Star", pickBase, visual, 0f);
		}

		/// <summary>A star of the balloon's trail: a plain pickup, gone at once when collected.</summary>
		static GameObject HighStarPickup()
		{
			GameObject pickBase = EngineHost.CreatePrefab("HighStarBase");
			Box(pickBase, Vector3.zero, V(0.8f, 0.8f, 0.8f), true, "PickUp");
			pickBase.AddComponent<PickUp>().visualParent = pickBase.transform;
			return Placer("HighStar", pickBase, starVisual, 0f);
		}

		/// <summary>A prop: its base plays a bone animation when collected; it fills the meter by 10.</summary>
		static GameObject PropPickup()
		{
			GameObject pickBase = EngineHost.CreatePrefab("PropBase");
			Box(pickBase, Vector3.zero, V(0.8f, 0.8f, 0.8f), true, "PickUp");
			SmoothmovesAnimatedPickUp pick = pickBase.AddComponent<SmoothmovesAnimatedPickUp>();
			pick.visualParent = pickBase.transform;
			pick.boneAnim = Bones(pickBase, "PropBones");
			pick.boneAnim.AddClip("Prop_Collect", 0.4f, false);
			pick.animOnPickup = "Prop_Collect";

			GameObject visual = EngineHost.CreatePrefab("PropVisual");
			Sprite2D(visual, C(0f, 1f, 1f));
			PickUpVisual pv = visual.AddComponent<PickUpVisual>();
			pv.pickupType = EPickup.prop;
			pv.randomClip.Add(new PickUpVisual.WeightedClip(Clip("Prop1", 0.3f), 1f));
			pv.randomClip.Add(new PickUpVisual.WeightedClip(Clip("Prop2", 0.3f), 1f));
			PickUpVisualEvent_SpriteChange change = visual.AddComponent<PickUpVisualEvent_SpriteChange>();
			change.onEventName = "default";
			PickUpVisualEvent doubled = visual.AddComponent<PickUpVisualEvent>();
			doubled.onEventName = "double";
			pv.visualEvents = new PickUpVisualEvent[] { change, doubled };

			return Placer("Prop", pickBase, visual, 10f);
		}

		static GameObject Placer(string name, GameObject pickBase, GameObject visual, float propValue)
		{
			GameObject prefab = EngineHost.CreatePrefab(name);
			CreatePickupAt at = prefab.AddComponent<CreatePickupAt>();
			at.pickUpBasePrefab = pickBase;
			at.weightedPrefab.Push(visual, 1f);
			at.propValue = propValue;
			return prefab;
		}
		#endregion
	}
}
