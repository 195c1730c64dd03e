/*
 * Loads a complete park in stages spread over frames and builds the fixed entrance, wall and fence
 * decorations around it. HandleCompletePark hands the work to a coroutine run by the
 * ICoroutineStarter service. That coroutine applies the base handling, steps the path manager's
 * own coroutine, spawns park objects in batches and initialises enclosure contents, then signals
 * completion and hides the loading screen. SpawnStatics removes its previous set of static
 * entities and builds a new one each time it runs, and ResizePark calls it so the walls follow the
 * new park bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Trash;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GalsaNia.Quatatia.Games.ZooMobile {

	public class ZooMobileParkManager : BaseParkManager {
		/// <summary>
		/// The static entities from the last SpawnStatics call, removed again before the next set
		/// is built.
		/// </summary>
		private IEnumerable<GameEntity> _statics = new List<GameEntity>();

		public ZooMobileParkManager(IGameEntityFactory factory, IMessageBus messageBus, ParkService parkService, IEntityManager entityManager,IUserManager userManager,IPathManager pathManager)
			: base(factory, messageBus, parkService, pathManager,entityManager,userManager) {
		}

		/// <summary>
		/// True when the last loaded park's user_id equals the current user's id; set at the start
		/// of each complete-park load.
		/// </summary>
		public static bool InOwnPark { get; private set; }

		protected override void HandleCompletePark(GetCompleteParkOfUserResponse response, Action callback)
		{
			Logger.Log("HandleCompleteParkCallback time:" + Time.realtimeSinceStartup);
			// Returns at once; the callback runs later from inside the coroutine, after objects
			// are spawned.
			ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(this.HandleCompleteParkCoroutine(response, callback));
		}

		private IEnumerator HandleCompleteParkCoroutine(GetCompleteParkOfUserResponse response, Action callback)
		{
			InOwnPark = response.park.user_id == ServiceLocator.Instance.GetService<IUserManager>().User.Id;
			Debug.LogWarning(InOwnPark);
			base.HandleCompletePark(response, callback);
			// Waits one frame after the base handling before building paths.
			yield return null;
			var pathCoroutine = this._pathManager.HandleCompletePark(response.path, response.park.cell_x, response.park.cell_y, response.park.cell_width,
				response.park.cell_height);
			Logger.Log("HandleCompleteParkCallback time0:" + Time.realtimeSinceStartup + " " + Time.frameCount);
			// Steps the path manager's enumerator by hand and passes on each value it yields, so
			// the path setup spreads over frames inside this coroutine.
			while (pathCoroutine.MoveNext())
			{
				yield return pathCoroutine.Current;
			}

            yield return null;
			Logger.Log("HandleCompleteParkCallback time1:" + Time.realtimeSinceStartup + " " + Time.frameCount);
			var manager = ServiceLocator.Instance.GetService<IFactoryManager>();
			var parkObjects = response.GetAllObjectsPackageWise().ToArray();
			Logger.Log("HandleCompleteParkCallback time2:" + Time.realtimeSinceStartup + " " + Time.frameCount);
            // Each package's objects go through SpawnObjects, whose yields let a frame pass after
            // every full batch and after each package's remainder.
            foreach (var each in parkObjects)
			{
				foreach (var spawnObjectsCoroutine in this.SpawnObjects(each, manager))
				{
					yield return spawnObjectsCoroutine;
				}
			}
			Logger.Log("HandleCompleteParkCallback time3:" + Time.realtimeSinceStartup + " " + Time.frameCount);
			// Runs after all packages are spawned, so each enclosure initialises its contents only
			// once every entity has been added.
			foreach (var each in this._entityManager.GetEntities().SelectMany((GameEntity each) => each.GetModules<EnclosureContainerModule>()))
			{
				each.InitializeContainedEntities();
			}
			Logger.Log("HandleCompleteParkCallback time4:" + Time.realtimeSinceStartup + " " + Time.frameCount);
			// The ParkMessage and callback come before the end-of-frame wait; only after that wait
			// is the loading screen hidden and trash set from response.park.Waste.
			this._bus.Publish(new ParkMessage(this));
			if (callback != null)
			{
				callback();
			}
			
			
			yield return new WaitForEndOfFrame();
			Logger.Log("HandleCompleteParkCallback time5:" + Time.realtimeSinceStartup + " " + Time.frameCount);
			this._bus.Publish(new HideLoadingScreenMessage(this));
			ServiceLocator.Instance.GetService<TrashManager>().SetTrash(response.park.Waste);
						
			yield return null;
		}

		private IEnumerable SpawnObjects(IEnumerable<VOParkObject> parkObjects, IFactoryManager manager)
		{
			Logger.ResetTime();
			int count = 0;
			// Reused buffer of 50 slots; a null from CreateEntity leaves count unchanged, so the
			// next object overwrites that slot.
			var toSpawn = new GameEntity[50];
			foreach (var each in parkObjects)
			{
				toSpawn[count] = manager.CreateEntity(each);
				if (toSpawn[count] != null)
				{					
					count++;
				}
				// A full buffer is handed over whole and count restarts at 0. Example: 120 objects
				// with no nulls are added as 50, then 50, then a final 20.
				if (count == toSpawn.Length)
				{					
					count = 0;
					this._entityManager.AddEntities(toSpawn, "GameObject");					
					yield return null;
				}
			}
			// Take(count) passes only the slots filled since the last full batch, which may be
			// none.
			this._entityManager.AddEntities(toSpawn.Take(count), "GameObject");
			yield return null;
		}

		protected override void SpawnStatics()
		{
			base.SpawnStatics();
			// Removes the entities kept from the previous call so that repeated calls, such as
			// after a resize, do not stack duplicates.
			this._entityManager.RemoveEntities(this._statics);
			unchecked
			{
				var expansions = this.ParkData.Expansions;
				// Fixed entrance cell; GetWall uses the same 74, 96 as its midpoint.
				int x = 74;
				int y = 96;

				var result = new List<GameEntity>();

				// add gate fence
				var fence01 = new GameEntity {
					Renderer = new SpriteRenderModule {
						SpriteName = null,
						Layer = "GameObject"
					}
				};
				fence01.Spatial = new SpatialModule(fence01);
				fence01.Spatial.MoveTo(x, y);
				var pinModule = new PinModule(this._bus, "standardpin");
				pinModule.SetOffset(-10, -30);
				fence01.AddModule(pinModule);
				var entranceModule = new ParkEntranceModule(this.ParkData);
				// Cell block starting at 71, 92 with extents 8 and 4, the same block the entrance
				// back gets through CellSet(0, 0, 8, 4).
				entranceModule.OccupiedCells.Add(x - 3, y - 4, 8, 4);
				fence01.AddModule(entranceModule);
				result.Add(fence01);
				// fence01 is registered through AddStaticEntity and is also kept in result, which
				// is added with the others below.
				this._entityManager.AddStaticEntity(fence01);
				
				// add entrance back
				var entranceBack = this.CreateDeco("entrance_back", x - 3, y - 4);
				var entranceBackModuleDef = new GameObjectDefinition();
				entranceBackModuleDef.Components = new List<GameObjectComponentRef>();
				// The skin number is expansions capped at 6, so 2 gives "entrance2_back" and 9
				// gives "entrance6_back".
				entranceBackModuleDef.Components.Add(new GameObjectComponentRef { id = "entrance", compref = "entrance_back", resourcePack = "galsania.resources.images.park.statics.entrance", skin = "entrance" + Math.Min(6, expansions) + "_back", type = "object" });
								
				entranceBack.AddModule(entranceBackModuleDef);
				entranceBack.Spatial.Reset(x-3, y - 4, new CellSet(0, 0, 8, 4));
				result.Add(entranceBack);

				// add entrance front
				var entranceFront = this.CreateDeco("entrance_front", x + 1, y - 4);

				var entranceFrontModuleDef = new GameObjectDefinition();
				entranceFrontModuleDef.Components = new List<GameObjectComponentRef>();
				entranceFrontModuleDef.Components.Add(new GameObjectComponentRef { id = "entrance", compref = "entrance_front", resourcePack = "galsania.resources.images.park.statics.entrance", skin = "entrance" + Math.Min(6, expansions) + "_front", type = "object" });

				entranceFront.AddModule(entranceFrontModuleDef);
				result.Add(entranceFront);

				// add walls

				result.AddRange(GetWall());

				// Remembered so the next SpawnStatics call can remove exactly these entities.
				this._statics = result;
				this._entityManager.AddEntities(result, "GameObject");
			}
		}

		private IEnumerable<GameEntity> GetWall()
		{
			unchecked
			{
				var result = new List<GameEntity>();
				var expansions = this.ParkData.Expansions;
				int midX = 74;
				int midY = 96;

				// define bounds of park area
				var minY = ParkData.cell_x;
				var deltaY = ParkData.cell_width;
				// define where the walls are to be rendered
				var y = midY - 3;
				
				
				// and which wall parts are used
				int wallPartsPointer = 0;
				string[] wallParts;
				
				// Wall skin pattern per expansion level; any level above 6, or a negative one,
				// falls to default, which repeats case 6.
				switch (expansions) {
				case 0:
					wallParts = new string[] {
						"wall02b", "wall01b"
					};
					break;
				case 1:
					wallParts = new string[] {
						"wall01b", "wall02b", "wall02b", "wall01b"
					};
					break;
				case 2:
					wallParts = new string[] {
						"wall03", "wall01a", "wall04", "wall01a"
					};
					break;
				case 3:
					wallParts = new string[] {
						"wall01b", "wall04", "wall02b", "wall04", "wall01b", "wall02b"
					};
					break;
				case 4:
					wallParts = new string[] {
						"wall01b", "wall04", "wall03", "wall01b", "wall03", "wall04"
					};	
					break;
				case 5:
					wallParts = new string[] {
						"wall01b", "wall02b", "wall04", "wall03", "wall04", "wall02b"
					};
					break;
				case 6:
					wallParts = new string[] {
						"wall03", "wall04", "wall01a", "wall04", "wall03", "wall04"
					};
					break;
				default:
					wallParts = new string[] {
						"wall03", "wall04", "wall01a", "wall04", "wall03", "wall04"
					};
					break;
				}

				
				// The left run goes from x 70 down to cell_x and the right run from 79 up to
				// cell_x + cell_width - 1, leaving 71 to 78 open for the eight-cell entrance.
				// Example: cell_x 60 and cell_width 30 give 11 pieces per side, 70 down to 60 and
				// 79 up to 89.
				for (var x = midX - 4; x >= minY; x--) {
					// The modulo cycles through the pattern, and resetting the pointer before the
					// right run makes both sides start with the pattern's first part beside the
					// gate.
					result.Add(this.CreateWallPart(x, y, wallParts[wallPartsPointer % wallParts.Length]));
					wallPartsPointer++;
				}
				
				wallPartsPointer = 0;
				for (var x = midX + 5; x < minY + deltaY; x++) {
					result.Add(this.CreateWallPart(x, y, wallParts[wallPartsPointer % wallParts.Length]));
					wallPartsPointer++;
				}
				
				// Fences stand on row 95 while the walls use row 93. They are spaced two cells
				// apart to match their 2 by 1 footprint and run 20 cells past the park bounds.
				// With the example bounds, left fences go from 69 down to 41 and right fences from
				// 79 to 109.
				var fpos = midY - 1;
				for (var r = midX - 5 ; r >= minY - 20; r-= 2)
				{
					result.Add(this.CreateFencePart(r, fpos));
				}
				for (var r = midX + 5; r < minY + deltaY + 20; r += 2)
				{
					result.Add(this.CreateFencePart(r, fpos));
				}

				return result;
			}
		}

		public override void ResizePark(VOPark newData)
		{
			// The base resize runs first so SpawnStatics reads the new ParkData bounds.
			base.ResizePark(newData);
			this.SpawnStatics();
		}

		private GameEntity CreateWallPart(int x, int y, string wallPart)
		{
			var entryGate = this.CreateDeco(wallPart, x, y);
			var entryGateModuleDef = new GameObjectDefinition();
			entryGateModuleDef.Components = new List<GameObjectComponentRef>();
			entryGateModuleDef.Components.Add(new GameObjectComponentRef { id = "entrance_wall", compref = "wall", resourcePack = "galsania.resources.images.park.statics.entrance", skin = wallPart, type = "object" });

			entryGate.AddModule(entryGateModuleDef);
			// Each wall piece covers a single cell.
			entryGate.Spatial.Reset(x,
				y, new CellSet(0, 0, 1, 1));
			return entryGate;
		}
		private GameEntity CreateFencePart(int x, int y)
		{
			string fencePart;
			// Picks a skin at random: values below 0.3 give roadwall01a, below 0.6 give
			// roadwall01b, otherwise roadwall01c, so the fence look changes every time the statics
			// are rebuilt.
			var rnd = UnityEngine.Random.value;
			if (rnd < 0.3)
			{
				fencePart = "roadwall01a";
			}
			else if (rnd < 0.6)
			{
				fencePart = "roadwall01b";
			}
			else
			{
				fencePart = "roadwall01c";
			}
			var fenceEntity = this.CreateDeco(fencePart, x, y);
			var entryGateModuleDef = new GameObjectDefinition();
			entryGateModuleDef.Components = new List<GameObjectComponentRef>();
			entryGateModuleDef.Components.Add(new GameObjectComponentRef { id = "entrance_fence", compref = "fence", resourcePack = "galsania.resources.images.park.statics.entrance", skin = fencePart, type = "object" });
			
			fenceEntity.AddModule(entryGateModuleDef);
			fenceEntity.Spatial.Reset(x,
				y, new CellSet(0, 0, 2, 1));
			return fenceEntity;
		}
	}
}
