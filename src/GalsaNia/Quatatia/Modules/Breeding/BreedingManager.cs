/*
 * Keeps the player's breeding slots in memory and in step with the server and the park. The slot
 * list is loaded through the breeding service during initialization, and the manager only reports
 * itself initialized after that first answer arrives; later server answers and payment messages
 * update the same slot objects in place. Each game tick looks for running breedings whose
 * remaining time has gone below zero, marks them as assumed finished and asks the server to
 * confirm. The confirmation adds the granted card and XP, replaces the slot data, and on success
 * publishes the finished message and raises the breed statistic. The manager also registers as a
 * task handler for breed, breedrace, release and statistic-based tasks.
 */
namespace GalsaNia.Quatatia.Modules.Breeding
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GalsaNia.Core.Application;
    using GalsaNia.Core.Game;
    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Utils;
    using GalsaNia.Core.WebServices;
    using GalsaNia.Core.WebServices.RemoteServices;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Breeding.DataTransfer;
    using GalsaNia.Quatatia.Modules.Breeding.Payment;
    using GalsaNia.Quatatia.Modules.Cards;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
    using GalsaNia.Quatatia.Modules.Notifications.Scripts;
    using GalsaNia.Quatatia.Modules.Statistics;
    using GalsaNia.Quatatia.Modules.Statistics.Messages;
    using GalsaNia.Quatatia.Modules.Tasks;
    using GalsaNia.Quatatia.Modules.Tasks.Actions;
    using GalsaNia.Quatatia.Modules.Tasks.Messages;
    using GalsaNia.Quatatia.Modules.Tasks.Progress;
    using GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider;
    using GalsaNia.Quatatia.Modules.Tasks.Trigger;
    using GalsaNia.Quatatia.Park;
    using GalsaNia.Quatatia.Park.Factories;
    using GalsaNia.Quatatia.Park.Messages;
    using GalsaNia.Quatatia.Payment;
    using GalsaNia.Quatatia.Payment.Messages;
    using GalsaNia.Quatatia.Services;
    using GalsaNia.Quatatia.User;
    using GalsaNia.Quatatia.ValueObjects;
    using GalsaNia.Quatatia.WebServices;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Manager for the breeding module
    /// </summary>
    public class BreedingManager : InitializableService, IBreedingManager, ITaskHandler
    {
        /// <summary>
        /// The notification type to inform about breeding being finished
        /// </summary>
        public const int NOTIFICATION_BE_BREED_DONE = 150;

        /// <summary>
        /// Source of the two server calls; their completion and error events are attached in
        /// InitializeSelf and detached in DeInitializeSelf.
        /// </summary>
        private BreedingService _service = null;
        /// <summary>
        /// Null until the first getBreedingSlots answer arrives, then replaced wholesale by
        /// OnGetBreedingSlotsComplete; most methods here enumerate it, so OnGameTick checks
        /// IsInitialized and OnEntityChanged checks for null first.
        /// </summary>
        private IEnumerable<VOBreedingSlot> _breedingSlots = null;
        /// <summary>
        /// Single centre object created in the constructor and handed to every slot built by
        /// CreateSlotFromToken, so all slots and the manager share its UnlockedSlots count.
        /// </summary>
        private BreedingCentre _breedingCentre = null;

        /// <summary>
        /// Entity manager of the player's own instance, used by CheckBreedings to find enclosure
        /// entities for running breedings.
        /// </summary>
        private IEntityManager _gameEntities = null;
        private ICardManager _cards = null;
        private IUserLevelProvider _userManager = null;
        private IBackendNotificationManager _notifications = null;
        private IStatistics _statistics = null;
        private IFactoryManager _factoryManager = null;

        /// <summary>
        /// Used both as statistic name and task type; the constructor registers it as a statistic
        /// and InitTaskStats registers it as a task stat.
        /// </summary>
        private const string STAT_BREED = "breed";

        /// <summary>
        /// Maps task type to statistic, filled by InitTaskStats and extended by AddTaskStat;
        /// CreateTask consults it only after the breed, breedrace and release cases.
        /// </summary>
        private Dictionary<string, ITaskStat> _taskStats = null;

        /// <summary>
        /// Create the breeding manager.
        /// </summary>
        public BreedingManager(BreedingService service, IMessageBus bus, IInstanceManager gameEntities, ICardManager cards, IUserLevelProvider userManager, IBackendNotificationManager notifications, ITaskFactory tasks, IStatistics statistics, IFactoryManager factoryManager)
            : base(bus)
        {
            _service = service;
            // Only the own instance's entity manager is kept, and all enclosure lookups go through
            // it.
            _gameEntities = gameEntities.Own.EntityManager;
            _breedingCentre = new BreedingCentre();
            _cards = cards;
            _userManager = userManager;
            _notifications = notifications;
            _factoryManager = factoryManager;

            // Registers the breed statistic here so it exists before
            // OnAssumeBreedingFinishedComplete increments it.
            statistics.AddTaskStat(new TaskStat(STAT_BREED, STAT_BREED));
            _statistics = statistics;

            // Card data with a breeding_prob above zero becomes BreedingCardInfo; this handler
            // returns null for any card with zero or negative probability.
            _cards.RegisterCardInfoHandler(delegate(JToken data)
            {
                if (data.Value<float>("breeding_prob") > 0f)
                {
                    return BreedingCardInfo.FromJToken(data);
                }
                else
                {
                    return null;
                }
            });

            _notifications.AddNotificationHandler(
                NOTIFICATION_BE_BREED_DONE,
                delegate(VOBackendNotification notification)
                {
                    // The notification params must contain success, breeding_card and granted_xp;
                    // success only chooses the content text, while title, card and XP line are the
                    // same either way.
                    bool success = notification.Params["success"].Value<bool>();

                    return new NotificationConfig(
                        typeof(GalsaNia.Quatatia.Modules.Notifications.Scripts.StandardBackendNotification),
                        new[] { new NotificationButton("OK", null) },
                        new BackendNotificationData
                        {
                            Content = Loca.Get(success ? "breed_done_popup_breed_done" : "breed_done_popup_breed_failed"),
                            Title = Loca.Get("breed_done_popup_breed_done_title"),
                            Id = notification.Id,
                            Card = _cards.GetCard(notification.Params["breeding_card"].Value<int>()),
                            AdditionalData = new List<PopupDisplayData>
                            {
                                new PopupDisplayData
                                {
                                     // The formatted XP number becomes the display value, while
                                     // the xp placeholder of the description text is filled with
                                     // an empty string.
                                     Value = StringUtils.FormatNumber(notification.Params["granted_xp"].Value<int>()) + string.Empty,
                                     ValueType = PopupDisplayData.ValueTypes.Xp,
                                     Description = Loca.Get("popup_achievement_granted_xp", "xp", string.Empty)
                                }
                            }
                        });
                });

            // Runs in the constructor so _taskStats is not null by the time AddTaskStat or
            // CreateTask are called.
            InitTaskStats();
        }

        /// <summary>
        /// Gets the priority.
        /// </summary>
        /// <value>
        /// The priority.
        /// </value>
        public override InitPriority Priority
        {
            get { return InitPriority.PRIORITY_AFTER_NORMAL; }
        }

        /// <summary>
        /// Gets the breeding centre.
        /// </summary>
        /// <value>
        /// The breeding centre.
        /// </value>
        public BreedingCentre BreedingCentre
        {
            get { return this._breedingCentre; }
        }

        /// <summary>
        /// Internal initialize, sets up service request handlers and subscribes to WebService requests
        /// </summary>
        protected override void InitializeSelf()
        {
            // Handlers are attached before GetBreedingSlots is queued at the end of this method,
            // so the answer has a receiver.
            _service.getBreedingSlots.OnComplete += OnGetBreedingSlotsComplete;
            _service.getBreedingSlots.OnError += OnGetBreedingSlotsError;

            _service.assumeBreedingFinished.OnComplete += OnAssumeBreedingFinishedComplete;
            _service.assumeBreedingFinished.OnError += OnAssumeBreedingFinishedError;

            // Payment results for starting a breeding, buying fodder and buying a slot arrive as
            // bus messages rather than service events; the subscriptions are kept for cleanup.
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<StartBreedingResponse>>(OnBreedingStarted));
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyBreedingFodderResponse>>(OnBreedingFodderBought));
            AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage<BuyBreedingSlotResponse>>(OnBreedingSlotBought));

            // Built, updated and removing entity messages share one handler that refreshes the
            // bonuses of breedings in the affected enclosure.
            AddSubscribtionForCleanup(_bus.Subscribe<GameEntityBuiltMessage>(OnEntityChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<GameEntityUpdatedMessage>(OnEntityChanged));
            AddSubscribtionForCleanup(_bus.Subscribe<GameEntityRemovingMessage>(OnEntityChanged));

            AddSubscribtionForCleanup(_bus.Subscribe<GameTickMessage>(OnGameTick));
            // The slots can arrive before the park's entities exist, so the running breedings join
            // their enclosures again once the park is loaded.
            AddSubscribtionForCleanup(_bus.Subscribe<ParkMessage>(each => { if (IsInitialized) CheckBreedings(); }));

            // Initialization is not complete when this method returns: IsInitializedSelf is set in
            // OnGetBreedingSlotsComplete once the slots exist.
            _service.GetBreedingSlots();

            // Registers this manager so the task system can call CreateTask, CreateTaskAction and
            // CreateImageProvider on it.
            _bus.Publish<RegisterTaskHandlerMessage>(new RegisterTaskHandlerMessage(this));
        }

        /// <summary>
        /// Clears all event handlers.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            // Only the service events are detached here; the bus subscriptions were registered
            // through AddSubscribtionForCleanup instead.
            _service.getBreedingSlots.OnComplete -= OnGetBreedingSlotsComplete;
            _service.getBreedingSlots.OnError -= OnGetBreedingSlotsError;

            _service.assumeBreedingFinished.OnComplete -= OnAssumeBreedingFinishedComplete;
            _service.assumeBreedingFinished.OnError -= OnAssumeBreedingFinishedError;
        }
        #region manager functions

        /// <summary>
        /// The locked state of a breeding slot indicates wether the slot was bought. Breeding slots are bought with credits!
        /// </summary>
        public IEnumerable<VOBreedingSlot> GetBreedingSlots()
        {
            // Returns the same list object the manager holds, which is null before the first
            // server answer.
            return _breedingSlots;
        }

        /// <summary>
        /// Refreshes the breeding centre by updating the number of unlocked slots
        /// </summary>
        private void RefreshBreedingCentre()
        {
            // Counts unlocked slots in the current list; for example five slots with two locked
            // give UnlockedSlots 3.
            _breedingCentre.UnlockedSlots = _breedingSlots.Count(s => !s.Locked);
        }

        /// <summary>
        /// Gets the breeding slot with the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        private VOBreedingSlot GetSlot(int id)
        {
            return _breedingSlots.First(s => s.Id == id);
        }

        /// <summary>
        /// Gets the breeding with the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        private VOBreeding GetBreeding(int id)
        {
            // Searches slots by the id of the breeding they hold; empty slots are skipped and an
            // unknown id gives null.
            VOBreedingSlot slot = _breedingSlots.FirstOrDefault(s => s.Breeding != null && s.Breeding.Id == id);

            if (slot != null)
            {
                return slot.Breeding;
            }

            return null;
        }

        /// <summary>
        /// Asks every running breeding placed in the given enclosure to recompute its bonuses;
        /// breedings in other enclosures are left alone.
        /// </summary>
        private void RefreshEnclosureObjectBoni(int enclosureInstanceId)
        {
            foreach (VOBreedingSlot slot in _breedingSlots)
            {
                if (slot.Breeding != null && slot.Breeding.EnclosureInstanceId == enclosureInstanceId)
                {
                    slot.Breeding.RefreshBoni();
                }
            }
        }

        /// <summary>
        /// Sets the enclosure of a breeding by search for the instance by the enclosure instance id.
        /// </summary>
        private void SetEnclosureBreeding(IEnumerable<GameEntity> enclosures, VOBreedingSlot slot)
        {
            // Compares each enclosure's data provider Id with the breeding's EnclosureInstanceId
            // and stops at the first match; with no match the breeding's Enclosure keeps its
            // previous value.
            foreach (GameEntity entity in enclosures)
            {
                EnclosureDataProvider e = entity.GetModule<EnclosureDataProvider>();
                if (e.Id == slot.Breeding.EnclosureInstanceId)
                {
                    slot.Breeding.Enclosure = entity;
                    break;
                }
            }
        }
        #endregion

        #region web service handling

        private void OnGetBreedingSlotsError(WebError error)
        {
            // The error is only logged, so the slot list stays null and the manager does not
            // become initialized.
            Logger.Log("[Breeding]WebError trying to get breeding slots: " + error.message, LogLevel.ERROR);
        }

        private void OnGetBreedingSlotsComplete(List<JToken> response)
        {
            // Builds a fresh list and swaps it in afterwards, so slot objects held from an earlier
            // list are not updated by this answer.
            List<VOBreedingSlot> list = new List<VOBreedingSlot>();
            foreach (var token in response)
            {
                VOBreedingSlot slot = CreateSlotFromToken(token);
                list.Add(slot);
            }

            _breedingSlots = list;

            // Recounted from the server data, which replaces any local increments made by
            // OnBreedingSlotBought.
            RefreshBreedingCentre();

            // good time to update the states
            if (!IsInitialized)
            {
                // Only the first answer sets the initialized flag and links running breedings to
                // their enclosures; any later answer just replaces the list.
                IsInitializedSelf = true;
                CheckBreedings();
            }
        }

        private void OnAssumeBreedingFinishedError(WebError error)
        {
            Logger.Log("[Breeding]Error at assumeBreedingFinished: " + error.message, LogLevel.ERROR);
        }

        private void OnAssumeBreedingFinishedComplete(AssumeBreedingFinishedResponse response)
        {
            // On error the breeding becomes eligible again, so a later game tick with a negative
            // remaining time sends another request.
            if (response.Error != null)
            {
                // error? finished not assumed for that breeding
                VOBreeding breeding = GetBreeding(response.BreedingId);
                if (breeding != null)
                {
                    breeding.FinishedAssumed = false;
                }
            }
            else
            {
                // after breeding received or old breeding removed, refresh
                _notifications.RefreshNotifications();

                if (response.Success)
                {
                    // A successful breeding adds the granted card; a failed one still refreshes
                    // notifications, grants any XP and updates the slot.
                    _cards.AddCardFromServer(response.GrantedCard);
                }

                if (response.GrantedXp != null)
                {
                    _userManager.GrantedXp(response.GrantedXp);
                }

                VOBreedingSlot slot = GetSlot(response.SlotId);
                if (slot != null)
                {
                    // Updates the existing slot object in place with freshly parsed data, so
                    // references to it held elsewhere see the new state.
                    slot.Update(CreateSlotFromToken(response.Slot));
                }

                if (response.Success)
                {
                    // The finished message, the stat action and the statistic increment are sent
                    // only on success, each counting one breeding.
                    _bus.Publish(new BreedingFinishedMessage(this, slot));

                    _bus.Publish(new UpdateStatActionMessage(this, STAT_BREED, response.GrantedCard, 1));
                    _statistics.IncrementStat(STAT_BREED, 1);
                }
            }
        }

        #endregion

        #region helper

        /// <summary>
        /// Builds a slot from one server token; the same JSON fills the slot and, when breeding_id
        /// is set, a new VOBreeding whose card is looked up from card_id.
        /// </summary>
        private VOBreedingSlot CreateSlotFromToken(JToken token)
        {
            VOBreedingSlot slot = new VOBreedingSlot();
            // PopulateObject receives the compact JSON text of the token.
            Converter.PopulateObject(slot, token.ToString(Formatting.None), false);
            slot.SlotPrice = VOPrice.FromToken(token);

            // A null breeding_id marks an empty slot, which keeps Breeding null; every check on
            // slot.Breeding in this class relies on that.
            if (token["breeding_id"].Value<int?>() != null)
            {
                slot.Breeding = new VOBreeding();
                Converter.PopulateObject(slot.Breeding, token.ToString(Formatting.None), false);

                slot.Breeding.Card = _cards.GetCard(token.Value<int>("card_id"));
            }

            slot.BreedingCentre = _breedingCentre;
            return slot;
        }

        #endregion
        #region node managment

        /// <summary>
        /// Checks the breedings for running breedings and set the enclosure to the breedings
        /// </summary>
        private void CheckBreedings()
        {
            // Enclosures are fetched once, and only when at least one slot holds a breeding.
            if (_breedingSlots.Any(s => s.Breeding != null))
            {
                IEnumerable<GameEntity> entities = _gameEntities.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES);
                foreach (VOBreedingSlot slot in _breedingSlots)
                {
                    if (slot.Breeding != null)
                    {
                        SetEnclosureBreeding(entities, slot);
                    }
                }
            }
        }

        private void OnBreedingStarted(PaymentSuccessMessage<StartBreedingResponse> response)
        {
            // The original request is taken from the payment response to learn the slot and the
            // chosen enclosure.
            StartBreedingRequest request = (StartBreedingRequest)response.Response.Request;

            VOBreedingSlot slot = GetSlot(request.Slot.Id);
            if (slot == null)
            {
                Logger.Log("[Breeding]Breeding started on a slot that was not available! Shouldn't be possible!", LogLevel.ERROR);
            }

            // Replaces the slot data with the server answer, then assigns the enclosure entity
            // from the request directly instead of searching the park.
            slot.Update(CreateSlotFromToken(response.Response.Data));
            slot.Breeding.Enclosure = request.Enclosure;

            // The popup has one button that opens the breeding window for this enclosure through
            // OnReturnClicked and one that only closes it.
            NotificationConfig notificationConfig = new NotificationConfig(
                typeof(GalsaNia.Quatatia.Modules.Notifications.StandardNotification),
                new[]
                {
                        new NotificationButton(
                            Loca.Get("alert_goto_breeding_centre"),
                            OnReturnClicked),
                        new NotificationButton(
                            Loca.Get("close_button"),
                            null)
                },
                new BreedingStartedNotificationData
                {
                    Title = Loca.Get("breeding_manager_breed_started"),
                    Content = Loca.Get("breeding_manager_breed_started_text", "objbonus", 15f + string.Empty, "foodbonus", 50f + string.Empty),
                    Card = request.AnimalCard,
                    Enclosure = slot.Breeding.Enclosure
                });

            _bus.Publish(new GalsaNia.Quatatia.Modules.Notifications.Messages.ShowPopupMessage(this, notificationConfig));

            _bus.Publish(new BreedingStartedMessage(this, slot));
        }

        public void OnReturnClicked(INotification notification)
        {
            // Reads the enclosure back from the popup's BreedingStartedNotificationData and opens
            // the breeding window fully modal for it.
            BreedingStartedNotificationData data = notification.GetData() as BreedingStartedNotificationData;

            _bus.Publish(new Navigate(this,
                                    typeof(GalsaNia.Quatatia.Modules.Breeding.Scripts.BreedingWindow),
                                    NavigateAction.Show,
                                    WindowMode.FullyModal,
                                    new BreedingWindowAction { Enclosure = data.Enclosure }, true));
        }

        private void OnBreedingFodderBought(PaymentSuccessMessage<BuyBreedingFodderResponse> message)
        {
            // nothing to do here
        }

        private void OnBreedingSlotBought(PaymentSuccessMessage<BuyBreedingSlotResponse> message)
        {
            // Raises the shared count by one without touching the slot list; RefreshBreedingCentre
            // recounts from the list and overwrites this value.
            _breedingCentre.UnlockedSlots++;
        }

        private void OnEntityChanged(GameEntityMessage message)
        {
            // Only entities carrying an enclosure object module matter; that module's enclosure
            // entity supplies the enclosure id.
            EnclosureObjectDataProvider dataProvider = message.GameEntity.GetModule<EnclosureObjectDataProvider>();

            if (dataProvider != null && _breedingSlots != null)
            {
                int enclosureId = dataProvider.EnclosureEntity.GetModule<EnclosureDataProvider>().Id;
                RefreshEnclosureObjectBoni(enclosureId);
            }
        }

        private void OnGameTick(GameTickMessage msg)
        {
            // Ticks before the first slot answer are ignored, which also keeps the loop below from
            // enumerating a null list.
            if (!IsInitialized)
            {
                return;
            }

            foreach (VOBreedingSlot slot in _breedingSlots)
            {
                // A breeding is due when it is not finished, not already reported, and its
                // remaining seconds are negative; for example -1 is due, while 0 waits for a later
                // tick.
                if (
                    slot.Breeding != null
                    && !slot.Breeding.Finished
                    && !slot.Breeding.FinishedAssumed
                    && slot.Breeding.CompletionDeltaTime.GetRemainingSeconds() < 0)
                {
                    // The flag is set before the request so later ticks do not send it again while
                    // the answer is pending; OnAssumeBreedingFinishedComplete clears it on error.
                    slot.Breeding.FinishedAssumed = true;
                    _service.AssumeBreedingFinished(slot.Breeding.Id);
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates the required ITask for this ITaskHandler
        /// </summary>
        /// <param name="param">The task parameter</param>
        /// <param name="startCount">The start value</param>
        /// <param name="startProgress">The start progress</param>
        /// <param name="target">The target</param>
        public ITask CreateTask(string taskType, string[] param, float startCount, float startProgress, float target)
        {
            // Stays null for any task type or parameter count this handler does not cover.
            ITask task = null;

            // breed needs exactly three params; param[1] is the animal type, mapped to the
            // template id that filters the breed stat.
            if (taskType.Equals(STAT_BREED) && param.Length == 3)
            {
                int gameObjectId = _factoryManager.GetFactory<AnimalFactory>().GetTemplateByType(param[1]).id;

                task = new CountingTask(target, startCount, startProgress, new StatActionProgress(_statistics, STAT_BREED, gameObjectId));
                task.AddTrigger(new StatActionTrigger(_bus, STAT_BREED));
            }
            else if (taskType.Equals("breedrace"))
            {
                // breedrace follows the breed stat without an animal filter and does not check the
                // params.
                task = new CountingTask(target, startCount, startProgress, new StatActionSetProgress(_statistics, STAT_BREED));
                task.AddTrigger(new StatActionTrigger(_bus, STAT_BREED));
            }
            else if (taskType.Equals("release") && param.Length == 3)
            {
                int gameObjectId = _factoryManager.GetFactory<AnimalFactory>().GetTemplateByType(param[1]).id;

                // release follows a released stat per animal template, with the same three-param
                // rule as breed.
                task = new CountingTask(target, startCount, startProgress, new StatActionProgress(_statistics, "released", gameObjectId));
                task.AddTrigger(new StatActionTrigger(_bus, "released"));
            }
            else if (_taskStats.ContainsKey(taskType))
            {
                // Fallback for any registered task stat, including breed with a different param
                // count, which follows a plain statistic field.
                ITaskStat taskStat = _taskStats[taskType];

                task = new CountingTask(target, startCount, startProgress, new StatisticTaskProgress(_statistics, taskStat.StatField));
                task.AddTrigger(new StatisticChangedTrigger(_bus, taskStat.StatField));
            }

            return task;
        }

        /// <summary>
        /// Creates the required ITaskAction for this ITaskHandler
        /// </summary>
        public ITaskAction CreateTaskAction(string taskType, string[] param)
        {
            // Breed and breedrace open the breeding window, release opens the shop filtered to the
            // animal's card, and every other type returns null.
            Navigate navigation = null;
            ITaskAction action = null;

            if (taskType.Equals(STAT_BREED) || taskType.Equals("breedrace"))
            {
                navigation = new Navigate(this, typeof(GalsaNia.Quatatia.Modules.Breeding.Scripts.BreedingWindow), NavigateAction.Show, WindowMode.RessourcesUsable, null, true);
            }
            else if (taskType.Equals("release") && param.Length == 3)
            {
                int cardId = _factoryManager.GetFactory<AnimalFactory>().GetTemplateByType(param[1]).card_id;

                ICard card = _cards.GetCard(cardId);

                ShopWindowAction action1 = new ShopWindowAction()
                {
                    Filter = new CardFilter(card != null ? card.type : CardType.Unknown, card != null ? card.category : 0),
                    CardId = card != null ? card.Id : 0
                };

                navigation = new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable, action1, true);
            }

            if (navigation != null)
            {
                action = new NavigateTaskAction(navigation, _bus);
            }

            return action;
        }

        /// <summary>
        /// Sets the image of ITask to this ITaskHandler
        /// </summary>
        public void CreateImageProvider(ITask iTask, string taskType, string[] param)
        {
            if (taskType.Equals(STAT_BREED))
            {
                // Looks the template up with FirstOrDefault, so an unknown animal type falls back
                // to the fodder icon rather than failing.
                VOAnimalsTemplate template = _factoryManager.GetFactory<AnimalFactory>().Templates.GetTemplates().FirstOrDefault(each => each.game_object_type == param[1]);
                if (template != null)
                {
                    iTask.IconProvider = new TaskCardImageProvider(template.card_id, _cards);
                }
                else
                {
                    iTask.IconProvider = new TaskIconImageProvider("breeding_fodder");
                }
            }
            else if (taskType.Equals("breedrace"))
            {
                iTask.IconProvider = new TaskIconImageProvider("breeding_fodder");
            }
            else if (taskType.Equals("release") && param.Length == 3)
            {
                int cardId = _factoryManager.GetFactory<AnimalFactory>().GetTemplateByType(param[1]).card_id;

                iTask.IconProvider = new TaskCardImageProvider(cardId, _cards);
            }
        }

        /// <summary>
        /// Inits the task stat.
        /// </summary>
        private void InitTaskStats()
        {
            // Keyed by TaskType, so two entries with the same type here would make ToDictionary
            // throw.
            _taskStats = new ITaskStat[]
            {
                new TaskStat(STAT_BREED, STAT_BREED),
                new TaskStat("release", "releases"),
            }.ToDictionary(each => each.TaskType);
        }

        /// <summary>
        /// Adds the stat.
        /// </summary>
        /// <param name="stat">The stat.</param>
        public void AddTaskStat(ITaskStat stat)
        {
            // The first registration of a task type wins; later ones with the same type are
            // ignored.
            if (!_taskStats.ContainsKey(stat.TaskType))
            {
                _taskStats.Add(stat.TaskType, stat);
            }
        }
    }
}
