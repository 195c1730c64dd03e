using Xunit;

// The program keeps static state (ServiceLocator.Instance, the engine's frame loop), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
