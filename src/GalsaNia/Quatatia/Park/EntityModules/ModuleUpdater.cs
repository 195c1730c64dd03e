/*
 * Forwards simulation ticks to an entity. AdvanceSimulation passes the park state, and
 * UpdateSimulation a bare update, to every module on the entity that implements
 * ISimulationListener, in the order GetModules yields them. The class keeps no state besides the
 * entity.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Park.EntityModules {
    public class ModuleUpdater {
        private GameEntity _entity;

        public ModuleUpdater(GameEntity entity) {
            _entity = entity;
        }

        public void AdvanceSimulation(ParkState state) {
            foreach(var module in _entity.GetModules<ISimulationListener>()) {
                module.AdvanceSimulation(state);
            }
        }

        public void UpdateSimulation() {
            foreach(var module in _entity.GetModules<ISimulationListener>()) {
                module.UpdateSimulation();
            }
        }
    }
}
