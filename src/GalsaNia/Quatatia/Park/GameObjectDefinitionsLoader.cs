/*
 * Reads "gameobject" nodes from a graph and turns each into a definition keyed by its type and id.
 * A definition holds occupation and influence cell sets, a spot range and its component
 * references, and each one is handed to the factory manager. The parsing matches BaseParkManager's
 * own graph loading step by step.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
	public class GameObjectDefinitionsLoader : IGraphLoader
	{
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

			// Occupation and influence are both parsed by LoadCellSet; a missing child node leaves
			// that field null.
			def.occupation = LoadCellSet( element.GetChildNode( "occupation" ) );

			var influenceNode = element.GetChildNode( "influence" );

			def.influence = LoadCellSet( influenceNode );

			if ( influenceNode != null )
			{
				// The spot range defaults to 0 when the influence node has no attribute.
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

			// Registering the same type and id again passes the new definition to the same call.
			ServiceLocator.Instance.GetService<IInitializableFactoryManager>().SetGameObjectDefinition( type, id, def );
		}

		private static CellSet LoadCellSet( IGraphSerializer cellSetNode )
		{
			CellSet cellSet = null;

			// Rects are added first, then single cells as 1-by-1 rects; each coordinate must parse
			// as an integer or int.Parse throws.
			if ( cellSetNode != null )
			{
				cellSet = new CellSet( 0, 0, 0, 0 );
				foreach ( var rectNode in cellSetNode.GetChildNodes( "rect" ) )
				{
					int x = int.Parse( rectNode.GetAttribute( "x", string.Empty ) );
					int y = int.Parse( rectNode.GetAttribute( "y", string.Empty ) );
					int w = int.Parse( rectNode.GetAttribute( "width", string.Empty ) );
					int h = int.Parse( rectNode.GetAttribute( "height", string.Empty ) );

					cellSet.Add( x, y, w, h );
				}

				foreach ( var cellNode in cellSetNode.GetChildNodes( "cell" ) )
				{
					int x = int.Parse( cellNode.GetAttribute( "x", string.Empty ) );
					int y = int.Parse( cellNode.GetAttribute( "y", string.Empty ) );

					cellSet.Add( x, y, 1, 1 );
				}
			}

			return cellSet;
		}

		private GameObjectComponentRef LoadComponentRef( IGraphSerializer componentRefNode )
		{
			GameObjectComponentRef compRef = new GameObjectComponentRef();

			compRef.id = componentRefNode.GetAttribute( "id", string.Empty );

			// Construction sites default to the "under_construction" state, while other components
			// default to null.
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
	}
}
