/*
 * Character factory whose agents combine park-worker behaviour for one job type with strolling on
 * the path network.
 */
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;

namespace GalsaNia.Quatatia.Modules.Jobs {
	public class WorkerFactory : CharacterFactory {
		private IJobProviderRegistry _jobProviderRegistry;
		
		public WorkerFactory(IInstanceManager instanceManager, IJobProviderRegistry jobProviderRegistry)
			: base(instanceManager) {
			_jobProviderRegistry = jobProviderRegistry;
		}

		protected AgentModule CreateAgentModule(string id, PathNetwork pathNetwork)
		{
			JobType jobType = null;
			// The four known worker ids each select one job type. Any other id leaves jobType
			// null, and the worker behaviour is still built with that null value.
			switch (id) {
			case "worker.dustman" : 
				jobType = JobType.TrashCollecting;
				break;
			case "worker.gardener":
				jobType = JobType.Gardening;
				break;
			case "worker.keeper":
				jobType = JobType.AnimalKeeping;
				break;
			case "worker.cashier":
				jobType = JobType.Cashier;
				break;
			}

			return new AgentModule(
						new IAgentBehaviour[] {
							new ParkWorkerBehaviour(_jobProviderRegistry, jobType, "work"),
							new StrollBehaviour(pathNetwork)
						}
						);
		}
	}
}
