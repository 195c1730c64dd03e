namespace GalsaNia.Core.DataBinding
{
    /// <summary>
    /// A view model handling named commands itself instead of by reflection.
    /// </summary>
    public interface IInvoke
    {
        void Invoke(string functionName, object[] parameters);
    }
}
