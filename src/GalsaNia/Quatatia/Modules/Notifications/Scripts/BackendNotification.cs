
/*
 * Base for popups fed by backend data. ProcessData keeps the data and its Id, and Close first
 * reports that Id as fetched to the IBackendNotificationManager resolved in registerServices, then
 * runs the normal close.
 */
namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
	public class BackendNotification<T> : AbstractNotification<T>
		where T:BackendNotificationData 
	{
		protected T _backendData;
		protected IBackendNotificationManager _manager;

		public BackendNotification() : base()
		{
		}

		public override float Delay {
			get {
				return 0.5f;
			}
		}

		protected override void registerServices ()
		{
			base.registerServices ();
			_manager = _serviceLocator.GetService<IBackendNotificationManager> ();
		}

		protected override void ProcessData (T data)
		{
			_backendData = data;
			Id = _backendData.Id;
		}

		public override void Close ()
		{
			SetFetched ();
			base.Close ();
		}

		protected virtual void SetFetched(){
			_manager.SetNotificationFetched (Id);	
		}
	}
}
