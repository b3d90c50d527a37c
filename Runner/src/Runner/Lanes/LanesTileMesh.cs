/*
 * Builds one dynamic mesh of quads for a run of lane tiles, placing each corner at SplineLanes
 * path points around the tile's percentage along the path. It also builds side walls for tiles
 * whose pattern has raised data. Generate first refreshes near points, far points and normals on
 * tilesForData, then writes floor quads for tiles, then groups wall quads by material into
 * MeshData lists for the caller. Normals per path percentage are cached in the shared SplineLanes
 * normals table, so whichever pass reaches a percentage first fills it. Vertex buffers are pooled
 * by size, and refreshAll decides whether UVs and triangles are rewritten or only positions.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Runner.Lanes 
{
	[System.Serializable]
	public class MeshTile 
	{
		public LaneTile laneTile;
		public Vector2[] uvs1;
		public Vector2[] uvs2;
	}

	[System.Serializable]
	public class MeshData
	{
		public Material forMaterial;

		public List<Vector3> vertices = new List<Vector3>();
		public List<Vector3> normals = new List<Vector3>();
		public List<Vector2> uvs = new List<Vector2>();
		public List<int> tris = new List<int>();
		public bool refreshAll = true;
	}

	public class ArraysForInt
	{
		public int vertexCount;
		public Vector3[] vertices;
		public Vector3[] normals;
		public Vector2[] uvs;
		public Vector2[] uvs1;
		public int[] tris;
	}

	public class LanesTileMesh : MonoBehaviour 
	{
		/// <summary>
		/// Remembers a tile that needs a wall, with the clamped path percentages of its near and
		/// far edges taken while its floor quad was built.
		/// </summary>
		private class TileForRaise
		{
			public LaneTile tile;
			public float nearPercent;
			public float farPercent;

			public TileForRaise(LaneTile t, float nearP, float farP)
			{
				tile = t;
				nearPercent = nearP;
				farPercent = farP;
			}
		}

		public Material forMaterial;
		private MeshFilter meshFilter;
		private Mesh mesh;
		private Vector3[] vertices;
		private Vector3[] normals;
		private Vector2[] uvs;
		private Vector2[] uvs1;
		private MeshRenderer meshRenderer;
		/// <summary>
		/// Buffer sets already made, one per vertex count, so returning to an earlier tile count
		/// reuses them instead of allocating.
		/// </summary>
		private List<ArraysForInt> arrays = new List<ArraysForInt>();
		private int[] tris;
		private int triIndex = 0;
		private int vertexIndex = 0;
		private Vector3 norm = Vector3.zero;
		private Vector3 tempV3 = Vector3.zero;
		private float tempFloat;
		private int vertCount;
		/// <summary>
		/// Half the lane width along x; subtracting it gives a quad's left edge and adding it gives
		/// the right edge.
		/// </summary>
		private Vector3 gapDifference = Vector3.zero;
		private RaiseData raise;
		private Vector2[] tileUV;
		private Vector2[] tileUV2;
		private float farPercent;
		private float nearPercent;

		/// <summary>
		/// Releases the mesh and the components Generate added, drops the buffers, then asks Unity
		/// to free assets nothing references.
		/// </summary>
		private void OnDestroy()
		{
			if (mesh != null)
			{
				mesh.Clear ();
				Object.Destroy (mesh);
			}
			if (meshRenderer != null)
				Object.Destroy (meshRenderer);

			if (meshFilter != null)
				Object.Destroy (meshFilter);

			vertices = null;
			normals = null;
			uvs = null;
			uvs1 = null;
			tris = null;

			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// Only tiles are meshed; tilesForData only get positions and normals refreshed. When
		/// refreshAll is false, earlier UVs and triangles are kept; it is forced on whenever the
		/// vertex count changes.
		/// </summary>
		public void Generate(List<LaneTile> tiles, List<LaneTile> tilesForData, float laneGap, float tilePercentageGap, out List<MeshData> raiseDataList, bool refreshAll)
		{
			if (meshFilter == null)
				meshFilter = gameObject.AddComponent<MeshFilter>();
			if (mesh == null) 
			{
				mesh = new Mesh();
				mesh.MarkDynamic();
				meshFilter.mesh = mesh;
			}

			if (meshRenderer == null)
			{
				meshRenderer = gameObject.AddComponent<MeshRenderer>();
				meshRenderer.material = forMaterial;
			}

			// Halved so the near and far edges each sit half the gap from the tile's percentage: a
			// gap of 0.02 at 0.5 gives edges at 0.49 and 0.51, clamped to 0..1.
			tilePercentageGap *= 0.5f;
			gapDifference = new Vector3(laneGap * 0.5f, 0f, 0f);
			vertCount = 0;
			for (int i =0; i < tiles.Count; i++)
			{
				if (tiles[i].generateTile == false) 
					continue;
				// Each tile adds one quad plus one per extension step: extendTile -2 gives 3
				// quads, or 12 vertices.
				vertCount += (Mathf.Abs(tiles[i].extendTile) + 1) * 4;
			}

			if (vertices == null || vertices.Length != vertCount)
			{
				refreshAll = true;
				// Cached buffers may hold another layout's UVs and triangles, so forcing
				// refreshAll above makes sure both are rewritten before use.
				ArraysForInt arraysForInt = arrays.Find(a=>a.vertexCount == vertCount);
				if (arraysForInt != null)
				{
					vertices = arraysForInt.vertices;
					normals = arraysForInt.normals;
					uvs = arraysForInt.uvs;
					uvs1 = arraysForInt.uvs1;
					tris = arraysForInt.tris;
				}
				else
				{
					vertices = new Vector3[vertCount];
					normals = new Vector3[vertCount];
					for (int i =0; i < normals.Length; i++)
					{
						// Floor normals stay straight up; the per-tile normals computed below go
						// onto LaneTile, not into this array.
						normals[i] = Vector3.up;
					}
					uvs = new Vector2[vertCount];
					uvs1 = new Vector2[vertCount];
					tris = new int[ (vertCount/4) * 6];
					arraysForInt = new ArraysForInt();
					arraysForInt.vertexCount = vertCount;
					arraysForInt.vertices = vertices;
					arraysForInt.normals = normals;
					arraysForInt.uvs = uvs;
					arraysForInt.uvs1 = uvs1;
					arraysForInt.tris = tris;
					arrays.Add(arraysForInt);
				}
			}

			raiseDataList = new List<MeshData>();
			LaneTile laneTile = null;

			//Refresh location data for the tiles
			for (int c = 0; c < tilesForData.Count; c++)
			{
				laneTile = tilesForData[c];
				
				float percent = Mathf.Clamp01(laneTile.currentPercentage + tilePercentageGap);
				laneTile.worldFar = Singleton<SplineLanes>.Instance.GetPathFar(laneTile, percent) + laneTile.pathOffset;
				
				percent = Mathf.Clamp01(laneTile.currentPercentage - tilePercentageGap);
				laneTile.worldNear = Singleton<SplineLanes>.Instance.GetPathNear(laneTile, percent) + laneTile.pathOffset;

				// On a hit, the table returns the two nearest stored normals and a blend fraction.
				// On a miss, a normal is built from the tile's corners and stored at this
				// percentage.
				if (Singleton<SplineLanes>.Instance.normalsAdaptiveTable.TryLookup(ref norm, ref tempV3, ref tempFloat, laneTile.currentPercentage) == true)
				{
					laneTile.normal = Vector3.Lerp(norm, tempV3, tempFloat);
				}
				else
				{
					Vector3 nearLeft = laneTile.worldNear - gapDifference + tempV3;
					Vector3 nearRight = laneTile.worldNear + gapDifference + tempV3;																				
					Vector3 farRight = laneTile.worldFar + gapDifference + tempV3;
					
					// Takes the cross product of the diagonal and the near edge, and flips it when
					// it points down so every stored normal faces up.
					norm = Vector3.Cross(nearLeft - farRight, nearLeft - nearRight);
					if (norm.y < 0f)
						norm = -norm;
					Singleton<SplineLanes>.Instance.normalsAdaptiveTable.AddLookup(norm, laneTile.currentPercentage);
					laneTile.normal = norm;
				}
				
			}

			List<TileForRaise> raisedTiles = new List<TileForRaise>();
			int quadIndex = 0;
			for (int r = 0; r < tiles.Count; r++)
			{
				if (tiles[r].generateTile == false) 
					continue;

				laneTile = tiles[r];
				int startExtend = laneTile.extendTile < 0? laneTile.extendTile : 0;
				int endExtend = laneTile.extendTile > 0? laneTile.extendTile : 0;
				// Runs from a negative extension up to 0, or from 0 up to a positive one, so
				// extendTile 0 makes a single quad.
				for (int extendI = startExtend; extendI <= endExtend; extendI++)
				{
					vertexIndex = quadIndex * 4;

					if (refreshAll)
					{
						// UVs are read once per tile and repeated on every extension quad; a set
						// without exactly four entries becomes zeros.
						if (extendI == startExtend)
						{
							tileUV = laneTile.myUV1;
							tileUV2 = laneTile.myUV2;
						}

						if (tileUV != null && tileUV.Length == 4)
						{
							uvs[vertexIndex] = tileUV[0];
							uvs[vertexIndex + 1] = tileUV[1];
							uvs[vertexIndex + 2] = tileUV[2];
							uvs[vertexIndex + 3] = tileUV[3];
						}
						else
						{
							uvs[vertexIndex] = Vector2.zero;
							uvs[vertexIndex + 1] = Vector2.zero;
							uvs[vertexIndex + 2] = Vector2.zero;
							uvs[vertexIndex + 3] = Vector2.zero;
						}

						if (tileUV2 != null && tileUV2.Length == 4)
						{
							uvs1[vertexIndex] = tileUV2[0];
							uvs1[vertexIndex + 1] = tileUV2[1];
							uvs1[vertexIndex + 2] = tileUV2[2];
							uvs1[vertexIndex + 3] = tileUV2[3];
						}
						else
						{
							uvs1[vertexIndex] = Vector2.zero;
							uvs1[vertexIndex + 1] = Vector2.zero;
							uvs1[vertexIndex + 2] = Vector2.zero;
							uvs1[vertexIndex + 3] = Vector2.zero;
						}
					}

					// Near and far path points are computed only on the first extension; later
					// quads reuse them with a sideways shift.
					if (extendI == startExtend)
					{
						farPercent = Mathf.Clamp01(laneTile.currentPercentage + tilePercentageGap);
						laneTile.worldFar = Singleton<SplineLanes>.Instance.GetPathFar(laneTile, farPercent) + laneTile.pathOffset;
					}
					// Shifts by a whole lane width per step: extendI 2 moves the quad by 2 ×
					// laneGap on x.
					tempV3 = gapDifference * 2f * extendI;
					// Corner order is near-left, near-right, far-left, far-right at offsets 0 to
					// 3; the triangles below rely on it.
					vertices[vertexIndex + 2] = laneTile.worldFar - gapDifference + tempV3;
					vertices[vertexIndex + 3] = laneTile.worldFar + gapDifference + tempV3;
					if (extendI == startExtend)
					{
						nearPercent = Mathf.Clamp01(laneTile.currentPercentage - tilePercentageGap);
						laneTile.worldNear = Singleton<SplineLanes>.Instance.GetPathNear(laneTile, nearPercent) + laneTile.pathOffset;
					}
					vertices[vertexIndex] = laneTile.worldNear - gapDifference + tempV3;
					vertices[vertexIndex + 1] = laneTile.worldNear + gapDifference + tempV3;
					
					if (refreshAll)
					{
						triIndex = quadIndex * 6;
						// The two triangles, (0,3,1) and (0,2,3), split the quad along its
						// near-left to far-right diagonal.
						tris[triIndex] = vertexIndex;
						tris[triIndex + 1] = vertexIndex + 3;
						tris[triIndex + 2] = vertexIndex + 1;

						tris[triIndex + 3] = vertexIndex;
						tris[triIndex + 4] = vertexIndex + 2;
						tris[triIndex + 5] = vertexIndex + 3;
					}
					quadIndex++;
				}
				
				tileUV = null;
				tileUV2 = null;
				
				if (Singleton<SplineLanes>.Instance.normalsAdaptiveTable.TryLookup(ref norm, ref tempV3, ref tempFloat, laneTile.currentPercentage) == true)
				{
					laneTile.normal = Vector3.Lerp(norm, tempV3, tempFloat);
				}
				else
				{
					// Here vertexIndex points at the tile's last extension quad, so the fallback
					// normal comes from that quad's corners.
					norm = Vector3.Cross(vertices[vertexIndex] - vertices[vertexIndex + 3], vertices[vertexIndex] - vertices[vertexIndex + 1]);
					if (norm.y < 0f)
						norm = -norm;
					Singleton<SplineLanes>.Instance.normalsAdaptiveTable.AddLookup(norm, laneTile.currentPercentage);
					
					laneTile.normal = norm;
				}
				
				raise = laneTile.GetPattern().raisedData;
				if (raise != null && raise.material != null && raise.raiseHeight > 0f)
				{
					// nearPercent and farPercent still hold this tile's edge percentages, set on
					// its first extension.
					raisedTiles.Add(new TileForRaise(laneTile, nearPercent, farPercent));
				}
			}

			foreach (TileForRaise t in raisedTiles)
			{
				laneTile = t.tile;
				raise = laneTile.GetPattern().raisedData;
				if (raise != null && raise.material != null && raise.raiseHeight > 0f)
				{
					// Keeps one MeshData per wall material, so all walls sharing a material end up
					// in one mesh.
					MeshData data = raiseDataList.Find(m=>m.forMaterial == raise.material);
					if (data == null)
					{
						data = new MeshData();
						data.forMaterial = raise.material;
						raiseDataList.Add(data);
					}
					
					// Both edge normals must be found in the table; if either lookup misses, this
					// tile gets no wall in this call.
					if (Singleton<SplineLanes>.Instance.normalsAdaptiveTable.TryLookup(ref norm, 
					                                                                   ref tempV3, 
					                                                                   ref tempFloat, 
					                                                                   t.nearPercent) == true)
					{
						Vector3 nearNormal = Vector3.Lerp(norm, tempV3, tempFloat).normalized;
						if (Singleton<SplineLanes>.Instance.normalsAdaptiveTable.TryLookup(ref norm, 
						                                                                   ref tempV3, 
						                                                                   ref tempFloat, 
						                                                                   t.farPercent) == true)
						{
							Vector3 farNormal = Vector3.Lerp(norm, tempV3, tempFloat).normalized;
							
							bool hasValidTileData = false;
							if (raise.data != null)
							{
								// Takes UVs from the first sprite definition named uvFromData that
								// has exactly four UVs. If none qualifies, neither UVs nor
								// vertices are added, so uvs and vertices stay the same length.
								foreach (tk2dSpriteDefinition def in raise.data.spriteDefinitions)
								{
									if (def.name == raise.uvFromData)
									{
										if (def.uvs.Length != 4)
										{
											continue;
										}
										else
										{
											foreach (Vector2 u in def.uvs) 
											{
												data.uvs.Add(u);
											}
											hasValidTileData = true;
											break;
										}
									}
								}
							}
							else
							{
								data.uvs.Add(new Vector2(0f, 0f));
								data.uvs.Add(new Vector2(1f, 0f));
								data.uvs.Add(new Vector2(0f, 1f));
								data.uvs.Add(new Vector2(1f, 1f));
								hasValidTileData = true;
							}
							
							if (hasValidTileData)
							{
								int firstVertex = data.vertices.Count;
								// A wallHorizontal of 0 puts the wall on the lane's left edge, 1
								// on its right edge, and 0.5 in the middle.
								Vector3 horOffset = new Vector3(Mathf.Lerp(-gapDifference.x, gapDifference.x, raise.wallHorizontal), 0f, 0f);
								data.vertices.Add(laneTile.worldNear + horOffset);
								data.normals.Add(Vector3.left);
								data.vertices.Add(laneTile.worldFar + horOffset);
								data.normals.Add(Vector3.left);
								// Top corners rise by raiseHeight along each edge's own normal, so
								// the wall follows a change of tilt between near and far.
								data.vertices.Add(laneTile.worldNear + nearNormal * raise.raiseHeight + horOffset);
								data.normals.Add(Vector3.left);
								data.vertices.Add(laneTile.worldFar + farNormal * raise.raiseHeight + horOffset);
								data.normals.Add(Vector3.left);
								
								// With the vertex order near-base, far-base, near-top, far-top,
								// the triangles are (0,2,1) and (2,3,1).
								data.tris.Add(firstVertex);
								data.tris.Add(firstVertex + 2);
								data.tris.Add(firstVertex + 1);
								
								data.tris.Add(firstVertex + 2);
								data.tris.Add(firstVertex + 3);
								data.tris.Add(firstVertex + 1);
							}
						}
					}
				}
			}
			
			//Update the mesh with the new data
			if (refreshAll)
			{
				// A full refresh rebuilds every channel; otherwise only positions change, because
				// the vertex count and triangles are unchanged.
				mesh.Clear();
				mesh.vertices = vertices;
				mesh.normals = normals;
				mesh.uv = uvs;
				mesh.uv2 = uvs1;
				mesh.triangles = tris;
			}
			else
			{
				mesh.vertices = vertices;
			}

			// Callers get null rather than an empty list when no tile needs a wall.
			if (raiseDataList.Count == 0)
				raiseDataList = null;
		}
	}
}
