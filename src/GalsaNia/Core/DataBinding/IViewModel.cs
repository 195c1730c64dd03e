namespace GalsaNia.Core.DataBinding
{
    /// <summary>
    /// Marks a component as a view model that Binders find above them and forward commands to.
    /// </summary>
    public interface IViewModel
    {
    }
}
