/*
 * Bundles the entity, park and path managers and the path network of one park, and flags whether
 * it is the player's own park.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Paths;

namespace GalsaNia.Quatatia.Park
{
    public class Instance : IDisposable
    {
		/// <summary>
		/// Excluded from serialization.
		/// </summary>
		[NonSerialized]
		bool _disposed = false;

		public Instance(IEntityManager entityManager, IParkManager parkManager, IPathManager pathManager, 
		                PathNetwork pathNetwork, bool isOwn)
		{
			IsOwn = isOwn;
			EntityManager = entityManager;
			ParkManager = parkManager;
			PathManager = pathManager;
			PathNetwork = pathNetwork;
		}

		public IEntityManager EntityManager { get; private set; }
		public IParkManager ParkManager { get; private set; }
		public IPathManager PathManager { get; private set; }
		public PathNetwork PathNetwork { get; private set; }
		
		public bool IsOwn { get; private set; }

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Only an explicit Dispose releases the entity manager and path network; the finalizer
		/// path just marks the object disposed, and later calls return early.
		/// </summary>
		protected virtual void Dispose(bool explicitCall) {
			if(_disposed) 
			{
				return;
			}
			
			if(explicitCall) {
				EntityManager.Dispose();
				PathNetwork.Dispose();
			} 
			
			_disposed = true;
		}
		
		~Instance() 
		{
			Dispose (false);
		}
    }
}
