/*
 * Drives the on-screen panel shown while visiting a friend's park. A ParkSwitchedMessage sets
 * Subject to the visiting friend, or clears it when the player is back in the own park. The
 * Subject setter shows or hides the panel. Each frame, Update refreshes the remaining-task label,
 * the friend's park name and the complete-jobs button from the subject. Leave, FocusPin and
 * CompleteAllJobs pass button actions on to the subject or to the payment manager.
 */
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Payment;
using GalsaNia.Quatatia.Modules.Friends.Visit;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

using UnityEngine;

using ILocalization = GalsaNia.Quatatia.Services.ILocalization;

internal class FriendVisitUi : ViewModelBehavior
{
    public UILabel Progress;

    public UIButton CompleteJobs;

    public UILabel FriendsZooLabel;

    public GameObject FriendParkUi;

    private IFriendsUiSubject _subject;

    private FriendsPaymentService _paymentService;

    private IPaymentManager _paymentManager;

    private ILocalization _loca;

    private IFriendsManager _friends;

    public IFriendsUiSubject Subject
    {
        get
        {
            return this._subject;
        }

        set
        {
            // The panel is shown exactly while a subject is set.
            this.FriendParkUi.SetActive(value != null);
            this._subject = value;
        }
    }

    protected override void registerServices()
    {
        base.registerServices();
        // Services are taken from the locator here, so Update and the button handlers need
        // registerServices to have run.
        this._paymentService = this._serviceLocator.GetService<FriendsPaymentService>();
        this._paymentManager = this._serviceLocator.GetService<IPaymentManager>();
        this._loca = this._serviceLocator.GetService<ILocalization>();
        this._friends = this._serviceLocator.GetService<IFriendsManager>();
    }

    protected override void Init()
    {
        base.Init();

        this.AddSubscribtionForCleanup(this._bus.Subscribe<ParkSwitchedMessage>(this.OnParkSwitched));
    }

    private void Update()
    {
        if (this.Subject == null)
        {
            return;
        }

        // Shows the tasks still open: with 12 total and 4 done, "count" is 8.
        this.Progress.text = this._loca.GetString(
            "friend_job_notification_tasks",
            "count",
            (this._subject.TotalJobs - this._subject.JobsDone).ToString());
        // The button stays visible while fewer than 10 jobs are done.
        this.CompleteJobs.gameObject.SetActive(this._subject.JobsDone < 10);
        this.FriendsZooLabel.text = this._loca.GetString("zoo_default_name", "username", this.Subject.Friend.Name);
    }

    public void Leave()
    {
        if (this.Subject == null)
        {
            // Leaving with no visit in progress is treated as a misuse and throws.
            throw new System.InvalidOperationException();
        }

        this.Subject.GoBack();
        // Clearing the subject hides the panel right away, before the park switch has finished.
        this.Subject = null;
    }

    public void FocusPin()
    {
        this.Subject.FocusPin();
    }
    
    public void CompleteAllJobs()
    {
        var price = this._paymentManager.GetBuyOption("complete_friend_jobs");
        // Combines the friend's id, the configured price and the payment service into one request
        // for the payment manager.
        var request = new CompleteFriendJobsRequest(this.Subject.Friend.UserId, price, this._paymentService);
        this._paymentManager.ExecuteRequest(request);
    }

    private void OnParkSwitched(ParkSwitchedMessage obj)
    {
        // Any switch to a park that is not the own park takes the subject from the friends
        // manager.
        if (!obj.IsOwn)
        {
            this.Subject = this._friends.GetVisitingFriend();
        }
        else
        {
            this.Subject = null;
        }
    }
}
