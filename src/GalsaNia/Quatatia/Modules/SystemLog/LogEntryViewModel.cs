/*
 * Shows one log entry in a list row. Assigning Data redraws the row at once: a null Data hides the
 * row's game object, and any other value writes the creation time and a localized message into the
 * two labels.
 */
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.SystemLog;
namespace GalsaNia.Quatatia.Modules.SystemLog
{
    public class LogEntryViewModel : ViewModelBehavior
    {
        public LogEntryViewModel()
        {
        }

        protected override void registerServices()
        {
            base.registerServices();
             
            // Refresh needs this; assigning a non-null Data before registerServices has run fails
            // on the message line.
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        public UILabel Date;
        public UILabel Message;

        private ILogEntry _data;
        private ILocalization _loca;
        public ILogEntry Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                this.Refresh();
            }
        }

        private void Refresh()
        {
            if (this.Data == null)
            {
                this.gameObject.SetActive(false); 
            }
            else
            {
                this.gameObject.SetActive(true);

                this.Date.text = string.Format("{0:dd.MM.yyyy HH:mm}", _data.Created);
                // The key is built from Type, so Type "x" reads "system_notification_x_content",
                // with Params supplied for the text.
                this.Message.text = _loca.GetString("system_notification_" + _data.Type + "_content", _data.Params);
            } 
        } 
    }
}
