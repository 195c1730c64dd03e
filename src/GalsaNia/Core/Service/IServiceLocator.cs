namespace GalsaNia.Core.Service
{
    /// <summary>
    /// Looks services up by type.
    /// </summary>
    public interface IServiceLocator
    {
        T GetService<T>();
    }
}
