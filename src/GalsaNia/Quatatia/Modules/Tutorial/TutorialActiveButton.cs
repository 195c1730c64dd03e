/*
 * Describes one button that a tutorial step leaves usable: its Id, a SubId whose empty default
 * matches any sub id, an optional pointer config to show on it, and a type.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class TutorialActiveButton
    {
        public string Id { get; private set; }
        public string SubId { get; private set; }
        public PointerConfig Pointer { get; private set; }
        public TutorialButtonType Type { get; private set; }

        public TutorialActiveButton(string id, string subId = "", PointerConfig pointer = null,
            TutorialButtonType type = TutorialButtonType.Default)
        {
            Id = id;
            SubId = subId;
            Pointer = pointer;
            Type = type;
        }
    }
}
