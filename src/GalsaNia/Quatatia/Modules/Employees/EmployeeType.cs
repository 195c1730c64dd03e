namespace GalsaNia.Quatatia.Modules.Employees
{
    /// <summary>
    /// The EmployeeTypes codes under the names EmployeeManager uses.
    /// </summary>
    public static class EmployeeType
    {
        public const string TYPE_TRASH = EmployeeTypes.TYPE_DUSTMAN;
        public const string TYPE_PLANT = EmployeeTypes.TYPE_GARDENER;
        public const string TYPE_CARE = EmployeeTypes.TYPE_KEEPER;
        public const string TYPE_CASHIER = EmployeeTypes.TYPE_CASHIER;
    }
}
