namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// An expert does three times the work of a normal employee.
    /// </summary>
    public enum EmployeeQuality
    {
        QUALITY_NORMAL,
        QUALITY_EXPERT
    }
}
