/*
 * Sends four calls to the remote "Tasks" service. Each public method follows the same order: it
 * creates a WebMessage from RemoteServices, lets the matching UpJsonCall field prepare it, then
 * queues that call together with the message. The four call objects are built once in the
 * constructor, each bound to its endpoint name and typed to the response it decodes. They are
 * public fields, so code outside this class can reach each call's response.
 */
using System.Collections.Generic;

using GalsaNia;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Tasks.DataTransfer;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Tasks
{
	public class TaskService : BaseService
	{
		public UpJsonCall<GetTasksResponse> getTasks;
		public UpJsonCall<List<UserTaskAndProgress>> getUserTasksAndProgress;
		public UpJsonCall<EvaluateUserTaskResponse> evaluateUserTask;
	    public UpJsonCall<List<VOUserMiniTask>> generateTask; 

		/// <summary>
		/// The base constructor is given "Tasks" as this service's name, and every call below is
		/// created with this service as its owner.
		/// </summary>
		public TaskService( IRemoteServices remoting )
			: base( remoting, "Tasks" )
		{
			getTasks = new UpJsonCall<GetTasksResponse>( this, "getTasks" );
			getUserTasksAndProgress = new UpJsonCall<List<UserTaskAndProgress>>( this, "getUserTasksAndProgress" );
			evaluateUserTask = new UpJsonCall<EvaluateUserTaskResponse>( this, "evaluateUserTask" );
            generateTask = new UpJsonCall<List<VOUserMiniTask>>(this, "generateTask");
		}

		public void GetTasks()
		{
			WebMessage msg = RemoteServices.CreateMessage();

			getTasks.PrepareMessage( msg );

			RemoteServices.QueueMessage( getTasks, msg );
		}

		public void GetUserTasksAndProgress()
		{
			WebMessage msg = RemoteServices.CreateMessage();

			getUserTasksAndProgress.PrepareMessage( msg );

			RemoteServices.QueueMessage( getUserTasksAndProgress, msg );
		}

		public void EvaluateUserTask(int id)
		{
			WebMessage msg = RemoteServices.CreateMessage();

			// After the message come 0 and then the task id as call arguments; GenerateTask passes
			// only the 0.
			evaluateUserTask.PrepareMessage( msg, 0, id );

			RemoteServices.QueueMessage( evaluateUserTask, msg );
		}
        public void GenerateTask()
        {
            WebMessage msg = RemoteServices.CreateMessage();

            generateTask.PrepareMessage(msg, 0);

            RemoteServices.QueueMessage(generateTask, msg);
        }
	}
}
