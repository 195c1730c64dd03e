/*
 * Sends the story-task requests of the "tasks" remote service. Each public method asks the shared
 * remote services for a fresh message, lets the matching call object prepare it with the
 * arguments, and queues it. The methods therefore return before any reply exists. Replies come
 * back as typed responses through the three call fields, which callers subscribe to.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;
using GalsaNia.Quatatia.Modules.Tasks.DataTransfer;
using GalsaNia.Quatatia.WebServices;
namespace GalsaNia.Quatatia.Modules.StoryTasks
{
    public class StoryTaskService : BaseService
    {
        /// <summary>
        /// One call object per remote method; listeners attach to these fields to receive the typed
        /// responses.
        /// </summary>
        public UpJsonCall<GetStoryTasksInfoResponse> getStoryTasksInfo;
        public UpJsonCall<EvaluateUserStorySubTaskResponse> evaluateUserStorySubTask;
        public UpJsonCall<StoryTaskReadResponse> storyTaskRead; 

        public StoryTaskService(IRemoteServices remoting) : base(remoting, "tasks")
        {
            this.getStoryTasksInfo = new UpJsonCall<GetStoryTasksInfoResponse>(this, "getStoryTasksInfo");
            this.evaluateUserStorySubTask = new UpJsonCall<EvaluateUserStorySubTaskResponse>(this, "evaluateUserStorySubTask");
            this.storyTaskRead = new UpJsonCall<StoryTaskReadResponse>(this, "storyTaskRead"); 
        }

        public void GetStoryTasksInfo()
        {
            var msg = this.RemoteServices.CreateMessage();
            this.getStoryTasksInfo.PrepareMessage(msg);
            this.RemoteServices.QueueMessage(this.getStoryTasksInfo, msg);
        }

        public void EvaluateUserStorySubTask(int subTaskId)
        { 
            var msg = this.RemoteServices.CreateMessage();
            // The constant 455 is sent before subTaskId as it stands; StoryTaskRead sends the same
            // constant ahead of its own id.
            this.evaluateUserStorySubTask.PrepareMessage(msg, 455, subTaskId); 
            this.RemoteServices.QueueMessage(this.evaluateUserStorySubTask, msg); 
        }

        public void StoryTaskRead(int taskId)
        { 
            var msg = this.RemoteServices.CreateMessage();
            this.storyTaskRead.PrepareMessage(msg, 455, taskId); 
            this.RemoteServices.QueueMessage(this.storyTaskRead, msg); 
        }
    }
}
