/// <summary>
/// Holds one logged request with its id and text and stamps its creation time; SetResponse stores
/// the response and the seconds from that stamp to the given time, or to the current time when none
/// is given.
/// </summary>
public class DebugPanelDataset {
		private readonly float initTime;

		public DebugPanelDataset(int id, string request)
		{
			Id = id;
			Request = request;
			initTime = UnityEngine.Time.realtimeSinceStartup;
		}

		public int Id { get; private set; }

		public string Request { get; private set; }

		public float RequestTime { get; private set; }

		private string response;

		public void SetResponse(string responseData, float? time)
		{
			response = responseData;
			if (time != null)
				RequestTime = (float)time - initTime;
			else
				RequestTime = UnityEngine.Time.realtimeSinceStartup - initTime;
		}

		public string Response
		{
			get { return response; }
		}
}
