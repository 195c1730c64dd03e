namespace GalsaNia.Quatatia.Park.EntityModules
{
    /// <summary>
    /// Reacts to pin clicks on the entity that hosts this module.
    /// </summary>
    public interface IPinActionHandler
    {
        /// <summary>
        /// Called when a pin action occurs on the hosting entity.
        /// </summary>
        /// <param name="pinName">Type of the clicked pin</param>
        void CommitPinAction(string pinName);
    }
}
