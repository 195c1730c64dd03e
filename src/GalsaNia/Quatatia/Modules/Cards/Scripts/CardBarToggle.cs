namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
    /// <summary>
    /// This toggle does NOT trigger the onClick event. This is is needed for the card bar,
    /// because the proper functionality is provided by the CardPageProvider.
    /// </summary>
    public class CardBarToggle : UIToggle
    {
        protected override void OnClick()
        {
            // Left empty so a click does not switch the toggle.
            return;
        }
    }
}
