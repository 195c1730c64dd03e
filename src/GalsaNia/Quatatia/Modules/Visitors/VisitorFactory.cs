/*
 * Builds visitor characters by overriding CreateAgentModule. Each character gets an AgentModule
 * that pairs a new ParkVisitorBehaviour, built from the stored job provider registry and influence
 * map, with a StrollBehaviour over the given path network. Each call constructs fresh behaviours,
 * so visitors never share need state, and each call raises ParkVisitorBehaviour.InstanceCount.
 */
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Influence;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;

namespace GalsaNia.Quatatia.Modules.Visitors {
    public class VisitorFactory : CharacterFactory {
        private IJobProviderRegistry _jobProviderRegistry;
        private IInfluenceMap _influenceMap;

        public VisitorFactory(IInstanceManager instanceManager, IJobProviderRegistry jobProviderRegistry, IInfluenceMap influenceMap) 
			: base(instanceManager) {
            _jobProviderRegistry = jobProviderRegistry;
            _influenceMap = influenceMap;
        }

        protected override AgentModule CreateAgentModule(string id, PathNetwork pathNetwork) {
            return new AgentModule(
                new ParkVisitorBehaviour(_jobProviderRegistry, _influenceMap),
                new StrollBehaviour(pathNetwork));
        }
    }
}
