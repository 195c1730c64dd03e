namespace GalsaNia.Quatatia.Modules.Notifications.DataTransfer
{
    /// <summary>
    /// One entry of the server's animal action list (getAnimalActions); nothing reads its fields.
    /// </summary>
    public class AnimalAction
    {
    }
}
