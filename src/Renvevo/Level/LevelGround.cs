/*
 * Keeps level ground in two forms: one Object per grid tile and layer (ghost 0 or 1) holding a
 * unit square or corner triangle, and LevelGround shapes whose outlines are traced over connected
 * tiles of one layer and rendered as Ferr2D path terrain with a polygon collider. Tile edits
 * register Objects in their GridTile and queue them as pending creates or deletes, and
 * ReInitializeAll then regenerates every tile shape, destroys all traced shapes and traces both
 * layers again. UpdateDeltaToServer sends the pending changes, either per tile or, once traced
 * polygons exist, as whole polygons compared against Settings.levelData.ferr2DGroundData, with a
 * busy flag that defers new calls until a response arrives. Loading goes the other way: stored
 * polygons become shapes, and tiles are refilled by testing tile centres against them.
 */
using Renvevo;
using Renvevo.Api;
using Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvevo.Level
{
	/// <summary>
	/// A traced terrain shape. Awake fetches its components and registers it, ReInitialize gives it
	/// an outline, and Start switches it to the Edit or Play state that matches the level state.
	/// </summary>
	public class LevelGround : MonoBehaviour, ILevelEntity, IReinitializable, IDeletable
	{
		/// <summary>
		/// Side of the current tile on which the tile just left lies while CreatePoints walks an
		/// outline; None only before the first move. Moving up sets Down, moving down sets Up,
		/// moving to x+1 sets Left and moving to x-1 sets Right.
		/// </summary>
		enum _SIDE
		{
			None,
			Down,
			Left,
			Up,
			Right
		}
		/// <summary>
		/// Created in Initialize, so GoToEdit and GoToPlay need Awake to have run first.
		/// </summary>
		private LevelGround.LevelGroundStateMachine sm;
		/// <summary>
		/// Layer the shape was traced from; CreateAll and CreateFerr2DGround set it to 1 for the
		/// second layer, otherwise it stays 0.
		/// </summary>
		private int ghost;
		/// <summary>
		/// Set in Initialize when the second shape registers while the level has no polygon data;
		/// ReInitialize consumes it to run one UpdatePolygonGround.
		/// </summary>
		public bool needAddToPolygonList;

		/// <summary>
		/// Indices into the four-element array returned by GetPolygonLimits.
		/// </summary>
		private const int MIN_X = 0;
		private const int MAX_X = 1;
		private const int MIN_Y = 2;
		private const int MAX_Y = 3;

		static LevelGround()
		{
			Instances = new List<LevelGround>();
		}

		/// <summary>
		/// Every live shape, added in Initialize and removed in Delete; UpdatePolygonGround and
		/// SetFerr2DGroundIds iterate it.
		/// </summary>
		public static List<LevelGround> Instances { get; private set; }
		/// <summary>
		/// Layer that CreateObject puts newly placed tiles on.
		/// </summary>
		public static int GhostActive { get; set; }

		/// <summary>
		/// Outline vertices relative to the shape's transform; ReInitialize keeps the list
		/// reference it is given and Enable hands it to the Ferr2D path.
		/// </summary>
		public List<Vector2> Points { get; private set; }
		/// <summary>
		/// Transform position captured in ReInitialize; it becomes the stored polygon's Pos and is
		/// the match key in IsFerr2DGroundContain and SetFerr2DGroundIds.
		/// </summary>
		public Vector2 Position { get; private set; }
		public Ferr2D_Path Ferr2D_Path { get; private set; }
		public Ferr2DT_PathTerrain Ferr2DT_PathTerrain { get; private set; }
		public PolygonCollider2D PolygonCollider2D { get; private set; }
		/// <summary>
		/// ID of the stored polygon this shape corresponds to, set only by SetFerr2DGroundIds;
		/// stays 0 when no stored polygon matches.
		/// </summary>
		public Int32 Ferr2DGroundId { get; private set; }

		/// <summary>
		/// WeaponAmmo and Explosion both subtract the full value from a tile's health; None changes
		/// nothing.
		/// </summary>
		public enum DamageType
		{
			None,
			WeaponAmmo,
			Explosion
		}

		/// <summary>
		/// Ground on one grid tile and layer. Each Object occupies GridTile.GroundObject[Ghost],
		/// keeps its own corner polygon in Points and sits in the static lists that track what
		/// still has to reach the server.
		/// </summary>
		public class Object
		{
			/// <summary>
			/// Stored polygons whose delete request is in flight, in request order;
			/// CallbackDeleteGround takes the first one per response.
			/// </summary>
			public static List<Ferr2DGround> groundToDelete;
			/// <summary>
			/// Set when UpdateDeltaToServer is called while a request is in flight, so the response
			/// handler runs it again.
			/// </summary>
			private static bool needToUpdate;
			/// <summary>
			/// True from sending a request until the first response reaches
			/// CallbackUpdateDeltaToServer.
			/// </summary>
			private static bool updating;

			static Object()
			{
				Instances = new List<Object>();
				InstancesToCreate = new List<Object>();
				InstancesToDelete = new List<Object>();
				InstancesToCreateCache = new List<Object>();
				InstancesToDeleteCache = new List<Object>();
				groundToDelete = new List<Ferr2DGround>();
			}

			/// <summary>
			/// All live tiles; the constructors add to it and DeleteLocal removes from it.
			/// </summary>
			public static List<Object> Instances { get; private set; }
			/// <summary>
			/// Tiles created or deleted locally that the server has not been told about; Delete
			/// cancels a pending create instead of queuing a delete.
			/// </summary>
			public static List<Object> InstancesToCreate { get; private set; }
			public static List<Object> InstancesToDelete { get; private set; }
			/// <summary>
			/// Copies of the pending lists taken when a batch is sent, walked by
			/// CallbackUpdateDeltaToServer once the response arrives.
			/// </summary>
			public static List<Object> InstancesToCreateCache { get; private set; }
			public static List<Object> InstancesToDeleteCache { get; private set; }

			public Int32 ID { get; private set; }
			public Int32 Health { get; private set; }
			public Vector2 Pos { get; private set; }
			/// <summary>
			/// Local polygon around the tile centre in unit-tile coordinates: four points for a
			/// square, three for a triangle; rebuilt by GeneratePoints.
			/// </summary>
			public List<Vector2> Points { get; private set; }
			// Polygon To Ferr2D Path
			public bool UsedForFerr2D { get; set; }
			/// <summary>
			/// Selects the GroundObject slot on the tile and on every neighbour GeneratePoints
			/// looks at.
			/// </summary>
			public Int32 Ghost { get; private set; }
			
			/// <summary>
			/// Saved form of a tile. ferr2DGroundId is not serialized, and the Object constructor
			/// does not read it.
			/// </summary>
			public class Data
			{
				public Int32 iD;
				public Int32 health;
				public Vector2 pos;
				public Int32 ghost;
				[NonSerialized]
				public Int32 ferr2DGroundId;
			}

			/// <summary>
			/// Builds a tile from saved data without queuing it for creation. An Object already in
			/// the same slot is removed through Delete, so it is queued for server deletion unless
			/// it was still pending creation. The tile must exist, since GridTileFromWorldPos is
			/// not null-checked here; LoadAll and GenerateTiles skip positions outside the grid
			/// first.
			/// </summary>
			public Object(Data val_data)
			{
				ID = val_data.iD;
				Health = val_data.health;
				Pos = val_data.pos;
				Points = new List<Vector2>();
				UsedForFerr2D = false;
				Ghost = val_data.ghost;
				GridTile tmp = GridManager.Instance.GridTileFromWorldPos(this.Pos);
				if (tmp.GroundObject[Ghost] != null)
				{
					tmp.GroundObject[Ghost].Delete();
				}
				tmp.GroundObject[Ghost] = this;
				// The shape depends on which neighbours exist now; neighbours keep their old
				// shapes until their own GeneratePoints runs, as it does in ReInitializeAll.
				GeneratePoints();
				Instances.Add(this);
			}

			/// <summary>
			/// Creates a tile from an edit with a fresh ID and 5 health, takes the slot on this
			/// layer without deleting its previous occupant, and records the creation for the next
			/// UpdateDeltaToServer.
			/// </summary>
			public Object(GridTile val_GridTile, int val_ghost = 0)
			{
				ID = LevelManager.NewElementID;
				Health = 5;
				Pos = new Vector2(val_GridTile.x, val_GridTile.y);
				Points = new List<Vector2>();
				UsedForFerr2D = false;
				Ghost = val_ghost;
				val_GridTile.GroundObject[Ghost] = this;
				GeneratePoints();
				Instances.Add(this);

				if (InstancesToDelete.Contains(this))
				{
					InstancesToDelete.Remove(this);
				}
				else
				{
					InstancesToCreate.Add(this);
				}
			}

			/// <summary>
			/// Recomputes every tile's points and clears UsedForFerr2D so tracing can start fresh.
			/// Order does not matter, because GeneratePoints reads only whether neighbours exist,
			/// not their points.
			/// </summary>
			public static void ReInitializeAll()
			{
				for (int i = 0; i < Instances.Count; i++)
				{
					Instances[i].ReInitialize();
				}
			}

			/// <summary>
			/// Walks backwards because Delete removes the object from Instances; each tile not
			/// still pending creation is queued for server deletion.
			/// </summary>
			public static void DeleteAll()
			{
				for (int i = Instances.Count - 1; i >= 0; i--)
				{
					Instances[i].Delete();
				}
			}

			/// <summary>
			/// Clears every tile from the grid and Instances without touching the pending server
			/// lists.
			/// </summary>
			public static void DeleteLocalAll()
			{
				for (int i = Instances.Count - 1; i >= 0; i--)
				{
					Instances[i].DeleteLocal();
				}
			}

			/// <summary>
			/// Replaces the current tiles with saved ones: existing tiles are dropped locally only,
			/// and entries outside the grid are skipped. Loaded tiles are not queued for creation.
			/// </summary>
			public static void LoadAll(List<LevelGround.Object.Data> val_data)
			{
				DeleteLocalAll();
				for (int i = 0; i < val_data.Count; i++)
				{
					GridTile tmp = GridManager.Instance.GridTileFromWorldPos(val_data[i].pos);
					if (tmp == null)
					{
						continue;
					}

					new LevelGround.Object(val_data[i]);
				}
			}

			public static List<LevelGround.Object.Data> SaveAllData()
			{
				List<LevelGround.Object.Data> tmp = new List<Data>();
				for (int i = 0; i < Instances.Count; i++)
				{
					tmp.Add(Instances[i].SaveData());
				}
				return tmp;
			}

			/// <summary>
			/// Sends the pending changes. While a request is in flight the call only sets
			/// needToUpdate, and the response handler calls back in. The pending lists are copied
			/// first because the handler works on the batch that was sent while the live lists
			/// collect new edits.
			/// </summary>
			public static void UpdateDeltaToServer()
			{
				if (updating)
				{
					needToUpdate = true;
					return;
				}

				if (InstancesToCreate.Count == 0 && InstancesToDelete.Count == 0)
				{
					return;
				}

				InstancesToCreateCache = new List<Object>(InstancesToCreate);
				InstancesToDeleteCache = new List<Object>(InstancesToDelete);

				// In Adventure state nothing is sent, but the pending lists are still cleared
				// below.
				if (Settings.state != Settings.State.Adventure)
				{
					// Once traced shapes exist or a polygon ID has been handed out, the level is
					// synced as whole polygons and the per-tile lists are not sent.
					if (LevelGround.Instances.Count > 0 || Settings.levelData.lastGroundPolygonId > 0)
					{
						UpdatePolygonGround();
					}
					else
					{
						ApiConnection.ElementCreateDelete(InstancesToCreate, InstancesToDelete, CallbackUpdateDeltaToServer);
						updating = true;
					}

				}

				// Cleared right after sending, so edits made while the request is in flight land
				// in empty lists.
				InstancesToCreate.Clear();
				InstancesToDelete.Clear();

				needToUpdate = false;

			}

			/// <summary>
			/// Compares every traced shape with the stored polygons. New shapes get IDs counting up
			/// from lastGroundPolygonId and are appended to the stored list; changed ones get their
			/// points and position copied; each of these is sent with ElementCreateUpdate. Stored
			/// polygons no shape claimed are queued in groundToDelete and deleted. Example: stored
			/// IDs 1, 2, 3, lastGroundPolygonId 3, shapes matching 1 unchanged and 3 moved plus one
			/// new shape: the new shape gets ID 4, IDs 3 and 4 are sent, and 2 is deleted.
			/// </summary>
			public static void UpdatePolygonGround()
			{
				List<Ferr2DGround> temp = new List<Ferr2DGround>();
				List<int> realGround = new List<int>();
				int newGroundId = Settings.levelData.lastGroundPolygonId;
				for (int i = 0; i < LevelGround.Instances.Count; i++)
				{
					eFerr2DGroundState tmp = IsFerr2DGroundContain(LevelGround.Instances[i]);
					if (tmp == eFerr2DGroundState.NEW)
					{
						newGroundId++;
						Ferr2DGround fg = new Ferr2DGround(LevelGround.Instances[i].Points, LevelGround.Instances[i].Position, LevelGround.Instances[i].ghost, newGroundId, 5);
						temp.Add(fg);
						Settings.levelData.ferr2DGroundData.Grounds.Add(fg);
						realGround.Add(newGroundId);
					}
					else if (tmp == eFerr2DGroundState.UPDATE)
					{
						// Find succeeds because UPDATE is only returned when a stored polygon
						// carries this shape's ID.
						Ferr2DGround stored = Settings.levelData.ferr2DGroundData.Grounds.Find(g => g.ID == LevelGround.Instances[i].Ferr2DGroundId);
						// A copy, so later edits to the shape's list do not change the stored
						// polygon.
						stored.Points = new List<Vector2>(LevelGround.Instances[i].Points);
						stored.Pos = LevelGround.Instances[i].Position;
						temp.Add(stored);
						realGround.Add(stored.ID);
					}
					else realGround.Add(LevelGround.Instances[i].Ferr2DGroundId);
				}

				// One request per polygon; updating is set for each, but the first response to
				// arrive clears it.
				for (int i = 0; i < temp.Count; i++)
				{
					ApiConnection.ElementCreateUpdate(temp[i], CallbackUpdateDeltaToServer);
					updating = true;
				}

				// Counted after new polygons were appended; their IDs are in realGround, so only
				// stale entries are deleted. The stored list does not shrink during this loop
				// because removal waits for CallbackDeleteGround.
				int groundCount = Settings.levelData.ferr2DGroundData.Grounds.Count;
				for (int i = 0; i < groundCount; i++)
				{
					if (!realGround.Contains(Settings.levelData.ferr2DGroundData.Grounds[i].ID))
					{
						groundToDelete.Add(Settings.levelData.ferr2DGroundData.Grounds[i]);
						ApiConnection.ElementDeleteFerr2DGround(Settings.levelData.ferr2DGroundData.Grounds[i], CallbackDeleteGround);
						updating = true;
					}
				}
			}

			/// <summary>
			/// Pairs the response with the oldest queued deletion, so responses are taken to arrive
			/// in request order; the polygon leaves the stored list before the shared response
			/// handling runs.
			/// </summary>
			private static void CallbackDeleteGround(object obj, int errorCode = -1)
			{
				Settings.levelData.ferr2DGroundData.Grounds.Remove(groundToDelete[0]);
				groundToDelete.RemoveAt(0);
				CallbackUpdateDeltaToServer(obj, errorCode);
			}

			/// <summary>
			/// NONE when a stored polygon with the shape's ID has the same layer, position and
			/// number of points; UPDATE when the ID matches but any of these differs; NEW when no
			/// stored ID matches. Coordinates are not compared, so an outline reshaped with the
			/// same vertex count and position counts as NONE.
			/// </summary>
			private static eFerr2DGroundState IsFerr2DGroundContain(LevelGround levelGround)
			{
				for(int i = 0; i<Settings.levelData.ferr2DGroundData.Grounds.Count;i++)
				{
					if(Settings.levelData.ferr2DGroundData.Grounds[i].ID == levelGround.Ferr2DGroundId)
					{
						if (Settings.levelData.ferr2DGroundData.Grounds[i].Ghost == levelGround.ghost 
							&& Settings.levelData.ferr2DGroundData.Grounds[i].Pos == levelGround.Position
							&& Settings.levelData.ferr2DGroundData.Grounds[i].Points.Count == levelGround.Points.Count)
						{
							return eFerr2DGroundState.NONE;
						}
						else
						{
							return eFerr2DGroundState.UPDATE;
						}
					}
				}
				return eFerr2DGroundState.NEW;
			}


			public enum eFerr2DGroundState
			{
				NONE,
				NEW,
				UPDATE
			}

			public enum Waiting
			{
				None,
				Create,
				Delete,
			}

			public Waiting WaitingServer { get; private set; }

			/// <summary>
			/// Handles every server response. A null response shows the rollback message and calls
			/// Main.Edit with the level ID, and the normal handling still runs afterwards: objects
			/// of the last batch leave the live pending lists, updating is cleared, and a deferred
			/// update runs if one was requested meanwhile.
			/// </summary>
			private static void CallbackUpdateDeltaToServer(System.Object val_dataFromServer, int errorCode = -1)
			{
				if (val_dataFromServer == null)
				{
					RollbackError();
				}

				// The live lists were cleared when the batch went out, so these calls only remove
				// objects that were listed there again afterwards.
				for (int i = 0; i < InstancesToCreateCache.Count; i++)
				{
					InstancesToCreateCache[i].CallbackCreate();
				}

				for (int i = 0; i < InstancesToDeleteCache.Count; i++)
				{
					InstancesToDeleteCache[i].CallbackDelete();
				}

				// Outside Adventure and Play, an empty stored polygon list still triggers a
				// create/update call with no ground and no callback.
				if (Settings.state != Settings.State.Adventure && LevelManager.State != LevelManager.LevelState.Play)
				{
					if (Settings.levelData.ferr2DGroundData.Grounds.Count == 0)
					{
						ApiConnection.ElementCreateUpdate(null, null);
					}
				}
				updating = false;

				if (needToUpdate)
				{
					UpdateDeltaToServer();
				}
			}

			private static void RollbackError()
			{
				ToastManager.Instance.ShowToast(I2.Loc.LocalizationManager.GetTermTranslation("RollbackError"), 2.0f, false);
				Main.Edit(Settings.levelData.iD);
			}

			/// <summary>
			/// Runs for every tile before tracing; resetting UsedForFerr2D is what lets CreateAll
			/// pick start tiles again.
			/// </summary>
			public void ReInitialize()
			{
				UsedForFerr2D = false;
				GeneratePoints();
			}

			/// <summary>
			/// A tile never sent to the server just leaves the create list; any other tile joins
			/// the delete list.
			/// </summary>
			public void Delete()
			{
				if (InstancesToCreate.Contains(this))
				{
					InstancesToCreate.Remove(this);
				}
				else
				{
					InstancesToDelete.Add(this);
				}

				DeleteLocal();
			}

			/// <summary>
			/// Clears the tile's slot only when the level has a size and the position is inside the
			/// grid, then drops the object from Instances; pending server lists are left alone.
			/// </summary>
			public void DeleteLocal()
			{
				if(Settings.levelData.levelHeight > 0 && Settings.levelData.levelWidth > 0 && GridManager.Instance.GridTileFromWorldPos(Pos) != null)
				{
					GridManager.Instance.GridTileFromWorldPos(Pos).GroundObject[Ghost] = null;
				}
				
				Instances.Remove(this);
			}

			/// <summary>
			/// ferr2DGroundId is filled with the level's lastGroundPolygonId, the same value for
			/// every tile, and is not serialized.
			/// </summary>
			public Data SaveData()
			{
				Data tmp = new Data
				{
					iD = ID,
					health = Health,
					pos = Pos,
					ghost = Ghost,
					ferr2DGroundId = Settings.levelData.lastGroundPolygonId
				};
				return tmp;
			}

			/// <summary>
			/// Example: health 5 and two WeaponAmmo hits of 3 leave 2 and then -1, so the second
			/// hit deletes the tile and queues its server deletion.
			/// </summary>
			public void TakeDamage(Int32 val_value, DamageType val_damageType)
			{
				switch (val_damageType)
				{
					case DamageType.None:
						break;
					case DamageType.WeaponAmmo:
						this.Health -= val_value;
						break;
					case DamageType.Explosion:
						this.Health -= val_value;
						break;
				}

				if (Health <= 0)
				{
					Delete();
				}
			}

			private void CallbackCreate()
			{
				if (InstancesToCreate.Contains(this))
				{
					InstancesToCreate.Remove(this);
				}
			}

			private void CallbackDelete()
			{
				if (InstancesToDelete.Contains(this))
				{
					InstancesToDelete.Remove(this);
				}
			}

			private void CallbackUpdate(object val_object)
			{

			}

			/// <summary>
			/// Picks the tile's outline from its neighbours on the same layer, using index x + y *
			/// levelWidth; the edge flags stop lookups past the level border. Point order matters
			/// because CreatePoints reads corners by index. Example: ground right, above and
			/// up-left, none left or below, hits the first branch and gives (0.5,-0.5), (-0.5,0.5),
			/// (0.5,0.5), leaving out the bottom-left corner; with right, above and up-right
			/// instead, no branch matches and the tile stays a square.
			/// </summary>
			private void GeneratePoints()
			{
				Int32 gridTileIndex = (Int32)(Pos.x + Pos.y * Settings.levelData.levelWidth);

				bool isRightLine = false, isLeftLine = false, isUpLine = false, isDownLine = false;

				if ((Int64)GridManager.Grid[gridTileIndex].x != Settings.levelData.levelWidth - 1)
				{
					isRightLine = true;
				}
				if (GridManager.Grid[gridTileIndex].x != 0)
				{
					isLeftLine = true;
				}
				if ((Int64)GridManager.Grid[gridTileIndex].y != Settings.levelData.levelHeight - 1)
				{
					isUpLine = true;
				}
				if (GridManager.Grid[gridTileIndex].y != 0)
				{
					isDownLine = true;
				}

				bool right = false, left = false, up = false, down = false;
				bool rightUp = false, rightDown = false, leftUp = false, leftDown = false;

				if (isRightLine)
				{
					if (GridManager.Grid[gridTileIndex + 1].GroundObject[Ghost] != null)
					{
						right = true;
					}

					if (isUpLine)
					{
						if (GridManager.Grid[gridTileIndex + 1 + Settings.levelData.levelWidth].GroundObject[Ghost] != null)
						{
							rightUp = true;
						}
					}
					if (isDownLine)
					{
						if (GridManager.Grid[gridTileIndex + 1 - Settings.levelData.levelWidth].GroundObject[Ghost] != null)
						{
							rightDown = true;
						}
					}
				}
				if (isLeftLine)
				{
					if (GridManager.Grid[gridTileIndex - 1].GroundObject[Ghost] != null)
					{
						left = true;
					}

					if (isUpLine)
					{
						if (GridManager.Grid[gridTileIndex - 1 + Settings.levelData.levelWidth].GroundObject[Ghost] != null)
						{
							leftUp = true;
						}
					}
					if (isDownLine)
					{
						if (GridManager.Grid[gridTileIndex - 1 - Settings.levelData.levelWidth].GroundObject[Ghost] != null)
						{
							leftDown = true;
						}
					}
				}
				if (isUpLine)
				{
					if (GridManager.Grid[gridTileIndex + Settings.levelData.levelWidth].GroundObject[Ghost] != null)
					{
						up = true;
					}

				}
				if (isDownLine)
				{
					if (GridManager.Grid[gridTileIndex - Settings.levelData.levelWidth].GroundObject[Ghost] != null)
					{
						down = true;
					}
				}

				this.Points.Clear();
				if (right)
				{
					if (rightDown || leftUp)
					{
						if (!left)
						{
							if (up && !down)
							{
								this.Points.Add(new Vector2(0.5f, -0.5f));
								this.Points.Add(new Vector2(-0.5f, 0.5f));
								this.Points.Add(new Vector2(0.5f, 0.5f));
								return;
							}
						}
					}
				}

				if (left)
				{
					if (leftDown || rightUp)
					{
						if (!right)
						{
							if (up && !down)
							{
								this.Points.Add(new Vector2(-0.5f, -0.5f));
								this.Points.Add(new Vector2(-0.5f, 0.5f));
								this.Points.Add(new Vector2(0.5f, 0.5f));
								return;
							}
						}
					}
				}

				if (right)
				{
					if (rightUp || leftDown)
					{
						if (!left)
						{
							if (!up && down)
							{
								this.Points.Add(new Vector2(0.5f, -0.5f));
								this.Points.Add(new Vector2(-0.5f, -0.5f));
								this.Points.Add(new Vector2(0.5f, 0.5f));
								return;
							}
						}
					}
				}

				if (left)
				{
					if (leftUp || rightDown)
					{
						if (!right)
						{
							if (!up && down)
							{
								this.Points.Add(new Vector2(0.5f, -0.5f));
								this.Points.Add(new Vector2(-0.5f, -0.5f));
								this.Points.Add(new Vector2(-0.5f, 0.5f));
								return;
							}
						}
					}
				}

				// Default square, clockwise from bottom-left: 0 bottom-left, 1 top-left, 2
				// top-right, 3 bottom-right.
				this.Points.Add(new Vector2(-0.5f, -0.5f));
				this.Points.Add(new Vector2(-0.5f, 0.5f));
				this.Points.Add(new Vector2(0.5f, 0.5f));
				this.Points.Add(new Vector2(0.5f, -0.5f));
			}
		}

		#region Delete
		/// <summary>
		/// Deletes every tile, queuing server deletions as Object.Delete does, then destroys every
		/// traced shape.
		/// </summary>
		public static void DeleteAll()
		{
			LevelGround.Object.DeleteAll();
			DeleteAllWithoutObjects();
		}
		#endregion

		#region ReInitialize
		/// <summary>
		/// Rebuilds all terrain from the tiles: points are regenerated, old terrain objects are
		/// destroyed, layers 0 and 1 are traced again, and then each shape takes the id of the
		/// stored polygon of its layer at its position.
		/// </summary>
		public static void ReInitializeAll()
		{
			// Order matters: points and UsedForFerr2D are reset before tracing, and old shapes
			// leave Instances before CreateAll adds new ones, so SetFerr2DGroundIds only sees the
			// new shapes.
			LevelGround.Object.ReInitializeAll();
			DeleteAllWithoutObjects();
			CreateAll(0);
			CreateAll(1);
			SetFerr2DGroundIds(Settings.levelData.ferr2DGroundData);

		}
		#endregion

		#region Load
		/// <summary>
		/// With stored polygons, shapes are built straight from them and tiles are then refilled
		/// from their outlines; with an empty polygon list the per-tile data is loaded instead. A
		/// null ferr2DLevel loads nothing, and a list of exactly one polygon with ID -1 makes
		/// CreateFerr2DGround return false, so no tiles are generated.
		/// </summary>
		public static void LoadAll(List<LevelGround.Object.Data> val_data, Ferr2DLevel ferr2DLevel = null)
		{
			if (ferr2DLevel != null)
			{
				if (ferr2DLevel.Grounds.Count > 0)
				{
					if (CreateFerr2DGround(ferr2DLevel))
					{
						GenerateTiles(ferr2DLevel.Grounds);
					}
				}
				else
				{
					LevelGround.Object.LoadAll(val_data);
				}
			}
			
		}

		/// <summary>
		/// Refills tiles from each polygon: points move to world space, the bounding box is rounded
		/// outward to whole tiles, and each tile whose centre lies inside the offset outline gets
		/// an Object with the polygon's health and layer, replacing any tile already in that slot.
		/// IDs count from 0 within each polygon. Example: a box from x 2.3 to 5.5 scans x 2 to 6
		/// and tests centres 2.5 through 6.5.
		/// </summary>
		private static void GenerateTiles(List<Ferr2DGround> ferr2DGrounds)
		{
			for (int i = 0; i < ferr2DGrounds.Count; i++)
			{
				List<Vector2> points = new List<Vector2>();
				for (int j = 0; j < ferr2DGrounds[i].Points.Count; j++)
				{
					points.Add(ferr2DGrounds[i].Points[j] + ferr2DGrounds[i].Pos);
				}
				float[] limits = GetPolygonLimits(points);

				int minX = Mathf.FloorToInt(limits[MIN_X]);
				int minY = Mathf.FloorToInt(limits[MIN_Y]);
				int maxX = Mathf.CeilToInt(limits[MAX_X]);
				int maxY = Mathf.CeilToInt(limits[MAX_Y]);
				int ids = 0;

				List<Vector2> pointsWithOffset = LevelEditor.GetPolygonWithOffset(points);

				for (int xRunner = minX; xRunner <= maxX; xRunner++)
				{
					for (int yRunner = minY; yRunner <= maxY; yRunner++)
					{
						// Null means the cell lies outside the grid.
						GridTile grid = GridManager.Instance.GridTileFromWorldPos(new Vector2(xRunner + 0.5f, yRunner + 0.5f));
						if (grid == null)
						{
							continue;
						}

						Vector2 runnerTile = new Vector2(grid.x + 0.5f, grid.y + 0.5f);
						if (IsPointInPolygon(runnerTile, pointsWithOffset))
						{
							LevelGround.Object.Data data = new LevelGround.Object.Data
							{
								iD = ids++,
								health = ferr2DGrounds[i].Health,
								pos = new Vector2(grid.x, grid.y),
								ghost = ferr2DGrounds[i].Ghost,
								ferr2DGroundId = ferr2DGrounds[i].ID
							};
							new LevelGround.Object(data);
						}
					}
				}
			}
		}

		#endregion

		#region PlayState
		/// <summary>
		/// Rebuilds all outlines first so the new shapes exist before each one is switched to Edit.
		/// </summary>
		public static void GoToEditAll()
		{
			LevelGround.ReInitializeAll();

			for (int i = 0; i < Instances.Count; i++)
			{
				Instances[i].GoToEdit();
			}
		}

		/// <summary>
		/// Only switches the existing shapes; nothing is rebuilt.
		/// </summary>
		public static void PlayStateAll()
		{
			for (int i = 0; i < Instances.Count; i++)
			{
				Instances[i].GoToPlay();
			}
		}
		#endregion

		#region Callbacks
		/// <summary>
		/// The new tile goes on the GhostActive layer and is queued for creation; outlines change
		/// only on the next rebuild.
		/// </summary>
		public static void CreateObject(GridTile val_gridTile)
		{
			new LevelGround.Object(val_gridTile, LevelGround.GhostActive);
		}

		/// <summary>
		/// The argument is not read; only a full rebuild runs.
		/// </summary>
		public static void SetGameObjectPrefab(GameObject val_gameObject)
		{
			LevelGround.ReInitializeAll();
		}
		#endregion

		/// <summary>
		/// The Unity null check skips Destroy when the object is already destroyed. fromFill is not
		/// read, and tile objects are not touched.
		/// </summary>
		public void Delete(bool fromFill = false)
		{
			Instances.Remove(this);
			if (this != null)
			{
				UnityEngine.Object.Destroy(this.gameObject);
			}
		}

		/// <summary>
		/// Pushes Points into the Ferr2D path, recentres it and rebuilds the polygon collider from
		/// the terrain's edge collider points taken at a zero offset.
		/// </summary>
		public void Enable()
		{
			this.Ferr2D_Path.pathVerts = Points;

			this.Ferr2D_Path.ReCenter();

			var edgeCollider = this.Ferr2DT_PathTerrain.GetEdgeCollider2DPoints(new Vector2(0f, 0f));
			PolygonCollider2D.pathCount = edgeCollider.Count;
			PolygonCollider2D.points = edgeCollider.ToArray();
			
		}

		/// <summary>
		/// Passing the current list reference returns early. The position argument is not read;
		/// Position is taken from the transform after Enable, so it reflects whatever ReCenter
		/// leaves there. The flag check looks at the newest registered shape, which need not be
		/// this one, and runs UpdatePolygonGround at most once per flag.
		/// </summary>
		public void ReInitialize(List<Vector2> val_points, Vector2 position)
		{
			if (val_points == Points)
			{
				return;
			}
			Points = val_points;

			this.Enable();
			Position = this.gameObject.transform.position;

			if (Instances[Instances.Count - 1].needAddToPolygonList)
			{
				Instances[Instances.Count - 1].needAddToPolygonList = false;
				Object.UpdatePolygonGround();
			}
		}

		/// <summary>
		/// Bounding box of the points; needs at least one point. Example: (1,2), (4,0), (3,5) gives
		/// minX 1, maxX 4, minY 0, maxY 5.
		/// </summary>
		private static float[] GetPolygonLimits(List<Vector2> points)
		{
			float[] limits = new float[4];
			float xMin = points[0].x;
			float xMax = points[0].x;
			float yMin = points[0].y;
			float yMax = points[0].y;
			for (int i = 1; i < points.Count; i++)
			{
				var vertice = points[i];

				xMin = Math.Min(vertice.x, xMin);
				xMax = Math.Max(vertice.x, xMax);
				yMin = Math.Min(vertice.y, yMin);
				yMax = Math.Max(vertice.y, yMax);
			}

			limits[MIN_X] = xMin;
			limits[MAX_X] = xMax;
			limits[MIN_Y] = yMin;
			limits[MAX_Y] = yMax;

			return limits;
		}

		/// <summary>
		/// Even-odd ray cast: each edge from polygon[k] to polygon[j] that crosses the horizontal
		/// line through p to the right of p flips the result. The crossing test ensures the edge's
		/// two y values differ, so the division never divides by zero. Example: square (0,0),
		/// (0,1), (1,1), (1,0) and p (0.5,0.5): the edge at x 0 lies left of p and the edge at x 1
		/// right of it, one flip, so p is inside.
		/// </summary>
		public static bool IsPointInPolygon(Vector2 p, List<Vector2> polygon)
		{
			bool result = false; int j = 0; int k = polygon.Count - 1;
			while (j < polygon.Count)
			{
				if (polygon[j].y > p.y != polygon[k].y > p.y && p.x < (polygon[k].x - polygon[j].x) * (p.y - polygon[j].y) / (polygon[k].y - polygon[j].y) + polygon[j].x)
				{
					result = !result;
				}
				// k trails j by one vertex, starting at the last, so the closing edge is tested
				// too.
				k = j++;
			}
			return result;
		}

		public void GoToEdit()
		{
			sm.Switch(sm.edit);
		}

		public void GoToPlay()
		{
			sm.Switch(sm.play);
		}

		/// <summary>
		/// Only layer 0 tiles take damage. Every hit that finds a tile triggers a full rebuild,
		/// whether or not the tile was destroyed, which destroys and recreates all shapes including
		/// this one.
		/// </summary>
		public void TakeDamage(Vector2 val_impactPoint, Int32 val_value, LevelGround.DamageType val_damageType)
		{
			var tmp = GridManager.Instance.GridTileFromWorldPos(val_impactPoint);
			if (tmp == null)
			{
				return;
			}
			if (tmp.GroundObject[0] == null)
			{
				return;
			}
			tmp.GroundObject[0].TakeDamage(val_value, val_damageType);

			ReInitializeAll();
		}

		/// <summary>
		/// In edit view layer 0 shapes sit on Plan2 with sorting order 200 and layer 1 on Plan1
		/// with 100, so layer 0 draws over layer 1.
		/// </summary>
		private void EditInitialize()
		{
			if (this.ghost == 0)
			{
				this.gameObject.layer = LayerMask.NameToLayer("Plan2");
				this.GetComponent<MeshRenderer>().sortingOrder = 200;
			}
			else if (this.ghost == 1)
			{
				this.gameObject.layer = LayerMask.NameToLayer("Plan1");
				this.GetComponent<MeshRenderer>().sortingOrder = 100;
			}
		}

		private void EditExit()
		{
			this.gameObject.layer = LayerMask.NameToLayer("Default");
		}

		/// <summary>
		/// In play only layer 0 shapes stay active, on the Platforms layer; layer 1 shapes stay
		/// hidden until PlayExit.
		/// </summary>
		private void PlayInitialize()
		{
			this.gameObject.layer = LayerMask.NameToLayer("Platforms");
			this.gameObject.SetActive(this.ghost == 0);
		}

		private void PlayExit()
		{
			this.gameObject.SetActive(true);
			this.gameObject.layer = LayerMask.NameToLayer("Default");
		}

		/// <summary>
		/// Holds one instance of each state per shape and starts in None, which has no hooks; Edit
		/// and Play forward their Initialize and Exit to the owner.
		/// </summary>
		public class LevelGroundStateMachine : StateMachine
		{
			public LevelGround.LevelGroundStateMachine.None none;

			public LevelGround.LevelGroundStateMachine.Edit edit;

			public LevelGround.LevelGroundStateMachine.Play play;

			public LevelGroundStateMachine(LevelGround val_owner)
			{
				this.none = new LevelGround.LevelGroundStateMachine.None(val_owner);
				this.edit = new LevelGround.LevelGroundStateMachine.Edit(val_owner);
				this.play = new LevelGround.LevelGroundStateMachine.Play(val_owner);
				this.StateCur = this.none;
			}

			public class None : State
			{
				public LevelGround Owner { get; private set; }

				public None(LevelGround val_owner)
				{
					this.Owner = val_owner;
				}
			}

			public class Edit : State
			{
				public LevelGround Owner { get; private set; }

				public Edit(LevelGround val_owner)
				{
					this.Owner = val_owner;
				}

				public override void Initialize()
				{
					this.Owner.EditInitialize();
				}

				public override void Exit()
				{
					this.Owner.EditExit();
				}
			}

			public class Play : State
			{
				public LevelGround Owner { get; private set; }

				public Play(LevelGround val_owner)
				{
					this.Owner = val_owner;
				}

				public override void Initialize()
				{
					this.Owner.PlayInitialize();
				}

				public override void Exit()
				{
					this.Owner.PlayExit();
				}
			}
		}

		private void Awake()
		{
			this.Initialize();
		}

		private void Start()
		{
			this.InitializeLast();
		}

		/// <summary>
		/// Fetches the Ferr2D components, adds a new PolygonCollider2D, creates the state machine
		/// and registers the shape. When the second shape registers and the level has no polygon
		/// data yet, an empty Ferr2DLevel is created and needAddToPolygonList asks ReInitialize for
		/// the first polygon sync.
		/// </summary>
		private void Initialize()
		{ 
			this.Ferr2D_Path = GetComponent<Ferr2D_Path>();
			this.Ferr2DT_PathTerrain = GetComponent<Ferr2DT_PathTerrain>();
			this.PolygonCollider2D = gameObject.AddComponent<PolygonCollider2D>() as PolygonCollider2D;
			this.sm = new LevelGround.LevelGroundStateMachine(this);

			LevelGround.Instances.Add(this);

			if (LevelGround.Instances.Count == 2 && Settings.levelData.ferr2DGroundData == null)
			{
				Settings.levelData.ferr2DGroundData = new Ferr2DLevel();
				needAddToPolygonList = true;
			}
		}

		/// <summary>
		/// Edit, God and Tutorial states show the editor view; any other level state starts in
		/// Play.
		/// </summary>
		private void InitializeLast()
		{
			if (LevelManager.State == LevelManager.LevelState.Edit ||
				LevelManager.State == LevelManager.LevelState.God ||
				LevelManager.State == LevelManager.LevelState.Tutorial)
			{
				this.sm.Switch(this.sm.edit);
			}
			else
			{
				this.sm.Switch(this.sm.play);
			}
		}

		/// <summary>
		/// Destroys shapes only; tiles and pending server lists stay. Walks backwards because
		/// Delete removes from Instances.
		/// </summary>
		public static void DeleteAllWithoutObjects()
		{
			for (int i = Instances.Count - 1; i >= 0; i--)
			{
				Instances[i].Delete();
			}
		}

		/// <summary>
		/// First pass when the neighbour holds ground on this layer and is not the tile just left;
		/// second pass when it is the tile just left; neither when it is out of range, missing or
		/// empty.
		/// </summary>
		private static void CreatePointsInternal(int val_posGrid, int ghost, GridTile val_lastGridTile, ref bool ref_firstPass, ref bool ref_secondPass)
		{
			ref_firstPass = false;
			ref_secondPass = false;
			if (val_posGrid >= 0 && val_posGrid < GridManager.Grid.Length && GridManager.Grid[val_posGrid] != null && GridManager.Grid[val_posGrid].GroundObject[ghost] != null)
			{
				if ((val_lastGridTile == null) || (GridManager.Grid[val_posGrid] != val_lastGridTile))
				{
					ref_firstPass = true;
				}
				else
				{
					ref_secondPass = true;
				}
			}
		}

		/// <summary>
		/// Traces one outline from tile i, which CreateAll picks with no ground to its right or
		/// below, and returns points relative to that tile's centre. It begins with the start
		/// tile's right-hand corners and walks neighbours by a left-hand rule: relative to the
		/// heading it tries a left turn, then straight on, then a right turn, and turns back only
		/// at a dead end. Each tile adds the corners passed: none on a left turn, one straight on,
		/// two on a right turn, three turning back. Visited tiles are marked UsedForFerr2D.
		/// </summary>
		private static List<Vector2> CreatePoints(int i, int ghost)
		{
			List<Vector2> points = new List<Vector2>();

			int runner = i;
			// Start corners: top-right and bottom-right of a square, or the third point of a
			// triangle.
			List<Vector2> tmpPoints = GridManager.Grid[runner].GroundObject[ghost].Points;

			if (tmpPoints.Count == 4)
			{
				points.Add(tmpPoints[2]);
				points.Add(tmpPoints[3]);
			}
			else if (tmpPoints.Count == 3)
			{
				points.Add(tmpPoints[2]);
			}
			// The tile just left; a neighbour equal to it counts as a second pass.
			GridTile lastPosPass = null;
			_SIDE side = _SIDE.None;
			bool tracing = true;
			int waitingRunner = 0;

			while (tracing)
			{
				// Step cap: after 1000 steps the unsimplified points are returned with a warning.
				waitingRunner++;
				if (waitingRunner == 1000)
				{
					Debug.LogWarning("WARNING INFINITE LOOP, tell Alex");
					return points;
				}
				GridManager.Grid[runner].GroundObject[ghost].UsedForFerr2D = true;
				bool upFirstPass = false;
				bool downFirstPass = false;
				bool rightFirstPass = false;
				bool leftFirstPass = false;
				bool upSecondPass = false;
				bool downSecondPass = false;
				bool rightSecondPass = false;
				bool leftSecondPass = false;
				//Get the surround grid position
				int leftPos = runner + 1;
				int rightPos = runner - 1;
				int upPos = runner + 1 * (int)GridManager.GridWidth;
				int downPos = runner - 1 * (int)GridManager.GridWidth;
				// These edge checks keep a tile at the end of a row from reading the neighbouring
				// row through index plus or minus one.
				if (GridManager.Grid[runner].x != GridManager.GridWidth - 1)
				{
					CreatePointsInternal(leftPos, ghost, lastPosPass, ref rightFirstPass, ref rightSecondPass);
				}
				if (GridManager.Grid[runner].x != 0)
				{
					CreatePointsInternal(rightPos, ghost, lastPosPass, ref leftFirstPass, ref leftSecondPass);
				}
				if (GridManager.Grid[runner].y != GridManager.GridHeight - 1)
				{
					CreatePointsInternal(upPos, ghost, lastPosPass, ref upFirstPass, ref upSecondPass);
				}

				if (GridManager.Grid[runner].y != 0)
				{
					CreatePointsInternal(downPos, ghost, lastPosPass, ref downFirstPass, ref downSecondPass);
				}

				// Offset of the current tile from the start tile, so every point shares the start
				// tile's frame.
				var posGridVectorZero = new Vector2((int)GridManager.Grid[runner].x - (int)GridManager.Grid[i].x,
					(int)GridManager.Grid[runner].y - (int)GridManager.Grid[i].y);

				tmpPoints = GridManager.Grid[runner].GroundObject[ghost].Points;
				if (tmpPoints.Count == 4)
				{
					// Each side lists its branches as left turn, straight on, right turn, turn
					// back for the heading implied by where the previous tile lies.
					switch (side)
					{
						case _SIDE.None:
							if (leftFirstPass)
							{
								points.Add(tmpPoints[0] + posGridVectorZero);
								side = _SIDE.Right;
								lastPosPass = GridManager.Grid[runner];
								runner = rightPos;
							}
							else if (upFirstPass)
							{
								points.Add(tmpPoints[0] + posGridVectorZero);
								points.Add(tmpPoints[1] + posGridVectorZero);
								side = _SIDE.Down;
								lastPosPass = GridManager.Grid[runner];
								runner = upPos;
							}
							else
							{
								// Isolated tile: these two corners close the square, and the
								// offset would be zero here anyway.
								points.Add(tmpPoints[0]);
								points.Add(tmpPoints[1]);
								tracing = false;
							}
							break;
						case _SIDE.Down:
							if (leftFirstPass)
							{
								side = _SIDE.Right;
								lastPosPass = GridManager.Grid[runner];
								runner = rightPos;
							}
							else if (upFirstPass)
							{
								points.Add(tmpPoints[1] + posGridVectorZero);
								side = _SIDE.Down;
								lastPosPass = GridManager.Grid[runner];
								runner = upPos;
							}
							else if (rightFirstPass)
							{
								points.Add(tmpPoints[1] + posGridVectorZero);
								points.Add(tmpPoints[2] + posGridVectorZero);
								side = _SIDE.Left;
								lastPosPass = GridManager.Grid[runner];
								runner = leftPos;
							}
							else if (downSecondPass)
							{
								points.Add(tmpPoints[1] + posGridVectorZero);
								points.Add(tmpPoints[2] + posGridVectorZero);
								points.Add(tmpPoints[3] + posGridVectorZero);
								side = _SIDE.Up;
								lastPosPass = GridManager.Grid[runner];
								runner = downPos;
							}
							break;
						case _SIDE.Left:
							if (upFirstPass)
							{
								side = _SIDE.Down;
								lastPosPass = GridManager.Grid[runner];
								runner = upPos;
							}
							else if (rightFirstPass)
							{
								points.Add(tmpPoints[2] + posGridVectorZero);
								side = _SIDE.Left;
								lastPosPass = GridManager.Grid[runner];
								runner = leftPos;
							}
							else if (downFirstPass)
							{
								points.Add(tmpPoints[2] + posGridVectorZero);
								points.Add(tmpPoints[3] + posGridVectorZero);
								side = _SIDE.Up;
								lastPosPass = GridManager.Grid[runner];
								runner = downPos;
							}
							else if (leftSecondPass)
							{
								points.Add(tmpPoints[2] + posGridVectorZero);
								points.Add(tmpPoints[3] + posGridVectorZero);
								points.Add(tmpPoints[0] + posGridVectorZero);
								side = _SIDE.Right;
								lastPosPass = GridManager.Grid[runner];
								runner = rightPos;
							}
							break;
						case _SIDE.Right:
							if (downFirstPass)
							{
								side = _SIDE.Up;
								lastPosPass = GridManager.Grid[runner];
								runner = downPos;
							}
							else if (leftFirstPass)
							{
								points.Add(tmpPoints[0] + posGridVectorZero);
								side = _SIDE.Right;
								lastPosPass = GridManager.Grid[runner];
								runner = rightPos;
							}
							else if (upFirstPass)
							{
								points.Add(tmpPoints[0] + posGridVectorZero);
								points.Add(tmpPoints[1] + posGridVectorZero);
								side = _SIDE.Down;
								lastPosPass = GridManager.Grid[runner];
								runner = upPos;
							}
							else if (rightSecondPass)
							{
								points.Add(tmpPoints[0] + posGridVectorZero);
								points.Add(tmpPoints[1] + posGridVectorZero);
								points.Add(tmpPoints[2] + posGridVectorZero);
								side = _SIDE.Left;
								lastPosPass = GridManager.Grid[runner];
								runner = leftPos;
							}
							break;
						case _SIDE.Up:
							if (rightFirstPass)
							{
								side = _SIDE.Left;
								lastPosPass = GridManager.Grid[runner];
								runner = leftPos;
							}
							else if (downFirstPass)
							{
								points.Add(tmpPoints[3] + posGridVectorZero);
								side = _SIDE.Up;
								lastPosPass = GridManager.Grid[runner];
								runner = downPos;
							}
							else if (leftFirstPass)
							{
								points.Add(tmpPoints[3] + posGridVectorZero);
								points.Add(tmpPoints[0] + posGridVectorZero);
								side = _SIDE.Right;
								lastPosPass = GridManager.Grid[runner];
								runner = rightPos;
							}
							else if (upSecondPass)
							{
								points.Add(tmpPoints[3] + posGridVectorZero);
								points.Add(tmpPoints[0] + posGridVectorZero);
								points.Add(tmpPoints[1] + posGridVectorZero);
								side = _SIDE.Down;
								lastPosPass = GridManager.Grid[runner];
								runner = upPos;
							}
							break;
						default:
							break;
					}
				}
				else if (tmpPoints.Count == 3)
				{
					// Triangles only handle the moves listed; when no branch matches, runner and
					// side stay the same and the next step repeats on this tile until a stop check
					// or the step cap ends it.
					switch (side)
					{
						case _SIDE.None:
							if (leftFirstPass)
							{
								points.Add(tmpPoints[0] + posGridVectorZero);
								side = _SIDE.Right;
								lastPosPass = GridManager.Grid[runner];
								runner = rightPos;
							}
							break;
						case _SIDE.Down:
							if (leftFirstPass)
							{
								side = _SIDE.Right;
								lastPosPass = GridManager.Grid[runner];
								runner = rightPos;
							}
							else if (rightFirstPass)
							{
								points.Add(tmpPoints[2] + posGridVectorZero);
								side = _SIDE.Left;
								lastPosPass = GridManager.Grid[runner];
								runner = leftPos;
							}
							break;
						case _SIDE.Left:
							if (upFirstPass)
							{
								side = _SIDE.Down;
								lastPosPass = GridManager.Grid[runner];
								runner = upPos;
							}
							else if (downFirstPass)
							{
								points.Add(tmpPoints[0] + posGridVectorZero);
								side = _SIDE.Up;
								lastPosPass = GridManager.Grid[runner];
								runner = downPos;
							}
							break;
						case _SIDE.Right:
							if (downFirstPass)
							{
								side = _SIDE.Up;
								lastPosPass = GridManager.Grid[runner];
								runner = downPos;
							}
							else if (upFirstPass)
							{
								points.Add(tmpPoints[1] + posGridVectorZero);
								side = _SIDE.Down;
								lastPosPass = GridManager.Grid[runner];
								runner = upPos;
							}
							break;
						case _SIDE.Up:
							if (rightFirstPass)
							{
								side = _SIDE.Left;
								lastPosPass = GridManager.Grid[runner];
								runner = leftPos;
							}
							else if (leftFirstPass)
							{
								points.Add(tmpPoints[0] + posGridVectorZero);
								side = _SIDE.Right;
								lastPosPass = GridManager.Grid[runner];
								runner = rightPos;
							}
							break;
						default:
							break;
					}
				}

				int topGridIndex = runner + 1 * (int)GridManager.GridWidth;
				int downGridIndex = runner - 1 * (int)GridManager.GridWidth;

				if (runner < 0 || runner >= GridManager.Grid.Length)
				{
					tracing = false;
					continue;
				}
				// Back at the start with a row above: stop if nothing on this layer lies above or
				// the start was entered from above. Example: a 2x2 block started at its
				// bottom-right tile goes west, up, east and down, returns with side Up, and stops.
				if (GridManager.Grid[runner] == GridManager.Grid[i] && topGridIndex < GridManager.Grid.Length)
				{
					if (GridManager.Grid[topGridIndex] == null || GridManager.Grid[topGridIndex].GroundObject[ghost] == null || side == _SIDE.Up)
					{
						tracing = false;
						continue;
					}
				}
				// Start tile on the top row: stop once the tiles at index +1, below and -1 are
				// each missing, empty or already traced.
				if (GridManager.Grid[runner] == GridManager.Grid[i] && topGridIndex >= GridManager.Grid.Length
					&& runner + 1 < GridManager.Grid.Length && downGridIndex >= 0 && runner - 1 >= 0)
				{
					if ((GridManager.Grid[runner + 1] == null || GridManager.Grid[runner + 1].GroundObject[ghost] == null || GridManager.Grid[runner + 1].GroundObject[ghost].UsedForFerr2D)
					&& (GridManager.Grid[downGridIndex] == null || GridManager.Grid[downGridIndex].GroundObject[ghost] == null || GridManager.Grid[downGridIndex].GroundObject[ghost].UsedForFerr2D)
					&& (GridManager.Grid[runner - 1] == null || GridManager.Grid[runner - 1].GroundObject[ghost] == null || GridManager.Grid[runner - 1].GroundObject[ghost].UsedForFerr2D))
					{
						tracing = false;
						continue;
					}
				}
			}

			// Drops each point in the middle of a straight run: same x as both neighbours, same y
			// as both unless it is the last point, whose next wraps to 0, or one unit diagonal
			// step before and after in the same direction. Example: two side-by-side tiles with
			// empty tiles above trace (0.5,0.5), (0.5,-0.5), (-0.5,-0.5), (-1.5,-0.5), (-1.5,0.5),
			// (-0.5,0.5); only (-0.5,-0.5) is dropped, and the last point stays by the wrap rule.
			List<Vector2> pointsSimplified = new List<Vector2>();
			for (int index = 0; index < points.Count; index++)
			{
				int next = index + 1;
				if (index == points.Count - 1)
				{
					next = 0;
				}

				int before = index - 1;
				if (index == 0)
				{
					before = points.Count - 1;
				}

				if (points.Count > 1 && index < points.Count)
				{
					if (points[index].x == points[before].x)
					{
						if (points[index].x == points[next].x)
						{
							continue;
						}
					}

					if (points[index].y == points[before].y)
					{
						if (points[index].y == points[next].y)
						{
							if (next != 0)
							{
								continue;
							}
						}
					}

					if (points[index].x - points[before].x == 1f)
					{
						if (points[index].y - points[before].y == 1f)
						{
							if (points[index].x - points[next].x == -1f)
							{
								if (points[index].y - points[next].y == -1f)
								{
									continue;
								}
							}
						}
					}

					if (points[index].x - points[before].x == -1f)
					{
						if (points[index].y - points[before].y == -1f)
						{
							if (points[index].x - points[next].x == 1f)
							{
								if (points[index].y - points[next].y == 1f)
								{
									continue;
								}
							}
						}
					}

					if (points[index].x - points[before].x == 1f)
					{
						if (points[index].y - points[before].y == -1f)
						{
							if (points[index].x - points[next].x == -1f)
							{
								if (points[index].y - points[next].y == 1f)
								{
									continue;
								}
							}
						}
					}

					if (points[index].x - points[before].x == -1f)
					{
						if (points[index].y - points[before].y == 1f)
						{
							if (points[index].x - points[next].x == 1f)
							{
								if (points[index].y - points[next].y == -1f)
								{
									continue;
								}
							}
						}
					}
				}
				pointsSimplified.Add(points[index]);
			}
			return pointsSimplified;
		}

		/// <summary>
		/// Scans the grid in index order and starts a trace at each untraced tile of the layer with
		/// no ground to its right, or at the row end, and none below, which makes it the
		/// bottom-right corner of its outline. Each trace becomes a new shape at that tile's
		/// centre.
		/// </summary>
		private static void CreateAll(int ghost)
		{
			for (int i = 0; i < GridManager.Grid.Length; i++)
			{
				if (GridManager.Grid[i].GroundObject[ghost] != null && GridManager.Grid[i].GroundObject[ghost].UsedForFerr2D == false)
				{
					if (i + 1 >= GridManager.Grid.Length || GridManager.Grid[i].x == GridManager.GridWidth - 1 || GridManager.Grid[i + 1].GroundObject[ghost] == null)
					{
						if (i - (int)GridManager.GridWidth < 0 || GridManager.Grid[i - (int)GridManager.GridWidth].GroundObject[ghost] == null)
						{
							List<Vector2> points = null;
							Vector2 position = Vector2.zero;
							points = CreatePoints(i, ghost);
							position = new Vector2(GridManager.Grid[i].x + 0.5f, GridManager.Grid[i].y + 0.5f);
							if (points.Count > 0)
							{
								// A closing point equal to the first and a second point
								// duplicating the first are removed.
								if (points[points.Count - 1] == points[0])
								{
									points.RemoveAt(points.Count - 1);
								}
								if (points[1] == points[0])
								{
									points.RemoveAt(1);
								}
								LevelGround tmp = UnityEngine.Object.Instantiate(LevelManager.GroundPrefab, position, Quaternion.identity).GetComponent<LevelGround>();
								// Layer 1 shapes draw at 0.4 alpha; ghost is set before
								// ReInitialize so a polygon sync started from there sees the right
								// layer.
								if (ghost == 1)
								{
									tmp.Ferr2DT_PathTerrain.vertexColor = new Color(1f, 1f, 1f, 0.4f);
									tmp.ghost = 1;
								}
								tmp.ReInitialize(points, position);
							}
						}

					}
				}
			}
		}

		/// <summary>
		/// Gives each shape the ID of a stored polygon with the same layer and exactly equal
		/// position; Find takes the first such polygon, and shapes without a match keep their
		/// current ID.
		/// </summary>
		private static void SetFerr2DGroundIds(Ferr2DLevel ferr2Dlevel)
		{
			for (int i = 0; i < Instances.Count; i++)
			{
				Ferr2DGround stored = ferr2Dlevel.Grounds.Find(g => g.Ghost == Instances[i].ghost && g.Pos == Instances[i].Position);
				if (stored != null)
				{
					Instances[i].Ferr2DGroundId = stored.ID;
				}
			}

		}

		/// <summary>
		/// Response to removing the ID -1 polygon: the stored list is emptied.
		/// </summary>
		private static void CallbackRemoveEmpty(System.Object obj, int errorCode = -1)
		{
			Settings.levelData.ferr2DGroundData.Grounds.Clear();
		}

		/// <summary>
		/// Builds shapes straight from stored polygons. Each polygon's tile comes from its Pos,
		/// which must lie inside the grid; any tile already there is marked traced, and a prefab is
		/// placed at the tile centre with the stored points. With exactly one polygon of ID -1 it
		/// asks the server to delete the first stored polygon and returns false without building
		/// anything.
		/// </summary>
		private static bool CreateFerr2DGround(Ferr2DLevel ferr2Dlevel)
		{
			if (ferr2Dlevel.Grounds.Count == 1 && ferr2Dlevel.Grounds[0].ID == -1)
			{
				ApiConnection.ElementDeleteFerr2DGround(Settings.levelData.ferr2DGroundData.Grounds[0], CallbackRemoveEmpty);
				return false;
			}
			for (int i = 0; i < ferr2Dlevel.Grounds.Count; i++)
			{
				List<Vector2> points = ferr2Dlevel.Grounds[i].Points;
				GridTile gridTile = GridManager.Instance.GridTileFromWorldPos(ferr2Dlevel.Grounds[i].Pos);
				if (gridTile.GroundObject[ferr2Dlevel.Grounds[i].Ghost] != null)
				{
					gridTile.GroundObject[ferr2Dlevel.Grounds[i].Ghost].UsedForFerr2D = true;
				}
				GameObject tmp = Instantiate(LevelManager.GroundPrefab, new Vector3(gridTile.x + 0.5f, gridTile.y + 0.5f, 0.0f), Quaternion.identity);
				LevelGround end = tmp.GetComponent<LevelGround>();
				if (ferr2Dlevel.Grounds[i].Ghost == 1)
				{
					end.Ferr2DT_PathTerrain.vertexColor = new Color(1f, 1f, 1f, 0.4f);
					end.ghost = 1;
				}
				end.ReInitialize(points, new Vector2(gridTile.x, gridTile.y));

			}
			return true;
		}
	}
}
