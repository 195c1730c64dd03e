/*
 * An entity module that ties a game entity to its park-object template and data and sends changes
 * to the server as batch actions. Each commit first copies the owner's cell and flip state into
 * the data. It then builds a dictionary with the action name and fields, lets subclass hooks add
 * entries, and queues it on the immediate batch. Create and update also play a sound and publish
 * smoke and baby-heart effects. Batch results come back through ActionDone and ActionFailed, which
 * populate the data from the returned JSON. The generic subclass exposes the same template and
 * data objects with their concrete types.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Service;
using GalsaNia.Core.WebServices.RemoteServices;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Services;
using Galsania.Quatatia.WebServices.Batches;
using Galsania.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
	public class ParkObjectDataProvider<TTemplate, TData> : ParkObjectDataProvider where TTemplate : VOParkObjectTemplate where TData : VOParkObject
	{
		protected TData data;
		protected TTemplate template;

		protected ParkObjectDataProvider( GameEntity owner, TTemplate template, TData data, GameEntityType type, ExecutionBatchManager executionBatchManager )
			: base( owner, template, data, type, executionBatchManager )
		{
			// The same template and data objects go to the base constructor, so Data and the
			// base's private copy are one object, and updates to it appear in both.
			this.template = template;
			this.data = data;
		}

		public TData Data { get { return data; } }

		public TTemplate Template { get { return template; } }
	}

	public class ParkObjectDataProvider : IGameEntityModule, ITemplateNameProviderModule, IContextMenuNameProvider, IGameEntityDataProvider, IExecutionBatchTarget
	{
		private VOParkObject _data;
		private GameEntityType _gameEntityType;
		protected string _defaultSound;
		protected ExecutionBatchManager _executionBatchManager;
		protected VOParkObjectTemplate _template;
		/// <summary>
		/// These are the action names written into the batch dictionaries; this class never assigns
		/// them.
		/// </summary>
		protected string createAction;
		protected string removalAction;
		protected string updateAction;
		string ITemplateNameProviderModule.TemplateName
		{
			get { return _gameEntityType.TypeString; }
		}

		public int CardId
		{
			get { return _template.card_id; }
		}

		public GameEntityType GameEntityType
		{
			get { return _gameEntityType; }
		}

		public string GameObjectType
		{
			get { return _template.game_object_type; }
		}

		public int Id
		{
			get { return _data.id; }
		}

		public bool IsServerKnown
		{
			// Only positive ids count as known; 0 or a negative id means the object has no server
			// id.
			get { return _data.id > 0; }
		}

		public GameEntity Owner { get; set; }

		public ExecutionBatch StandardExecutionBatch
		{
			get
			{
				// Null when no batch manager was supplied.
				return _executionBatchManager != null ? _executionBatchManager.ImmediateBatch : null;
			}
		}

		protected ParkObjectDataProvider( GameEntity owner, VOParkObjectTemplate template, VOParkObject deco, GameEntityType type, ExecutionBatchManager executionBatchManager )
		{
			_template = template;
			_data = deco;
			_gameEntityType = type;
			_executionBatchManager = executionBatchManager;
			Owner = owner;
			_defaultSound = "gebaeude_platzieren_sound";
		}

		public virtual void ActionDone( ExecutionBatchResult result )
		{
			// The data is updated before the effect is built, so the XP effect uses the cell
			// returned by the server.
			UpdateData( result.data );
			// The XP effect appears only for actions whose name contains "create" in any letter
			// case and grant non-zero XP; for example, "createDeco" granting 50 XP shows an effect
			// with Amount 50.
			if ( result.granted_xp != null && result.granted_xp.XpGranted != 0 && result.action.ToLower().Contains( "create" ) )
			{
				ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish( new ShowEffectMessage( this, EffectType.XpGainEffect )
				{
					GameCell = Core.Game.Cell.GetCell( _data.cell_x, _data.cell_y ),
					Amount = result.granted_xp.XpGranted
				} );
			}
		}

		public virtual void ActionFailed( ExecutionBatchResult result )
		{
			UpdateData( result.data );
		}

		public void CommitEntityCreation( IPlacementInputMode placement = null )
		{
			UpdatePosition();
			var data = new Dictionary<string, object>();
			data.Add( "action", this.createAction );
			data.Add( "prototype_id", this._template.id );
			data.Add( "cell_x", this._data.cell_x );
			data.Add( "cell_y", this._data.cell_y );
			data.Add( "flipped", this._data.flipped );

			this.AddCreationData(data);
			// The cell is passed separately along with the dictionary, and the placement mode is
			// forwarded unchanged.
			StandardExecutionBatch.AddBatchActionForEntity( this, _data.cell_x, _data.cell_y, data, placement );
			PlayPlacementSound();
			ShowSmoke();
			ShowHearts();
		}
			

		public virtual void CommitEntityRemoval()
		{
			UpdatePosition();
			var data = new Dictionary<string, object>();
			data.Add( "action", this.removalAction );
			// Removal sends only the id, plus any hook data, and plays no sound or effects.
			data.Add( "id", this._data.id );

			this.AddRemovalData( data );
			StandardExecutionBatch.AddBatchActionForEntity( this, _data.cell_x, _data.cell_y, data, null );
		}

		public void CommitUpdate( IPlacementInputMode placement = null )
		{
			UpdatePosition();
			var data = new Dictionary<string, object>();
			data.Add( "action", this.updateAction );
			data.Add( "id", this._data.id );
			data.Add( "cell_x", this._data.cell_x );
			data.Add( "cell_y", this._data.cell_y );
			data.Add( "flipped", this._data.flipped );

			this.AddUpdateData( data );
			StandardExecutionBatch.AddBatchActionForEntity( this, _data.cell_x, _data.cell_y, data, placement );
			PlayPlacementSound();
			ShowSmoke();
			ShowHearts();
		}

		public GameEntity GetEntity()
		{
			return Owner;
		}

		public virtual string GetName()
		{
			// The localization key is the template's game object type followed by "_name".
			return Loca.Get( _template.game_object_type + "_name" );
		}

		public void PlaySound()
		{
			this.PlaySound( _defaultSound );
		}

		public virtual void UpdateData( JToken jToken )
		{
			if ( jToken == null )
				return;

			// The token is written as compact JSON and populated into the existing data object, so
			// holders of that reference see the new values.
			Converter.PopulateObject( _data, jToken.ToString( Formatting.None ), false );
		}

		/// <summary>
		/// These hooks run after the base fields are written, so a subclass can add entries and
		/// also overwrite keys such as "action".
		/// </summary>
		protected virtual void AddCreationData( Dictionary<string, object> list )
		{
			
		}

		protected virtual void AddRemovalData( Dictionary<string, object> list )
		{
			
		}

		protected virtual void AddUpdateData( Dictionary<string, object> list )
		{
			
		}

		protected void PlayPlacementSound()
		{
			PlaySound( _defaultSound );
		}

		protected void PlaySound( string soundName )
		{
			var soundModule = this.Owner.GetModule<Assets.Quatatia.Park.Factories.SoundModule>();

			// Nothing plays if the owner has no SoundModule.
			if( soundModule != null )
				soundModule.PlaySound( soundName );
		}

		private void ShowHearts()
		{
			// Hearts appear only for baby entities that have not grown up yet.
			if( this.Owner.HasModule<BabyModule>() && !this.Owner.GetModule<BabyModule>().IsGrownUp() )
				ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish( new ShowEffectMessage( this, EffectType.BabyPlacementEffect ) { GameCell = this.Owner.Spatial.Cell } );
		}

		private void ShowSmoke()
		{
			ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish( new ShowEffectMessage( this, EffectType.PlacementSmokeEffect )
			{
				EffectTarget = this.Owner,
				GameCells = this.Owner.Spatial.OccupiedCells
			} );
		}

		private void UpdatePosition()
		{
			// Without an owner, the data keeps its previous cell and flip values.
			if ( Owner == null )
				return;

			_data.cell_x = Owner.Spatial.Cell.X;
			_data.cell_y = Owner.Spatial.Cell.Y;
			_data.flipped = Owner.Spatial.Flipped;
		}
	}
}
