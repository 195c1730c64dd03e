/*
 * Parameterless void callback delegate named OnDataReceived.
 */
namespace GalsaNia.Quatatia.Park.Simulation
{
    public delegate void OnDataReceived();
}
