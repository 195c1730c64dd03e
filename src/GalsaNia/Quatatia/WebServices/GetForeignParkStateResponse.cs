/*
 * Plain fields describing another park's state: its id, total, maximum and current visitor counts,
 * and visitors split across five happiness levels.
 */
namespace GalsaNia.Quatatia.WebServices
{
    public class GetForeignParkStateResponse
    {
        public int park_id;

        public int visitors_total;
        public int visitors_max;
        public int visitors_current;
        public int visitors_very_happy;
        public int visitors_happy;
        public int visitors_neutral;
        public int visitors_sad;
        public int visitors_angry;
    }
}
