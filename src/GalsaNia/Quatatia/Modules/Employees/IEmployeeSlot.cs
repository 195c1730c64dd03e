namespace GalsaNia.Quatatia.Modules.Employees
{
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Payment;

    /// <summary>
    /// A slot for one employee; EmployeeId is null while the slot is empty.
    /// </summary>
    public interface IEmployeeSlot
    {
        int Id { get; }

        bool Locked { get; }

        DeltaTime EmployeeDeltaExpires { get; }

        IEmployee Employee { get; set; }

        int? EmployeeId { get; }

        IPrice Price { get; }

        void Update(IEmployeeSlot data);
    }
}
