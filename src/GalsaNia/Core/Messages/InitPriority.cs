namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Initialization priorities, from earliest to latest. The initializer starts the services
    /// phase by phase in this order; each value is also the name of a phase (see InitPhase).
    /// </summary>
    public enum InitPriority
    {
        PreInit,
        Required,
        Initial,
        CORE,
        BASIC_SERVICES,
        PriorityServices,
        Highest,
        SecondHighest,
        HIGH,
        SERVICE,
        Environment,
        Medium,
        NORMAL,
        PRIORITY_AFTER_NORMAL,
        Low,
        LEVEL_7,
        Novelty,
        Save,
        After,
        Post
    }
}
