/*
 * Registers the game's services in a ServiceManager and answers lookups against an XML
 * configuration. LoadConfig parses the raw config text into a graph serializer held in
 * _configData, and GetValue later reads child nodes from it by name. ConfigureServiceLocator
 * registers implementations, mostly as singletons, with one per-request service and a few
 * interface aliases. RegisterManifestLoaders then resolves some of those services and adds them to
 * the manifest loader under section keys, so it must run after ConfigureServiceLocator on the same
 * locator. GetValue returns null until LoadConfig has run.
 */
#region

using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Booster.Payment;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Breeding.Payment;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.CardParts.Payment;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Payment;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Payment;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Ignore;
using GalsaNia.Quatatia.Modules.Friends.Payment;
using GalsaNia.Quatatia.Modules.Influence;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Npcs;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.SystemLog;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tips;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Quatatia.Modules.Trash;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Payment;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;

#endregion

namespace GalsaNia.Quatatia.Games.ZooMobile
{
    /// <summary>
    /// Implements both the config lookup and the locator setup, so one instance can be passed to
    /// code that expects either interface.
    /// </summary>
    public class ServiceConfig : IConfig, IServiceLocatorConfig
    {
        /// <summary>
        /// Root of the parsed config; it stays null until LoadConfig runs, and GetValue checks for
        /// that on every call.
        /// </summary>
        private IGraphSerializer _configData;

        public ServiceConfig()
        {
        }

        /// <summary>
        /// Each call replaces any config loaded earlier; data is the XML text, parsed with "config"
        /// as the name handed to the serializer factory.
        /// </summary>
        public void LoadConfig(string data)
        {
            // A factory is built directly here rather than resolved from the locator, so config
            // can be loaded whether or not ConfigureServiceLocator has run.
            var serializerFactory = new XmlGraphSerializerFactory();
            _configData = serializerFactory.CreateSerializer("config", data);
        }

        /// <summary>
        /// Virtual, so a derived config can change or add registrations. Services registered under
        /// an interface must be requested through that interface, while the many classes registered
        /// under their own type must be requested by their concrete class.
        /// </summary>
        public virtual void ConfigureServiceLocator(ServiceManager locator)
        {
            // initializers
            locator.RegisterSingleton<IInitializer, ApplicationInitializer>();
            locator.RegisterSingleton<IUpdater, ApplicationUpdater>();

            locator.RegisterSingleton<IJsonConverter, JsonDotNetConverter>();
            locator.RegisterSingleton<IInstanceManager, InstanceManager>();
            locator.RegisterSingleton<PaymentService, PaymentService>();
            locator.RegisterSingleton<CardPaymentService, CardPaymentService>();
            locator.RegisterSingleton<BoosterPaymentService, BoosterPaymentService>();
            locator.RegisterSingleton<EmployeePaymentService, EmployeePaymentService>();
            locator.RegisterSingleton<BreedingPaymentService, BreedingPaymentService>();
            locator.RegisterSingleton<FriendsPaymentService, FriendsPaymentService>();
            locator.RegisterSingleton<ParkPaymentService, ParkPaymentService>();

            // services
            locator.RegisterSingleton<IRemoteServices, RemoteServices>();
            // UtilService is the one per-request registration among singletons, so callers should
            // not expect two resolutions to share its state.
            locator.RegisterPerRequest<UtilService, UtilService>();

            // events
            locator.RegisterSingleton<IMessageBus, MessageBus>();

            // resources
            locator.RegisterSingleton<IGameConstants, GameConstants>();
            locator.RegisterSingleton<ILocalization, Localization>();
            locator.RegisterSingleton<IResourceManager, ResourceManager>();
            locator.RegisterSingleton<IManifestLoader, ManifestLoader>();
            locator.RegisterSingleton<IGraphSerializerFactory, XmlGraphSerializerFactory>();
            locator.RegisterSingleton<SpriteArrayRepository, SpriteArrayRepository>();
            locator.RegisterSingleton<TextureRepository, TextureRepository>();
            locator.RegisterSingleton<SoundRepository, SoundRepository>();
            locator.RegisterSingleton<PrefabRepository, PrefabRepository>();

            // general
            locator.RegisterSingleton<IGameEntityFactory, GameEntityFactory>();
            locator.RegisterSingleton<IUserManager, UserManager>();
            // IUserLevelProvider gets no implementation type of its own; it is tied to the
            // IUserManager registration above.
            locator.RegisterAlias<IUserLevelProvider, IUserManager>();
            locator.RegisterSingleton<IRewardManager, RewardManager>();
            locator.RegisterSingleton<UserService, UserService>();
            locator.RegisterSingleton<ICardManager, CardManager>();
            locator.RegisterSingleton<CardService, CardService>();
            locator.RegisterSingleton<ParkService, ParkService>();
            locator.RegisterSingleton<IPaymentManager, PaymentManager>();
            // IBalanceProvider is tied to the IPaymentManager registration instead of naming a
            // class of its own.
            locator.RegisterAlias<IBalanceProvider, IPaymentManager>();
            locator.RegisterSingleton<IInputManager, InputManager>();
            locator.RegisterSingleton<GameComponentRepository, GameComponentRepository>();
            locator.RegisterSingleton<IJobProviderRegistry, JobProviderRegistry>();
            locator.RegisterSingleton<IInfluenceMap, ProbedInfluenceMap>();
            locator.RegisterSingleton<VisitorFactory, VisitorFactory>();
            locator.RegisterSingleton<WorkerFactory, WorkerFactory>();
            locator.RegisterSingleton<VisitorManager, VisitorManager>();
            locator.RegisterSingleton<TrashManager, TrashManager>();
            locator.RegisterSingleton<ExecutionBatchManager, ExecutionBatchManager>();
            locator.RegisterSingleton<IBackendNotificationManager, BackendNotificationManager>();
            locator.RegisterSingleton<ParkSimulator, ParkSimulator>();
            locator.RegisterSingleton<IStoryTaskManager, StoryTaskManager>();
            locator.RegisterSingleton<StoryTaskService, StoryTaskService>();
            locator.RegisterSingleton<IEmployeeManager, EmployeeManager>();
            locator.RegisterSingleton<EmployeeService, EmployeeService>();
            locator.RegisterSingleton<BoosterService, BoosterService>();
            locator.RegisterSingleton<IBoosterManager, BoosterManager>();
            locator.RegisterSingleton<ITaskFactory, TaskFactory>();
            // The class is named with its Modules.Statistics prefix, the same name as the
            // namespace that holds it.
            locator.RegisterSingleton<IStatistics, Modules.Statistics.Statistics>();
            locator.RegisterSingleton<IStatActionProvider, AnimalActionProvider>();
            locator.RegisterSingleton<IMiniTaskManager, MiniTaskManager>();
            locator.RegisterSingleton<TaskService, TaskService>();
            locator.RegisterSingleton<IFactoryManager, ZooMobileFactoryManager>();
            // ZooMobileFactoryManager declares both IInitializableFactoryManager and
            // IFactoryManager, and this alias lets the first interface resolve through the
            // second's registration.
            locator.RegisterAlias<IInitializableFactoryManager, IFactoryManager>();
            locator.RegisterSingleton<IAchievementManager, AchievementManager>();
            locator.RegisterSingleton<AchievementService, AchievementService>();
            locator.RegisterSingleton<FriendsService, FriendsService>();
            locator.RegisterSingleton<IgnoreService, IgnoreService>();
            locator.RegisterSingleton<IgnoreManager, IgnoreManager>();
            locator.RegisterSingleton<IFriendsManager, FriendsManager>();
            locator.RegisterSingleton<IBreedingManager, BreedingManager>();
            locator.RegisterSingleton<BreedingService, BreedingService>();
            locator.RegisterSingleton<IInstanceManager, InstanceManager>();
            locator.RegisterSingleton<ISoundManager, SoundManager>();
            locator.RegisterSingleton<ISettingsManager, SettingsManager>();
            locator.RegisterSingleton<SettingsService, SettingsService>();
            locator.RegisterSingleton<ITipManager, TipManager>();
            locator.RegisterSingleton<ITutorialManager, TutorialManager>();
            locator.RegisterSingleton<TutorialFactory, TutorialFactory>();
            locator.RegisterSingleton<TutorialService, TutorialService>();
            locator.RegisterSingleton<ILogManager, LogManager>();
            locator.RegisterSingleton<SystemLogService, SystemLogService>();
            locator.RegisterSingleton<ICardPartManager, CardPartManager>();
            locator.RegisterSingleton<CardPartService, CardPartService>();
            locator.RegisterSingleton<CardPartPaymentService, CardPartPaymentService>();
            // Registered under the closed generic ITradeManager<ICard>, so only that exact type
            // argument resolves to CardPartTradeManager.
            locator.RegisterSingleton<ITradeManager<ICard>, CardPartTradeManager>();
            locator.RegisterSingleton<TradeService, TradeService>();
            locator.RegisterSingleton<TradePaymentService, TradePaymentService>();
            locator.RegisterSingleton<AnimationRepository, AnimationRepository>();
            locator.RegisterSingleton<ErrorLogger, ErrorLogger>();
            locator.RegisterSingleton<ErrorLoggerService, ErrorLoggerService>();
            locator.RegisterSingleton<DragDropManager, DragDropManager>();
            locator.RegisterSingleton<GameObjectDefinitionsLoader, GameObjectDefinitionsLoader>();
            locator.RegisterSingleton<NpcManager, NpcManager>();
            locator.RegisterSingleton<NewsManager, NewsManager>();
            locator.RegisterSingleton<RatingManager, RatingManager>();
        }

        /// <summary>
        /// Every loader here comes from the locator, so ConfigureServiceLocator must already have
        /// run. Each string key is paired with the loader that IManifestLoader will use for it.
        /// </summary>
        public void RegisterManifestLoaders(ServiceManager locator)
        {
            var manifestLoader = locator.GetService<IManifestLoader>();

            // The explicit cast means the registered ResourceManager must implement IGraphLoader,
            // or this line throws InvalidCastException; the same holds for the ITipManager cast
            // below.
            manifestLoader.AddLoader("resources", (IGraphLoader)locator.GetService<IResourceManager>());
            manifestLoader.AddLoader("gameobjects", locator.GetService<GameObjectDefinitionsLoader>());
            // GameComponentLoader is not registered; a new one is built here around the shared
            // GameComponentRepository singleton.
            manifestLoader.AddLoader("gamecomponents", new GameComponentLoader(locator.GetService<GameComponentRepository>()));
            manifestLoader.AddLoader("spritesheets", locator.GetService<SpriteArrayRepository>());
            manifestLoader.AddLoader("tutorials", locator.GetService<TutorialFactory>());
            manifestLoader.AddLoader("tipps", (IGraphLoader)locator.GetService<ITipManager>());
            manifestLoader.AddLoader("animationSets", locator.GetService<AnimationRepository>());
        }

        /// <summary>
        /// Looks p up as a child of the config root and returns that node's text. Both failure
        /// paths return null but log at different levels: a warning for an unknown key, an error
        /// when LoadConfig has not run. For example, GetValue("x") before LoadConfig logs an error
        /// and returns null, so callers must handle null.
        /// </summary>
        public string GetValue(string p)
        {
            if (_configData != null)
            {
                var node = _configData.GetChildNode(p);
                if (node != null)
                {
                    return node.Text;
                }

                Logger.Log("Tried to get unknown config value: " + p, LogLevel.Warning);
                return null;
            }
            Logger.Log("_configData not loaded, yet! Trying to get Value: " + p, LogLevel.Error);
            return null;
        }
    }
}
