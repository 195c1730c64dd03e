/*
 * Empty request object for fetching the localization table.
 */
namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class GetLocalizationTableRequest
    {
    }
}
