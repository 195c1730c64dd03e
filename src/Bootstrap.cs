/*
 * Boots the game as a Unity component. Awake loads a dev or live config text, builds the service
 * locator, registers the message queue and this object as coroutine starter, loads the full
 * manifest, and wires resource loaders and type handlers by key. Each service the locator
 * activates is configured, given the updater and queued for initialization. Start subscribes to
 * bus messages: a validated game version leads to login, and a login message creates the managers
 * and runs InitializeAll. Update drives the shared updater and, after a terminate message, waits
 * half a second before deinitializing and showing an error popup whose close handler ends the
 * restart state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using GalsaNia.BW.Game.Unity.DebugView;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Games.ZooMobile;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Trash;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;

/// <summary>
/// Implements ICoroutineStarter so services resolved from the locator can run coroutines on this
/// MonoBehaviour; BaseInit registers this instance for that interface.
/// </summary>
public class Bootstrap : MonoBehaviour, ICoroutineStarter
{
  /// <summary>
  /// Log lines shown by the on-screen console; they are queued only when the config sets
  /// debug/console to true, and OnGUI draws them.
  /// </summary>
  private readonly Queue<string> _messages = new Queue<string>();

  [Tooltip("Relese build allways connects to LIVE server")]
  [Header("-----------------------------------", order = 1)]
  [Space(10, order = 0)]
  [Header("Connect app to DEV or LIVE server", order = 2)]
  public bool connectToLive = false;

  [Tooltip("Only works in Editor")]
  [Header("-----------------------------------", order = 3)]
  [Space(10, order = 4)]
  [Header("Fake Device ID for log in other accounts", order = 6)]
  [Header("-----------------------------------", order = 5)]
  public string fakeDeviceId;

  /// <summary>
  /// Appears here only in the warning logged when a debug build continues despite an invalid
  /// version.
  /// </summary>
  public static readonly Version GameVersion = new Version(1, 0, 0);

  [Header("-----------------------------------", order = 7)]
  [Space(10, order = 7)]
  public bool LogGarbage;
  public bool LogGarbageOnce;
  /// <summary>
  /// Its AudioSource components are handed to the sound manager at the end of BaseInit, so it must
  /// be assigned before Awake runs.
  /// </summary>
  public GameObject SoundEffectSource;

  public const string ANDROID_ID = "com.example.mobile";
  public const string APPLE_ID = "YOUR_APPLE_APP_ID";

  /// <summary>
  /// Set from the config key cdn/baseurl during BaseInit.
  /// </summary>
  public static string CdnUrl;
  /// <summary>
  /// When true, OnGUI draws a button in the lower right corner that toggles the debug panel.
  /// </summary>
  public static bool DebugAccess
  {
    get;
    set;
  }

  /// <summary>
  /// Set after login initialization or on an AllInitializedMessage; PauseGame ignores focus and
  /// pause events until then.
  /// </summary>
  private bool _allInitialized;
  private AnimationRepository _animationRepository;
  /// <summary>
  /// True from the moment the error popup is shown until it is closed; while set, OnTerminateGame
  /// only logs incoming terminate messages, so one failure shows one popup.
  /// </summary>
  private bool _attemptingRestart;
  private ServiceConfig _config;
  private bool _debugConsole;
  private IMessageBus _eventBus;
  /// <summary>
  /// Countdown in seconds for the delayed error popup, with -1 meaning idle. OnTerminateGame sets
  /// it to 0.5, and Update shows the popup when it reaches zero or below.
  /// </summary>
  private float showConnectionErrorTimer = -1f;
  private ILocalization _loca;
  private IManifestLoader _manifestLoader;
  private MemoryData _memoryData;
  /// <summary>
  /// Time.time of the last welcome-back popup. Starting at -30 lets the first resume after startup
  /// pass the more-than-30-second check: at Time.time 2 the gap is 32.
  /// </summary>
  private float lastPauseNotificationTime = -30f;
  private bool _paused;
  private Vector2 _scrollPosition = Vector2.zero;
  private ServiceManager _serviceLocator;
  private IUpdater _updater;
  private WWWResourceLoader _wwwLoader;
  /// <summary>
  /// Terminate message stored for the pending popup; Update reads its error type and web error when
  /// the countdown ends.
  /// </summary>
  private TerminateGameMessage error;

  /// <summary>
  /// Satisfies ICoroutineStarter by forwarding to MonoBehaviour.StartCoroutine; the returned
  /// Coroutine handle is dropped.
  /// </summary>
  public void StartCoroutine(IEnumerator coroutine)
  {
    base.StartCoroutine(coroutine);
  }
  /// <summary>
  /// Order matters here. The config is loaded before the locator exists because the Activated
  /// handler configures services with _config, and the updater, localization and manifest loader
  /// are resolved only after ConfigureServiceLocator and RegisterManifestLoaders have run.
  /// </summary>
  protected virtual void BaseInit()
  {
    // Hooked first, so errors raised during the rest of setup reach HandleLog.
    RegisterForErrors();
    SoundManager.SetMusic();
    SoundManager.SetSound();

    // Messages logged before debug/console is read a few lines below are not queued, because
    // _debugConsole is still false at that point.
    Logger.LoggingMessage += Logger_LoggingMessage;

    // Debug builds use config_dev unless connectToLive is ticked; release builds load config.
    var config =
        Debug.isDebugBuild && !this.connectToLive
        ? Resources.Load<TextAsset>("config_dev")
        : Resources.Load<TextAsset>("config");

    _config = CreateServiceConfig();
    _config.LoadConfig(config.text);

    CdnUrl = _config.GetValue("cdn/baseurl");
    _debugConsole = _config.GetValue("debug/console") == "true";
    _serviceLocator = new ServiceManager();
    // Published as the global instance so RegisterResourceLoaders and other code can reach
    // services through ServiceLocator.Instance.
    ServiceLocator.Instance = _serviceLocator;
    // Subscribed before the GetService calls below, so services they activate pass through
    // ServiceLocator_Activated.
    _serviceLocator.Activated += ServiceLocator_Activated;

    _serviceLocator.RegisterInstance<IWebMessageQueue>("WebMessageQueue", GetComponent<UniWebMessageQueue>());
    _serviceLocator.RegisterInstance<ICoroutineStarter>(null, this);
    _config.ConfigureServiceLocator(_serviceLocator);
    _config.RegisterManifestLoaders(_serviceLocator);

    _updater = _serviceLocator.GetService<IUpdater>();
    _loca = _serviceLocator.GetService<ILocalization>();
    _manifestLoader = _serviceLocator.GetService<IManifestLoader>();

    // GetBaseManifest describes this same asset with the 'resources' loader and the 'manifest'
    // type, both of which RegisterResourceLoaders registers.
    var manifest = Resources.Load<TextAsset>("manifest_all");
    _manifestLoader.LoadManifest(manifest.text);

    // Needs _config and _manifestLoader from above: the CDN loader is configured with the config,
    // and the manifest loader also serves as the 'manifest' type handler.
    this.RegisterResourceLoaders(this._serviceLocator);

    _serviceLocator.GetService<ISoundManager>().SetAudioSource(SoundEffectSource.GetComponents<AudioSource>());
  }

  /// <summary>
  /// Resolves each manager once and drops the result, except the animation repository, which OnGUI
  /// reads. OnLoggedIn runs this before InitializeAll, so any initializable these calls activate is
  /// registered with the initializer in time.
  /// </summary>
  protected virtual void Create()
  {
    this._serviceLocator.GetService<IGameConstants>();
    this._serviceLocator.GetService<IFactoryManager>();
    this._serviceLocator.GetService<IInstanceManager>();
    this._serviceLocator.GetService<ICardManager>();
    this._serviceLocator.GetService<VisitorManager>();
    this._serviceLocator.GetService<TrashManager>();
    this._serviceLocator.GetService<IAchievementManager>();
    this._serviceLocator.GetService<IBreedingManager>();
    this._serviceLocator.GetService<IFriendsManager>();
    this._serviceLocator.GetService<ITutorialManager>();
    this._serviceLocator.GetService<IStoryTaskManager>();
    this._serviceLocator.GetService<IEmployeeManager>();
    this._serviceLocator.GetService<IStatistics>();
    this._serviceLocator.GetService<IStatActionProvider>();
    this._serviceLocator.GetService<ICardPartManager>();
    this._serviceLocator.GetService<ITradeManager<ICard>>();
    this._serviceLocator.GetService<IBoosterManager>();
    this._serviceLocator.GetService<NewsManager>();
    _animationRepository = this._serviceLocator.GetService<AnimationRepository>();
    this._serviceLocator.GetService<ParkSimulator>();
    this._serviceLocator.GetService<RatingManager>();
  }

  /// <summary>
  /// Virtual hook so a subclass can supply its own config type; BaseInit loads the config text into
  /// whatever it returns.
  /// </summary>
  protected virtual ServiceConfig CreateServiceConfig()
  {
    return new ServiceConfig();
  }

  /// <summary>
  /// Minimal manifest with one preloaded entry that points at the manifest_all resource.
  /// </summary>
  protected virtual string GetBaseManifest()
  {
    return @"<manifest><resources><resource name='manifest_all.xml' loader='resources' url='manifest_all' type='manifest' preload='true'/></resources></manifest>";
  }

  /// <summary>
  /// Repeats full forced collections until one pass frees nothing, adding up the bytes each pass
  /// freed, then converts to kilobytes with integer division. Example: passes freeing 3000 and 1000
  /// bytes, followed by a pass freeing none, give 4000 bytes, reported as 3.
  /// </summary>
  private static int CollectAllGarbageReturnsCollectedKb()
  {
    // The starting values differ so the loop always runs at least once.
    long prevMem = long.MaxValue;
    var curMem = 0L;
    long memDiff = 0;

    while (prevMem != curMem)
    {
      prevMem = GC.GetTotalMemory(false);
      GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
      // Waiting for finalizers lets objects they release be reclaimed on the next pass.
      GC.WaitForPendingFinalizers();
      curMem = GC.GetTotalMemory(true);

      memDiff += (prevMem - curMem);
    }

    return (int)(memDiff / 1024);
  }

  /// <summary>
  /// Runs BaseInit before Start, so Start can rely on the locator and its services existing.
  /// </summary>
  private void Awake()
  {
    BaseInit();

    this.StartCoroutine(this.Garbage());

    // OnGUI prints this in debug builds.
    _memoryData = new MemoryData();
  }

  /// <summary>
  /// In the editor this loops for the component's lifetime, checking the switches every five
  /// seconds; outside the editor it yields once and ends.
  /// </summary>
  private IEnumerator Garbage()
  {
    if (Application.isEditor)
    {
      // Types to report: GameEntity plus every class in the loaded assemblies that implements
      // IGameEntityModule, collected once when the coroutine starts.
      Type[] types = (new[] { typeof(GameEntity) }).Concat(
                AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany((Assembly each) => { return each.GetTypes(); })
                .Where((Type each) => each.IsClass && typeof(IGameEntityModule).IsAssignableFrom(each))).ToArray();

      while (true)
      {
        if (!this.LogGarbage && !this.LogGarbageOnce)
        {
          yield return new WaitForSeconds(5);
          continue;
        }

        var ks = CollectAllGarbageReturnsCollectedKb();

        var sb = new StringBuilder("[GC]Collected " + ks + " kBytes of Garbage");
        sb.AppendLine();

        // Each type is queried for a public static InstanceCount field; see LogInstances.
        foreach (Type each in types) sb.AppendLine(this.LogInstances(each));

        Logger.Log(sb.ToString(), LogLevel.Debug);

        // The one-shot switch is cleared after a report; LogGarbage keeps reporting until it is
        // unticked.
        this.LogGarbageOnce = false;

        yield return new WaitForSeconds(5);
      }
    }

    yield return null;
  }

  /// <summary>
  /// Acts only on errors and exceptions from the Unity log. The text before the first '[0x00000]'
  /// marker is the short error, and the full text plus a stack trace goes to the ErrorLogger; when
  /// Unity passes no stack trace, the current one is captured instead. Outside the editor each such
  /// log also publishes an UncaughtException terminate message, which OnTerminateGame turns into
  /// the restart popup.
  /// </summary>
  private void HandleLog(string log, string stackTrace, LogType type)
  {
    if (type == LogType.Error || type == LogType.Exception)
    {
      try
      {
        string[] splitLog = log.Split(new string[] { "[0x00000]" }, StringSplitOptions.None);
        string error = splitLog[0];

        _serviceLocator.GetService<ErrorLogger>().LogError(type, error, log + " " + (string.IsNullOrEmpty(stackTrace) ? new System.Diagnostics.StackTrace().ToString() : stackTrace) + "\n\n");

        if (!Application.isEditor)
        {
          _eventBus.Publish(new TerminateGameMessage(this, TerminateError.UncaughtException, new WebError { message = log }));
        }
      }
      catch (Exception e)
      {
        // Logged as a warning, so it does not re-enter the error branch of this callback; failures
        // here include the locator or bus not existing yet during early setup.
        Debug.LogWarning(e.InnerException + " | " + e.StackTrace);
      }
    }
  }

  private void Logger_LoggingMessage(object sender, LogEventArgs e)
  {
    if (!this._debugConsole)
    {
      return;
    }

    this._messages.Enqueue(e.message);
  }

  private void Login()
  {
    _serviceLocator.GetService<IUserManager>().Login(fakeDeviceId);
  }

  /// <summary>
  /// Reads a public static field named InstanceCount by reflection, e.g. "Instances of GameEntity:
  /// 12"; a type without one throws MissingFieldException and gets the fallback line.
  /// </summary>
  private string LogInstances(Type type)
  {
    try
    {
      return string.Format("Instances of {0}: {1}", type.Name, type.InvokeMember("InstanceCount", BindingFlags.Public | BindingFlags.Static | BindingFlags.GetField, null, null, null));
    }
    catch (MissingFieldException)
    {
      return string.Format("Instances of {0} cannot be determined", type.Name);
    }
  }

  private void OnAllInitialized(AllInitializedMessage msg)
  {
    _allInitialized = true;
  }

  /// <summary>
  /// Losing focus counts as a pause and regaining it as a resume; when focus and pause callbacks
  /// report the same change, PauseGame acts on the first and drops the repeat.
  /// </summary>
  private void OnApplicationFocus(bool focused)
  {
    this.PauseGame(!focused);
  }

  private void OnApplicationPause(bool pause)
  {
    this.PauseGame(pause);
  }

  /// <summary>
  /// A valid version logs in, and a debug build also logs in with an invalid version after a
  /// warning. A release build with an invalid version shows a popup instead and does not log in.
  /// </summary>
  private void OnGameVersionValidated(GameVersionValidatedMessage msg)
  {
    if (msg.VersionValid || Debug.isDebugBuild)
    {
      if (!msg.VersionValid)
      {
        Debug.LogWarning("Wrong Game Version: " + GameVersion);
      }

      Login();
    }
    else
    {
      _eventBus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(InvalidGameVersionNotification),
          new NotificationButton[] { new NotificationButton(_loca.GetString("popup_invalid_game_version_btn_label")) },
          new ErrorNotificationData() { Content = _loca.GetString("popup_invalid_game_version_content"), Title = _loca.GetString("general_error") })));
    }
  }

  /// <summary>
  /// The loading box grows 15 pixels per active process: with 3 processes it is 20 + 4 * 15 = 80
  /// pixels high. _wwwLoader is assigned in RegisterResourceLoaders during Awake.
  /// </summary>
  private void OnGUI()
  {
    if (_wwwLoader.Loading && Debug.isDebugBuild && _animationRepository != null)
    {
      string debug = "AnimationMemory: " + _animationRepository.AvailableMemory + "\r\n" + _wwwLoader.LoadingMessage;
      GUI.Box(new Rect(10, 50, 400, 20 + (this._wwwLoader.ProcessCount + 1) * 15), debug);
    }

    if (Debug.isDebugBuild)
    {
      _memoryData.Print();
    }

    if (this._debugConsole)
    {
      // The console is 250 pixels high, starts 300 pixels above the bottom edge and spans the
      // screen width minus 10-pixel margins.
      GUILayout.BeginArea(new Rect(10, Screen.height - 300, Screen.width - 20, 250));
      this._scrollPosition = GUILayout.BeginScrollView(this._scrollPosition);
      GUILayout.BeginVertical();

      foreach (string message in this._messages)
      {
        GUILayout.Label(message);
      }

      GUILayout.EndVertical();
      GUILayout.EndScrollView();
      GUILayout.EndArea();
    }

    if (Bootstrap.DebugAccess)
    {
      // A 100 by 50 area, 5 pixels in from the bottom right corner.
      GUILayout.BeginArea(new Rect(Screen.width - 105, Screen.height - 55, 100, 50));
      if (GUILayout.Button("DebugPanel", GUILayout.Width(100), GUILayout.Height(50)))
      {
        DebugPanel.Instance.ToggleActive();
      }
      GUILayout.EndArea();
    }
  }

  /// <summary>
  /// Managers are created only after login, so services activated in Create are registered with the
  /// initializer before InitializeAll runs.
  /// </summary>
  private void OnLoggedIn(UserMessage message)
  {
    Create();

    _serviceLocator.GetService<IInitializer>().InitializeAll();
    _allInitialized = true;
  }

  /// <summary>
  /// Close handler of the error popup. It resets the error count, reloads localization and clears
  /// _attemptingRestart, so a later terminate message can start a new countdown.
  /// </summary>
  private void OnTerminate(INotification notification)
  {
    // Garbage Collect to make sure there is enough memory free for a new animation repo load etc.
    System.GC.Collect();

    _serviceLocator.GetService<ErrorLogger>().ResetErrorCount();
    _serviceLocator.GetService<ILocalization>().LoadLoca();

    _attemptingRestart = false;
  }

  /// <summary>
  /// While a restart is in progress, the message is only logged. A second message that arrives
  /// during the half-second countdown replaces the stored one and restarts the timer at 0.5.
  /// </summary>
  private void OnTerminateGame(TerminateGameMessage message)
  {
    Debug.LogWarning("OnTerminate   " + message.Error.message);

    if (!_attemptingRestart)
    {
      error = message;
      showConnectionErrorTimer = 0.5f;
    }
  }

  /// <summary>
  /// Sets the time scale to 0 while paused and back to 1 on resume, and publishes paused or resumed
  /// messages once the bus exists. On resume, a welcome-back popup appears at most once per 30
  /// seconds and names the user only if the username is validated.
  /// </summary>
  private void PauseGame(bool pause)
  {
    Logger.Log("[Game:b]APP PAUSE STATE = " + pause, LogLevel.Debug);

    // Repeated states are dropped, and nothing happens before initialization completes; _eventBus
    // may still be null before Start, hence the checks below.
    if (_paused == pause || !this._allInitialized)
    {
      return;
    }

    this._paused = pause;

    if (!pause)
    {
      Time.timeScale = 1;
      if (this._eventBus != null)
      {
        // Example: a resume at Time.time 100 after a popup at 60 shows it (gap 40), while a resume
        // at 80 does not (gap 20).
        if (Time.time - lastPauseNotificationTime > 30f)
        {
          lastPauseNotificationTime = Time.time;
          if (this._serviceLocator.GetService<ISettingsManager>().Settings.UsernameValidated)
          {
            this._eventBus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("popup_welcome_back_content_specific", "userName", this._serviceLocator.GetService<IUserManager>().User.Username), Loca.Get("popup_welcome_back_title"), "success"));
          }
          else
          {
            this._eventBus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("popup_welcome_back_content_generic"), Loca.Get("popup_welcome_back_title"), "success"));
          }
        }
        this._eventBus.Publish(new GameResumedMessage(this));
      }
    }
    else
    {
      Time.timeScale = 0;
      if (this._eventBus != null)
      {
        this._eventBus.Publish(new GamePausedMessage(this));
      }
    }
  }

  private void RegisterForErrors()
  {
    Application.RegisterLogCallback(HandleLog);
  }

  /// <summary>
  /// Maps loader keys used by manifest entries ('resources', 'allresources', 'cdn') to components
  /// on this object, and type keys to handlers backed by repositories from the locator. The
  /// manifest loader is cast to IResourceTypeHandler, so the cast throws if the registered
  /// implementation lacks that interface.
  /// </summary>
  private void RegisterResourceLoaders(IServiceLocator locator)
  {
    var resourceManager = locator.GetService<IResourceManager>();

    _wwwLoader = GetComponent<WWWResourceLoader>();
    // _wwwLoader is also kept for OnGUI's loading display.
    _wwwLoader.Configure(_config);

    resourceManager.AddResourceLoader("resources", GetComponent<ResourcesResourceLoader>());
    resourceManager.AddResourceLoader("allresources", GetComponent<AllResourcesResourceLoader>());
    resourceManager.AddResourceLoader("cdn", _wwwLoader);

    resourceManager.AddResourceTypeHandler("sound", new SoundResourceTypeHandler(ServiceLocator.Instance.GetService<SoundRepository>()));
    resourceManager.AddResourceTypeHandler("texture", new TextureTypeHandler(ServiceLocator.Instance.GetService<TextureRepository>()));
    resourceManager.AddResourceTypeHandler("sprite", new SpriteTypeHandler(ServiceLocator.Instance.GetService<SpriteArrayRepository>()));
    resourceManager.AddResourceTypeHandler("sprites", new SpritesTypeHandler(ServiceLocator.Instance.GetService<SpriteArrayRepository>()));
    resourceManager.AddResourceTypeHandler("spritesheet", new SpritesheetTypeHandler(ServiceLocator.Instance.GetService<SpriteArrayRepository>()));
    resourceManager.AddResourceTypeHandler("manifest", (IResourceTypeHandler)_manifestLoader);
    resourceManager.AddResourceTypeHandler("prefab", new PrefabTypeHandler(ServiceLocator.Instance.GetService<PrefabRepository>()));
    resourceManager.AddResourceTypeHandler("multispriteSpritesheet", new MultispriteSpritesheetTypeHandler(ServiceLocator.Instance.GetService<SpriteArrayRepository>()));
    resourceManager.AddResourceTypeHandler("placeholderSpritesheet", new PlaceholderSpritesheetTypeHandler(ServiceLocator.Instance.GetService<SpriteArrayRepository>()));
    resourceManager.AddResourceTypeHandler("textureAtlas", locator.GetService<AnimationRepository>());
  }

  /// <summary>
  /// Called for each service the locator activates. A service can implement any combination of the
  /// three interfaces and gets each matching treatment: configuration with _config, the shared
  /// updater, and registration with the initializer with argument 0.
  /// </summary>
  private void ServiceLocator_Activated(object obj)
  {
    var configurable = obj as IConfigurable;
    var updatable = obj as IUpdatable;
    var initializiable = obj as IInitializable;

    if (configurable != null)
    {
      configurable.Configure(_config);
    }

    if (updatable != null)
    {
      updatable.SetUpdater(_serviceLocator.GetService<IUpdater>());
    }

    if (initializiable != null)
    {
      _serviceLocator.GetService<IInitializer>().RegisterInitializable(initializiable, 0);
    }
  }

  /// <summary>
  /// Caps the frame rate at 30 and resolves the bus, which stays null until here. From then on,
  /// version validation, login, initialization and terminate handling run through these
  /// subscriptions.
  /// </summary>
  private void Start()
  {
    Application.targetFrameRate = 30;

    _eventBus = _serviceLocator.GetService<IMessageBus>();
    _eventBus.Subscribe<UserMessage>(OnLoggedIn);
    _eventBus.Subscribe<TerminateGameMessage>(OnTerminateGame);
    _eventBus.Subscribe<AllInitializedMessage>(OnAllInitialized);
    _eventBus.Subscribe<GameVersionValidatedMessage>(this.OnGameVersionValidated);

    _serviceLocator.GetService<ILocalization>().LoadLoca();
  }

  void Update()
  {
    // Editor only: releasing A logs a test error, which goes through HandleLog.
    if (Application.isEditor && Input.GetKeyUp(KeyCode.A))
    {
      Debug.LogError("TestError");
    }
    var dt = Time.deltaTime;

    if (_updater != null)
    {
      _updater.Update(dt);
    }

    // Decremented by frame time; starting from 0.5 seconds at 30 frames per second, it fires after
    // about 15 frames.
    if (showConnectionErrorTimer > 0)
    {
      showConnectionErrorTimer -= Time.deltaTime;

      if (showConnectionErrorTimer <= 0)
      {
        Logger.Log("Deinitialize", LogLevel.Debug);
        string errorText;
        string title;

        // Both communication errors share the timeout text, and every other error uses the
        // restart-failed text. Each string falls back to built-in English when the localization
        // lacks the key.
        switch (this.error.ErrorType)
        {
          case TerminateError.CriticalCommunicationTimeout:
            errorText = (this._loca.HasKey("error_communication_timeout") ?
            this._loca.GetString("error_communication_timeout") :
                                 "Connection timeout.\nPlease check your internet connection.");
            title = _loca.HasKey("communication_error") ? _loca.GetString("communication_error") : "Connection Error";
            break;
          case TerminateError.CriticalCommunicationFault:
            errorText = _loca.HasKey("error_communication_timeout") ? _loca.GetString("error_communication_timeout") : "Connection timeout.\nPlease check your internet connection.";
            title = _loca.HasKey("communication_error") ? _loca.GetString("communication_error") : "Connection Error";
            break;
          default:
            errorText = (this._loca.HasKey("popup_error_attempting_restart_failed") && this._loca.HasKey("error_main_global_error_text")
                ? this._loca.GetString("popup_error_attempting_restart_failed") + "\n\n" + this._loca.GetString("error_main_global_error_text")
                : "Restart failed.\n\nPlease try again.");
            title = _loca.HasKey("general_error") ? _loca.GetString("general_error") : "Error";
            break;
        }

        // Codes -1 and -2 replace the text with the duplicate-login or no-longer-logged-in
        // message; debug builds append the raw error message.
        if (error.Error != null)
        {
          if (error.Error.code == -1)
          {
            errorText = _loca.GetString("error_duplicate_login");
          }
          else if (error.Error.code == -2)
          {
            errorText = _loca.GetString("error_no_longer_logged_in");
          }

          if (error.Error.message != null && Debug.isDebugBuild)
            errorText += "\n\n" + error.Error.message;
        }

        // Set before publishing, so terminate messages raised during deinitialization are only
        // logged until OnTerminate clears the flag.
        _attemptingRestart = true;

        _eventBus.Publish(new DeInitializeApplicationMessage(this));
        _eventBus.Publish(new ShowLoadingScreenMessage(string.Empty, this));
        _eventBus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(ErrorNotification), new NotificationButton[]{}, new ErrorNotificationData()
        {
          Content = errorText,
          Title = title,
          OnClose = OnTerminate,
          ShowInForeignPark = true
        })));
      }
    }
  }
}
