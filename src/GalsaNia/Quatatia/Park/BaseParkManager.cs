/*
 * Loads the player's park and the game prototypes it depends on. Initialize reuses the static
 * attachment templates if they are already set. Otherwise it requests prototypes, sending the
 * checksum held in the serialize cache, and that callback merges templates and hands the
 * prototypes to the factory manager before refreshing the park. RefreshPark clears both stored
 * responses and fires two requests, one for the complete park and one for the park state.
 * Whichever callback arrives second calls HandleCompletePark with the pending callback and then
 * SpawnStatics. The class also parses "gameobject" graph nodes into definitions registered with
 * the factory manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.User;
using Assets.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Input.Scripts;
using Galsania.Quatatia.WebServices.Batches;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Effects;

namespace GalsaNia.Quatatia.Park
{
	/// <summary>
	/// Subclasses decide which park loads through ParkId, and what a loaded park does through
	/// HandleCompletePark and SpawnStatics.
	/// </summary>
	public abstract class BaseParkManager : InitializableService, IGraphLoader, IParkManager
	{
		protected IPathManager _pathManager;
		protected readonly IEntityManager _entityManager;

		private IGameEntityFactory _factory;
		protected ParkService _parkService;
		private IUserManager _userManager;

		private VOPark _parkData;
		private GetForeignParkStateResponse _parkStateResponse;
		private GetCompleteParkOfUserResponse _parkResponse;

		/// <summary>
		/// Both caches use the "parkobjects" name; the serialize cache stores the prototypes
		/// response under the key "prototypes" together with its checksum.
		/// </summary>
		private SerializeCache<GetGamePrototypesResponse> _cache;
		private InternalCache<GetGamePrototypesResponse> _internalCache;

		/// <summary>
		/// Held until both park responses have arrived, then passed to HandleCompletePark once and
		/// cleared so it cannot run twice.
		/// </summary>
		private Action _currentInitializeCallback;

		/// <summary>
		/// Static, so every manager instance shares the templates until DeInitializeSelf resets
		/// them to null.
		/// </summary>
		private static List<VOAttachementTemplate> _attachementTemplates;
		IUserLevelProvider _userLevel;

		private bool _tutorialJustFinished;

		protected BaseParkManager( IGameEntityFactory factory, IMessageBus messageBus, ParkService parkService, IPathManager pathManager, IEntityManager entityManager, IUserManager userManager )
			: base( messageBus )
		{
			_factory = factory;
			_parkService = parkService;
			_pathManager = pathManager;
			_entityManager = entityManager;
			_userManager = userManager;

			_cache = new SerializeCache<GetGamePrototypesResponse>( "parkobjects" );
			_internalCache = new InternalCache<GetGamePrototypesResponse>( "parkobjects" );
		}

		public VOPark ParkData { get { return _parkData; } }

		public void UpdateParkState( ParkState state )
		{
			// Nothing is updated before a park has been loaded or when no state is given.
			if ( state == null || _parkData == null )
				return;

			// Each feature flag is overwritten on every call, so a feature missing from the state
			// turns the flag off again.
			_parkData.CanAdminister = state.HasFeature( "administration" );
			_parkData.CanBreed = state.HasFeature( "breeding" );
			_parkData.CanTrade = state.HasFeature( "transport" );

			var enclosures = _entityManager.GetEntities().Select( entity => entity.GetModule<EnclosureInfluenceModule>() )
				.Where( each => each != null );
				
			// Appending 0 keeps Max from running on an empty sequence when there are no
			// enclosures; ratings 2.5 and 4 give 4, no enclosures give 0, and only negative
			// ratings also give 0.
			var ratingValues = enclosures.Select( influenceModule => influenceModule.GetRawRating() ).Concat(new[]{0f});
			var maxRatingValue = ratingValues.Max();

			state.bestEnclosureRating = maxRatingValue;
		}

		public void Initialize( Action callback )
		{
			_currentInitializeCallback = callback;

			// Templates left by an earlier load skip the prototype request and go straight to
			// loading the park.
			if ( _attachementTemplates != null )
			{
				SetAttachementTemplates( _attachementTemplates );
				RefreshPark();
				return;
			}

			var checksum = _cache.GetChecksum( "prototypes" );
			_parkService.getGamePrototypes.Call( getGamePrototypes_OnComplete, OnError, checksum );
		}

		protected virtual int ParkId
		{
			get { return _userManager.User.Id; }
		}

		protected override void InitializeSelf()
		{
			// Resolved before the park load starts.
			_userLevel = GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IUserLevelProvider>();

			LoadParkOnInit();
		}

		protected virtual void LoadParkOnInit()
		{
			// Passing null means no callback is handed to HandleCompletePark on the first load.
			Initialize(null);
		}

		private void OnTutorialFinished( TutorialFinishedMessage msg )
		{
			// Only the main tutorial counts, and the flag is set only when the internal cache was
			// used successfully.
			if ( msg.Tutorial.Type != Modules.Tutorial.TutorialType.Main )
				return;

			if ( _internalCache.SuccessfullyUsed )
			{
				_tutorialJustFinished = true;
			}
		}

		private void OnUserCardsReceived( UserCardsReceivedMessage msg )
		{
			if ( _tutorialJustFinished )
				_parkService.getGamePrototypes.Call( getGamePrototypes_OnComplete, OnError );
		}

		private void getParkState_OnComplete( GetForeignParkStateResponse response )
		{
			_parkStateResponse = response;

			// Both park callbacks run this check, so the park is handled only when the second of
			// the two responses arrives, whatever their order.
			if ( _parkResponse != null && _parkStateResponse != null )
			{
				HandleCompletePark( _parkResponse, _currentInitializeCallback );
				_currentInitializeCallback = null;
				SpawnStatics();
			}
		}

		private void getCompleteParkOfUser_OnComplete( GetCompleteParkOfUserResponse parkResponse )
		{
			_parkResponse = parkResponse;

			if ( _parkResponse != null && _parkStateResponse != null )
			{
				HandleCompletePark( parkResponse, _currentInitializeCallback );
				_currentInitializeCallback = null;
				SpawnStatics();
			}

			// Set whenever the complete-park response arrives, even if the park-state response is
			// still pending.
			IsInitializedSelf = true;
		}

		private void getGamePrototypes_OnComplete( GetGamePrototypesResponse prototypesResponse )
		{
			if ( prototypesResponse.ChecksumMatches )
			{
				Logger.Log( "[Cache]Reading game prototypes from cache.", LogLevel.DEBUG );
				// When the server reports a matching checksum, the response is replaced by the
				// cached copy, and that copy is what gets merged below.
				prototypesResponse = _cache.Read( "prototypes", false ).Data;
			}
			else
			{
				Logger.Log( "[Cache]No game prototypes in cache or checksum doesnt match.", LogLevel.WARNING );
				_cache.Write( "prototypes", prototypesResponse, prototypesResponse.Checksum );
			}

			OverrideTemplates( prototypesResponse );

			// After the first load, later prototype responses (such as the one after the tutorial)
			// only update templates and do not reload the park.
			if ( !IsInitialized )
				RefreshPark();
		}

		private void SetAttachementTemplates( IEnumerable<VOAttachementTemplate> templates )
		{
			_pathManager.SetTemplates( templates );
		}

		private void OverrideTemplates( GetGamePrototypesResponse prototypesResponse )
		{
			if ( _attachementTemplates == null )
			{
				// The first response becomes the shared list; later responses update or extend it
				// in place.
				_attachementTemplates = prototypesResponse.attachments.ToList();
			}
			else
			{
				VOAttachementTemplate.UpdateOrExtendTemplates( _attachementTemplates, prototypesResponse.attachments );
			}

			// The path manager receives only this response's attachments, not the merged list.
			_pathManager.SetTemplates( prototypesResponse.attachments );
            ServiceLocator.Instance.GetService<IInitializableFactoryManager>().HandlePrototypes( prototypesResponse );
		}

		private void RefreshPark()
		{
			// Both responses are cleared first so that the completion check waits for fresh
			// results from this refresh.
			_parkResponse = null;
			_parkStateResponse = null;
			_parkService.getCompleteParkOfUser.Call( getCompleteParkOfUser_OnComplete, OnError, ParkId );
			_parkService.getParkState.Call( getParkState_OnComplete, OnError, ParkId );
		}

		protected override void DeInitializeSelf()
		{
			_entityManager.RemoveEntities( _entityManager.GetEntities() );
			_pathManager.DeInitialize();
			// Clearing the static templates makes the next Initialize request prototypes again.
			_attachementTemplates = null;
			_currentInitializeCallback = null;
            ServiceLocator.Instance.GetService<IInitializableFactoryManager>().ClearProtoypes();
		}

		protected virtual void SpawnStatics() { }

		private static void OnError( WebError error )
		{
			Logger.Log( error );
		}

		protected virtual void HandleCompletePark( GetCompleteParkOfUserResponse response, Action callback )
		{
			// The base implementation only stores the park data and ignores the callback;
			// overrides decide when to invoke it.
			_parkData = response.park;
		}

		protected void CreateDeco( int oX, int oY, int size, string[] types )
		{
			var list = new List<GameEntity>();
			// This fills a size-by-size square starting at the origin. With oX=2, oY=3 and size=2
			// it creates cells (2,3), (2,4), (3,3) and (3,4).
			for ( var i = oX; i < oX + size; i++ )
			{
				for ( var j = oY; j < oY + size; j++ )
				{
					// The integer Range excludes its upper bound, so the index always falls inside
					// types, but types must not be empty.
					var type = types[ UnityEngine.Random.Range( 0, types.Length ) ];
					list.Add( CreateDeco( type, i, j ) );
				}
			}
			// All the tiles are added in one call under the "GameObject" group.
			_entityManager.AddEntities( list, "GameObject" );
		}

		protected GameEntity CreateDeco( string spriteName, int x, int y )
		{
			GameEntity entity = _factory.CreateEntity( spriteName );
			entity.Spatial.MoveTo( Cell.GetCell( x, y ) );
			return entity;
		}
		
		public void Load( IGraphSerializer element )
		{
			foreach ( var child in element.GetChildNodes( "gameobject" ) )
			{
				LoadElement( child );
			}
		}

		private void LoadElement( IGraphSerializer element )
		{
			string id = element.GetAttribute( "id", string.Empty );
			string type = element.GetAttribute( "type", string.Empty );

			GameObjectDefinition def = new GameObjectDefinition() { type = type };

			def.occupation = LoadCellSet( element.GetChildNode( "occupation" ) );

			var influenceNode = element.GetChildNode( "influence" );

			def.influence = LoadCellSet( influenceNode );

			if ( influenceNode != null )
			{
				// The spot range is read only when an influence node exists; without the attribute
				// it defaults to 0.
				def.spotrange = int.Parse( influenceNode.GetAttribute( "spotrange", "0" ) );
			}

			def.Components = new List<GameObjectComponentRef>();
			foreach ( var componentRef in element.GetChildNodes( "component" ) )
			{
				var component = LoadComponentRef( componentRef );
				if ( component != null )
				{
					def.Components.Add( component );
				}
			}

			GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IInitializableFactoryManager>()
				.SetGameObjectDefinition( type, id, def );
		}

		private static CellSet LoadCellSet( IGraphSerializer cellSetNode )
		{
			// A missing node yields a null set rather than an empty one.
			CellSet cellSet = null;

			if ( cellSetNode != null )
			{
				cellSet = new CellSet( 0, 0, 0, 0 );
				foreach ( var rectNode in cellSetNode.GetChildNodes( "rect" ) )
				{
					int x = int.Parse( rectNode.GetAttribute( "x", string.Empty ) );
					int y = int.Parse( rectNode.GetAttribute( "y", string.Empty ) );
					int w = int.Parse( rectNode.GetAttribute( "width", string.Empty ) );
					int h = int.Parse( rectNode.GetAttribute( "height", string.Empty ) );

					// Every rect needs x, y, width and height as integers; int.Parse throws on any
					// other value.
					cellSet.Add( x, y, w, h );
				}

				foreach ( var cellNode in cellSetNode.GetChildNodes( "cell" ) )
				{
					int x = int.Parse( cellNode.GetAttribute( "x", string.Empty ) );
					int y = int.Parse( cellNode.GetAttribute( "y", string.Empty ) );

					// A single cell is added as a 1-by-1 rect.
					cellSet.Add( x, y, 1, 1 );
				}
			}

			return cellSet;
		}

		private GameObjectComponentRef LoadComponentRef( IGraphSerializer componentRefNode )
		{
			GameObjectComponentRef compRef = new GameObjectComponentRef();

			compRef.id = componentRefNode.GetAttribute( "id", string.Empty );

			// Only construction-site components get a default state ("under_construction"); all
			// others default to a null state.
			if ( compRef.id == "constructionsite" )
			{
				compRef.state = componentRefNode.GetAttribute( "state", "under_construction" );
			}
			else
			{
				compRef.state = componentRefNode.GetAttribute( "state", default(string) );
			}
			compRef.type = componentRefNode.GetAttribute( "type", string.Empty );
			compRef.compref = componentRefNode.GetAttribute( "compref", string.Empty );
			compRef.skin = componentRefNode.GetAttribute( "skin", string.Empty );
			compRef.resourcePack = componentRefNode.GetAttribute( "resourcepack", string.Empty );

			return compRef;
		}

		public virtual void ResizePark( VOPark newData )
		{
			Logger.Log( "Resize", LogLevel.DEBUG );
			// The path grid is resized before ParkData changes, and the message goes out last, so
			// listeners see the new data.
			_pathManager.ResizePark( newData.cell_x, newData.cell_y, newData.cell_width, newData.cell_height );
			_parkData = newData;

			_bus.Publish( new ParkResizeMessage( this ) );
		}

		/// <summary>
		/// Reads the most recent park-state response.
		/// </summary>
		public int TotalVisitors { get { return _parkStateResponse.visitors_current; } }
	}
}
