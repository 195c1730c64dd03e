/*
 * Localization reply pairing a hash with its string value.
 */
namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class GetLocalizationResponse
    {
        public string hash { get; set; }
        public string value { get; set; }
    }
}
