/*
 * Request carrying one hash for a localization lookup.
 */
namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class GetLocalizationRequest
    {
        public string hash{get;set;}
    }
}
