namespace GalsaNia.Quatatia.Modules.Employees
{
    using GalsaNia.Quatatia.Payment;

    /// <summary>
    /// An employee that can be hired into a slot; Type is one of the EmployeeTypes codes and
    /// Duration is in days.
    /// </summary>
    public interface IEmployee
    {
        int Id { get; }

        string Name { get; }

        string Type { get; }

        EmployeeQuality Quality { get; }

        float Duration { get; }

        float DurationSeconds { get; }

        IPrice Price { get; }

        bool IsForFree { get; set; }
    }
}
