/*
 * One entry in the tip list. SetData stores the tip and its owning window and shows the tip's
 * localized name. Select sets the toggle. OnToggle asks the window to display this entry's tip.
 */
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
	class TipSelectionViewModel : ViewModelBehavior
	{
		public UILabel TipTitle;
		public UIToggle Toggle;

		private TipWindow window;

        private ILocalization _loca;

        private ITip tip;

		public TipSelectionViewModel()
		{

		}

		public override void OnAwake()
		{
			base.OnAwake();
		}

		protected override void registerServices()
		{
			base.registerServices();
			_loca = _serviceLocator.GetService<ILocalization>();
		}

		/// <summary>
		/// Must run before OnToggle, which relies on the window and tip set here.
		/// </summary>
		public void SetData(ITip value, TipWindow tipWindow)
		{
			tip = value;
			TipTitle.text = Loca.Get(tip.GetName());
			window = tipWindow;
		}

		void OnEnabled()
		{
			registerServices();
		}

		public void Select(bool value)
		{
			Toggle.value = value;
		}

		/// <summary>
		/// Calls SetTip whatever the toggle's new value is.
		/// </summary>
		public void OnToggle()
		{
			window.SetTip(tip);	
		}
	}
}
