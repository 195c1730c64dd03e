/*
 * Contract of ApplicationInitializer: register services, then InitializeAll starts them phase by
 * phase.
 */
namespace GalsaNia.Core.Application
{
    public interface IInitializer
    {
        bool AllInitialized { get; }

        void RegisterInitializable(IInitializable initializable, int order);

        void InitializeAll();
    }
}
