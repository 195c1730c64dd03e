using GalsaNia.Quatatia.Park.Simulation;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    /// <summary>
    /// Class that can be added as module to a GameEntity
    /// to represent a listener for simulation events.
    /// </summary>
    public interface ISimulationListener
    {
        /// <summary>
        /// Will get called when the the simulation is advanced one
        /// week at once.
        /// </summary>
        /// <param name="state"></param>
        void AdvanceSimulation(ParkState state);

        /// <summary>
        /// Will get called when the simulatio state is updated.
        /// </summary>
        void UpdateSimulation();
    }
}
