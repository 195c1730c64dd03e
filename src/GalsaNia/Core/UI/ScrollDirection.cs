/*
 * Two directions a scroll step can take: NEXT or PREV.
 */
namespace GalsaNia.Core.UI
{
    public enum ScrollDirection
    {
        NEXT,
        PREV
    }
}
