/*
 * Runs one visit to a friend's park, from the loading screen to the return home. Execute asks the
 * message bus to switch to the friend's park. Once the switch is done, it builds this visit's
 * tasks from the job providers of the friend's entities, marks as many as the friend already has
 * done, and shows pins for the rest. Task completion flows back through each task's DoneChanged
 * event, which recounts the progress and raises OnJobDone. GoBack hides every pin, starts the
 * switch back to the own park and raises OnReturn.
 */
using System.Collections;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;

internal class FriendParkVisit : IFriendsUiSubject
{
    private readonly int _friendParkId;

    private readonly IMessageBus _messageBus;

    private readonly IInstanceManager _instanceManager;

    private FriendTask[] _tasks;

    private int _jobsDone;

    private IFriend _friend;

    public event FriendVisitReturn OnJobDone;

    public event FriendVisitReturn OnReturn;

    public FriendParkVisit(IFriend friend, IMessageBus messageBus, IInstanceManager instanceManager)
    {
        this._friendParkId = friend.UserId;
        this._messageBus = messageBus;
        this._instanceManager = instanceManager;
        // Starts empty so GoBack, FocusPin and TotalJobs work before the park switch completes.
        this._tasks = new FriendTask[0];
        this.Friend = friend;
    }

    protected virtual void OnOnJobDone(IFriendsUiSubject subject)
    {
        FriendVisitReturn handler = this.OnJobDone;
        if (handler != null)
        {
            handler(subject);
        }
    }

    protected virtual void OnOnReturn(IFriendsUiSubject subject)
    {
        FriendVisitReturn handler = this.OnReturn;
        if (handler != null)
        {
            handler(subject);
        }
    }

    public IFriend Friend
    {
        get
        {
            return this._friend;
        }

        private set
        {
            this._friend = value;
        }
    }

    public void Execute()
    {
        this._messageBus.Publish(new ShowLoadingScreenMessage(string.Empty, this) { UserName = this._friend.Name });
        // Tasks are only built inside the switch callback, because they read entities from the
        // friend's entity manager, which must be loaded first.
        this.SwitchToFriendPark(
            () =>
                {
                    this._tasks = this.SpawnTasks();
                    foreach (var friendTask in this._tasks)
                    {
                        friendTask.Spawn();
                    }
                });
    }

    public void GoBack()
    {
        foreach (var friendTask in this._tasks)
        {
            friendTask.RemovePin();
        }
        
        // Runs as a coroutine because the switch waits frames; OnReturn below is raised right
        // away, before that switch has finished.
        ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(this.SwitchToOwnPark());

        this.OnOnReturn(this);
    }

    public void FocusPin()
    {
        // Focuses the first task still open in spawn order, or does nothing when all are done.
        var task = this._tasks.FirstOrDefault(each => !each.Done);
        if (task != null)
        {
            task.Focus();
        }
    }

    private IEnumerator SwitchToOwnPark()
    {
        this._messageBus.Publish(new ShowLoadingScreenMessage(string.Empty, this));
        // Yields two frames after showing the loading screen before requesting the switch.
        yield return null;
        yield return null;
        this._messageBus.Publish(
            new SwitchToOwnParkMessage(
                this, 
                () =>
                    {
                        this._messageBus.Publish(new HideLoadingScreenMessage(this));
                    }));
    }

    private FriendTask[] SpawnTasks()
    {
        // Progress restarts at zero and is rebuilt from the friend's stored JobsDone in the loop
        // below.
        this._jobsDone = 0;
        var tasks =
            this._instanceManager.Friend.EntityManager.GetEntities().SelectMany(each => each.GetModules<IFriendJobProvider>())
                .ToArray();
        var jobs = tasks.SelectMany(each => each.GetPotentialFriendJobs()).ToArray();

        FriendTask[] result;
        if (jobs.Length >= this.Friend.JobsSum)
        {
            // random
            result = jobs.GetRandomDistinctElements(this.Friend.JobsSum).ToArray();
        }
        else
        {
            // With too few distinct jobs, jobs are reused in turn: with JobsSum 5 and 2 jobs,
            // indices 0, 1, 0, 1, 0.
            result = this.GetClones(jobs);
        }

        // done
        var depth = 0;
        foreach (var friendTask in result)
        {
            // Marks the first JobsDone tasks as done. Done is set before DoneChanged is hooked up,
            // so these tasks raise no OnJobDone, but they still publish their hide-pin message.
            if (this._jobsDone < this.Friend.JobsDone)
            {
                this._jobsDone++;
                friendTask.Done = true;
            }
            
            // Depths run 1, 2, 3… in result order and are passed to ShowPinMessage.
            friendTask.Depth = ++depth;

            friendTask.DoneChanged += this.OnFriendTaskDone;
            friendTask.Entity.AddModule(friendTask);
        }

        return result;
    }

    private FriendTask[] GetClones(FriendTask[] source)
    {
        if (source.Length == 0)
        {
            return new FriendTask[0];
        }

        // Sized to JobsSum, so the visit still offers the full count of tasks even when jobs
        // repeat.
        var result = new FriendTask[this.Friend.JobsSum];

        for (int i = 0; i < result.Length; i++)
        {
            result[i] = source[i % source.Length].Clone();
        }

        return result;
    }

    private void OnFriendTaskDone(object sender, System.EventArgs e)
    {
        // Recounts rather than adding one, so a task switching back to not done also lowers the
        // count.
        this._jobsDone = this._tasks.Count(each => each.Done);
        this.OnOnJobDone(this);
    }

    private void SwitchToFriendPark(System.Action onSwitched)
    {
        this._messageBus.Publish(new SwitchToFriendParkMessage(this, this._friendParkId, onSwitched));
    }

    public int TotalJobs
    {
        get { return this._tasks.Length; }
    }

    public int JobsDone
    {
        get { return this._jobsDone; }
    }

    internal void UpdateJobs(int jobsDone)
    {
        // The delta is fixed up front, while each Done change below makes OnFriendTaskDone recount
        // _jobsDone. For example, 3 done locally and 5 reported gives a delta of 2, so the first
        // two open tasks are marked done.
        var delta = jobsDone - this._jobsDone;
        while (delta > 0)
        {
            this._tasks.FirstOrDefault(each => !each.Done).Done = true;
            delta--;
        }

        while (delta < 0)
        {
            this._tasks.FirstOrDefault(each => each.Done).Done = false;
            delta++;
        }
    }
}
