/*
 * Holds one zoo animal's server-backed food, fun and care levels and serves them to the
 * simulation, context menu, jobs, friend tasks and removal checks. Each simulation tick lowers the
 * three needs by template rates scaled by a park modifier, shows a pin for any need at zero, and
 * publishes a mood change when the average need moves into another band. Handling a need from a
 * pin, a menu button or a job refills it to 100, hides its pin, queues a batched server action and
 * shows XP effects. Enclosure objects with a matching bonus add extra XP effects. The
 * EnclosureEntity setter keeps enclosure membership in step with the enclosure's container module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Moods;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using Galsania.Quatatia.WebServices.DataTransfer;
namespace GalsaNia.Quatatia.Park
{
  public class AnimalDataProvider : ParkObjectDataProvider<VOAnimalsTemplate, VOAnimal>, IDisposable, ICanCancelEntityRemoval,
                                    IContextMenuGenderProvider, IContextMenuSmileyProvider, IContextMenuSpecialButtonProvider, IFriendJobProvider, IJobProvider,
                                    IContextMenuButtonProvider, IEnclosureObjectModule, ISimulationListener, IPinActionHandler
  {
    /// <summary>
    /// Need keys used by MayHandleNeed and HandleNeed; MayHandleNeed rejects any other string, so
    /// HandleNeed ignores it.
    /// </summary>
    public const  string NEED_FOOD      = "food";
    public const  string NEED_FUN       = "fun";
    public const  string NEED_CARE      = "care";
    /// <summary>
    /// Statistic keys that the constructor registers as task stats and that ActionDone raises by
    /// the animal count the server reports.
    /// </summary>
    private const string STAT_CLEAN     = "animals_cleaned";
    private const string STAT_ENTERTAIN = "animals_entertained";
    private const string STAT_FEED      = "animals_fed";

    /// <summary>
    /// The enclosure this animal sits in, or null. Change it only through EnclosureEntity so
    /// registration with the container stays paired.
    /// </summary>
    private GameEntity _enclosureEntity;
    private IGameConstants _gameConstants;
    private IMessageBus _messageBus;
    private IStatistics _statistics;
    /// <summary>
    /// Gender reported by Gender, and shown by the renderer, until data carries one from the
    /// server.
    /// </summary>
    private AnimalGender _tempGender;

    /// <summary>
    /// Raised on each construction and lowered in the finalizer.
    /// </summary>
    public static int InstanceCount;

    /// <summary>
    /// Sets the server action names the base provider uses, registers the task stats, derives the
    /// default sound and shows pins for needs that are already empty.
    /// </summary>
    public AnimalDataProvider(GameEntity owner, VOAnimalsTemplate template, VOAnimal animal, ExecutionBatchManager executionBatchManager) :
      base(owner, template, animal, GameEntityTypeZoo.ANIMALS, executionBatchManager)
    {
      removalAction = "removeAnimal";
      updateAction = "updateAnimal";
      createAction = "createAnimal";

      _statistics = ServiceLocator.Instance.GetService<IStatistics>();
      _gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();
      _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();

      // The three task stats are added again on every construction, so this runs once per animal.
      var stats = ServiceLocator.Instance.GetService<IStatistics>();
      stats.AddTaskStat(new TaskStat("clean", STAT_CLEAN));
      stats.AddTaskStat(new TaskStat("entertain", STAT_ENTERTAIN));
      stats.AddTaskStat(new TaskStat("feed", STAT_FEED));

      InstanceCount++;

      // Example: type "lion_baby" gives "lion_baby_sound", then "lion_sound". Only the "_baby"
      // substring is removed, so a name containing "baby" without the underscore keeps it.
      _defaultSound = template.game_object_type + "_sound";
      if (_defaultSound.Contains("baby"))
      {
        _defaultSound = _defaultSound.Replace("_baby", string.Empty);
      }

      // Pins appear only for entities the server already knows. AdvanceSimulation repeats the same
      // checks after each decay.
      if (IsServerKnown && Owner.HasModule(typeof (PinModule)))
      {
        if (data.current_food <= 0)
        {
          Owner.GetModule<PinModule>().ShowPin("feed", 1);
        }
        if (data.current_fun <= 0)
        {
          Owner.GetModule<PinModule>().ShowPin("occupy", 2);
        }
        if (data.current_care <= 0)
        {
          Owner.GetModule<PinModule>().ShowPin("clean", 3);
        }
      }
    }

    bool IContextMenuGenderProvider.IsBaby()
    {
      return IsBaby;
    }

    /// <summary>
    /// Creation also sends the gender and the enclosure id. The enclosure id is null when the
    /// animal is in no enclosure.
    /// </summary>
    protected override void AddCreationData(Dictionary<string, object> list)
    {
      base.AddCreationData(list);
      list.Add("gender", Gender.TypeString);
      list.Add("enclosure_id", _enclosureEntity == null ? (int?)null : _enclosureEntity.GetModule<EnclosureDataProvider>().Id);
    }

    /// <summary>
    /// Updates resend the enclosure id so moving into, between or out of enclosures reaches the
    /// server.
    /// </summary>
    protected override void AddUpdateData(Dictionary<string, object> list)
    {
      base.AddUpdateData(list);
      list.Add("enclosure_id", _enclosureEntity == null ? (int?)null : _enclosureEntity.GetModule<EnclosureDataProvider>().Id);
    }

    #region ISimulationListener

    /// <summary>
    /// Example: current_food 30, need_food 5 and modifier 2 give 20. Each need is clamped at 0. The
    /// mood is read before and after so handleMoodChange can compare the two.
    /// </summary>
    public void AdvanceSimulation(ParkState state)
    {
      var oldMood = GetMood();
      // calculate the need
      data.current_food = Math.Max(0, data.current_food - template.need_food * state.ParkStateData.animal_need_modifier);
      data.current_fun = Math.Max(0, data.current_fun - template.need_fun * state.ParkStateData.animal_need_modifier);
      data.current_care = Math.Max(0, data.current_care - template.need_care * state.ParkStateData.animal_need_modifier);

      // A pin is shown again on every tick while its need stays at zero, not only when the need
      // first reaches zero.
      if (IsServerKnown && Owner.HasModule(typeof (PinModule)))
      {
        if (data.current_food <= 0)
        {
          Owner.GetModule<PinModule>().ShowPin("feed", 1);
        }
        if (data.current_fun <= 0)
        {
          Owner.GetModule<PinModule>().ShowPin("occupy", 2);
        }
        if (data.current_care <= 0)
        {
          Owner.GetModule<PinModule>().ShowPin("clean", 3);
        }
      }
      
      handleMoodChange(oldMood, GetMood());
    }

    /// <summary>
    /// Bands over AverageNeed (0 to 1): above 0.75 very happy, above 0.5 happy, above 0.25 neutral,
    /// otherwise sad. A value exactly on a boundary falls into the lower band, so 0.5 is neutral.
    /// </summary>
    public Happyness GetMood()
    {
      var avg = AverageNeed;
      if (avg > 0.75)
      {
        return Happyness.VERY_HAPPY;
      }
      if (avg > 0.5)
      {
        return Happyness.HAPPY;
      }
      if (avg > 0.25)
      {
        return Happyness.NEUTRAL;
      }

      return Happyness.SAD;
    }

    /// <summary>
    /// Publishes only when the band differs, and includes the animal's current cell.
    /// </summary>
    private void handleMoodChange(Happyness oldMood, Happyness newMood)
    {
      if (oldMood != newMood)
      {
        _messageBus.Publish(new MoodChanged(this, oldMood, newMood, Owner.Spatial.Cell));
      }
    }

    /// <summary>
    /// Maps each pin name to a need and the kind of enclosure object it uses: "clean" looks up a
    /// "drinking" object and "occupy" a "toy". Any other name does nothing.
    /// </summary>
    public void CommitPinAction(string pinName)
    {
      if (pinName == "feed")
      {
        HandleNeed(NEED_FOOD, FindEnclosureObjectId("feeding"));
      }
      else if (pinName == "clean")
      {
        HandleNeed(NEED_CARE, FindEnclosureObjectId("drinking"));
      }
      else if (pinName == "occupy")
      {
        HandleNeed(NEED_FUN, FindEnclosureObjectId("toy"));
      }
    }

    /// <summary>
    /// A negative threshold means the "animal_need_threshold" constant is used. A need can be
    /// handled when it is at or below the threshold. Unknown need names return false.
    /// </summary>
    public bool MayHandleNeed(string need, float threshold = -1)
    {
      if (threshold < 0)
      {
        threshold = _gameConstants.GetNumber("animal_need_threshold");
      }

      switch (need)
      {
        case NEED_CARE:
          return data.current_care <= threshold;

        case NEED_FOOD:
          return data.current_food <= threshold;

        case NEED_FUN:
          return data.current_fun <= threshold;

        default:
          return false;
      }
    }

    /// <summary>
    /// Refills the need, hides its pin, queues the server action, plays the sound and shows XP.
    /// Example: need_xp 2 and current_food 40 give need_change 60 and xp 120. With factor 0.5 the
    /// effect shows ceil(60) = 60.
    /// </summary>
    public void HandleNeed(string need, int enclosureObjectId)
    {
      if (!MayHandleNeed(need))
      {
        return;
      }

      // An unknown need already returned through MayHandleNeed, so one of the cases below always
      // matches.
      var actionName = string.Empty;
      var pinName = string.Empty;
      float need_change = 0;
      switch (need)
      {
        case NEED_CARE:
          {
            actionName = "handleManyAnimalCare";
            // need_change is taken before the refill, so it is the amount actually restored and
            // drives the XP.
            need_change = 100 - data.current_care;
            data.current_care = 100;
            pinName = "clean";
            break;
          }
        case NEED_FOOD:
          {
            actionName = "handleManyAnimalFood";
            need_change = 100 - data.current_food;
            data.current_food = 100;
            pinName = "feed";
            break;
          }
        case NEED_FUN:
          {
            actionName = "handleManyAnimalFun";
            need_change = 100 - data.current_fun;
            data.current_fun = 100;
            pinName = "occupy";

            break;
          }
      }
      // Hides the pin that matches the need, using the animal pin effect.
      if (Owner.HasModule<PinModule>())
      {
        Owner.GetModule<PinModule>()
             .HidePin(pinName, new EffectConfig
                                 {
                                   EffectType = EffectType.AnimalPinEffect
                                 });
      }
      var attributes = new Dictionary<string, object>();
      attributes.Add("enclosure_object_id", enclosureObjectId);
      // The action goes onto the lazy batch instead of being sent at once. ActionDone later gets
      // the result and counts the animals the server reports.
      _executionBatchManager.LazyBatch.AddEntityToMultiBatchAction(this, actionName, data.id, attributes);

      PlaySound();

      float xp = Template.need_xp * need_change;
      var xpFactor = ServiceLocator.Instance.GetService<IGameConstants>().GetNumber("xp_animal_need_faktor");

      // The XP amount is rounded up, so any positive product shows at least 1.
      _messageBus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect)
                          {
                            Amount = (int)Math.Ceiling(xp * xpFactor),
                            GameCell = Owner.GetModule<PinModule>().GetPinCell(),
                          });
      // Bonus effects need an enclosure. Without one, only the base XP effect above is shown.
      if (EnclosureEntity == null)
      {
        return;
      }
      // Collects every EnclosureObjectDataProvider on every unit in the enclosure. Each one with a
      // positive bonus for this need adds one effect at its own cell.
      IEnumerable<EnclosureObjectDataProvider> modules = EnclosureEntity.GetModule<EnclosureContainerModule>()
                                                                        .ContainedUnits.SelectMany(
                                                                          (GameEntity each) => each.GetModules<EnclosureObjectDataProvider>());
      foreach (EnclosureObjectDataProvider provider in modules)
      {
        // The bonus is divided by 100, so it acts as a percentage of the base XP. Example: xp 120,
        // factor 0.5 and bonus 25 show ceil(15) = 15.
        const float allWeather = 100;

        int bonus = 0;
        if (need == NEED_CARE)
        {
          bonus = provider.Template.bonus_care;
        }
        if (need == NEED_FOOD)
        {
          bonus = provider.Template.bonus_food;
        }
        if (need == NEED_FUN)
        {
          bonus = provider.Template.bonus_fun;
        }

        if (bonus > 0)
        {
          _messageBus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect)
                              {
                                Amount = (int)Math.Ceiling(xp * xpFactor * bonus / allWeather),
                                GameCell = provider.Owner.Spatial.Cell,
                              });
        }
      }
    }

    /// <summary>
    /// Returns the id of the first contained unit whose enclosure object type matches. Returns -1
    /// when there is no enclosure or no match. HandleNeed sends the value as enclosure_object_id.
    /// </summary>
    private int FindEnclosureObjectId(string type)
    {
      if (_enclosureEntity == null)
      {
        return -1;
      }
      var containerModule = _enclosureEntity.GetModule<EnclosureContainerModule>();

      GameEntity result = containerModule.ContainedUnits.FirstOrDefault((GameEntity each) =>
                                                                          each.HasModule<EnclosureObjectDataProvider>() &&
                                                                          each.GetModule<EnclosureObjectDataProvider>().EnclosureObjectType == type);
      return result == null ? -1 : result.GetModule<EnclosureObjectDataProvider>().Id;
    }

    public void UpdateSimulation() {}

    #endregion

    /// <summary>
    /// Each batched need action reports the animals it covered, and the matching statistic rises by
    /// that count.
    /// </summary>
    public override void ActionDone(ExecutionBatchResult result)
    {
      base.ActionDone(result);

      if (result.action == "handleManyAnimalCare")
      {
        _statistics.IncrementStat(STAT_CLEAN, result.objects["animals"].Count());
      }
      if (result.action == "handleManyAnimalFood")
      {
        _statistics.IncrementStat(STAT_FEED, result.objects["animals"].Count());
      }
      if (result.action == "handleManyAnimalFun")
      {
        _statistics.IncrementStat(STAT_ENTERTAIN, result.objects["animals"].Count());
      }
    }

    #region -- Properties -------

    public uint AllowedEnclosureTypes
    {
      get
      {
        return template.allowed_enclosure_types;
      }
    }

    public int MaxRoommates
    {
      get
      {
        return template.max_roommates;
      }
    }

    public int RequiredSpace
    {
      get
      {
        return template.required_space;
      }
    }

    public int AnimalID
    {
      get
      {
        return template.animal_id;
      }
    }

    public int? ParentID
    {
      get
      {
        return template.parent_id;
      }
    }

    /// <summary>
    /// The parent id must be present and positive; a 0 counts as no parent. IsBaby is defined as
    /// exactly this.
    /// </summary>
    public bool HasParent
    {
      get
      {
        return ParentID.HasValue && ParentID.Value > 0;
      }
    }

    public bool IsBaby
    {
      get
      {
        return HasParent;
      }
    }

    public string SpeciesType
    {
      get
      {
        if (IsBaby)
        {
          // Removes a trailing "_baby", or otherwise the last four characters on the assumption
          // that a baby type ends in "baby"; a shorter name throws.
          var type = template.game_object_type;
          return type.Substring(0, type.Length - (type.EndsWith("_baby") ? "_baby".Length : "baby".Length));
        }
        return template.game_object_type;
      }
    }

    public int Popularity
    {
      get
      {
        return template.popularity;
      }
    }

    /// <summary>
    /// Uses the same bands as GetMood: 2 for very happy, 1 for happy, 0.5 for neutral, 0.1 for sad.
    /// </summary>
    public float CurrentMoodFactor
    {
      get
      {
        var avg = AverageNeed;
        if (avg > 0.75f)
        {
          return 2.0f;
        }
        if (avg > 0.5f)
        {
          return 1.0f;
        }
        if (avg > 0.25f)
        {
          return 0.5f;
        }
        return 0.1f;
      }
    }

    /// <summary>
    /// Each need stays between 0 and 100 (clamped at 0 on decay, refilled to 100), so the sum over
    /// 300 lies in 0 to 1. Example: 100, 50 and 0 give 0.5.
    /// </summary>
    public float AverageNeed
    {
      get
      {
        return (data.current_care + data.current_food + data.current_fun) / 300.0f;
      }
    }

    /// <summary>
    /// The server's gender wins; the temporary gender fills in until one exists.
    /// </summary>
    public AnimalGender Gender
    {
      get
      {
        if (data.Gender != null)
        {
          return data.Gender;
        }
        return _tempGender;
      }
    }

    /// <summary>
    /// The renderer state changes only while data has no gender. Any value other than FEMALE is
    /// drawn as "male".
    /// </summary>
    public void SetTempGender(AnimalGender gender)
    {
      _tempGender = gender;
      if (data.Gender == null)
      {
        GetEntity().Renderer.State = gender == AnimalGender.FEMALE ? "female" : "male";
      }
    }

    public float BreedingProb
    {
      get
      {
        return template.breeding_prob;
      }
    }

    public int BreedingDuration
    {
      get
      {
        return template.breeding_duration;
      }
    }

    #endregion

    #region IJobProvider Members

    /// <summary>
    /// Returns the unit step from directionFrom toward the nearest occupied cell. Example: nearest
    /// (5,2) seen from (3,2) gives (1,0). If the two cells are the same, the result is (0,0).
    /// </summary>
    public Cell GetJobDirection(Cell directionFrom)
    {
      Cell closestCell = Owner.Spatial.OccupiedCells.GetClosest(directionFrom);

      int diffx = closestCell.X - directionFrom.X;
      int diffy = closestCell.Y - directionFrom.Y;

      if (diffx != 0)
      {
        diffx = diffx < 0 ? -1 : 1;
      }
      if (diffy != 0)
      {
        diffy = diffy < 0 ? -1 : 1;
      }
      return Cell.GetCell(diffx, diffy);
    }

    /// <summary>
    /// Only AnimalKeeping jobs count, and only when a need is fully empty. That is stricter than
    /// the threshold test in MayHandleNeed.
    /// </summary>
    public bool HasJob(JobType jobType)
    {
      if (Owner == null || jobType != JobType.AnimalKeeping)
      {
        return false;
      }

      return  data.current_food <= 0.0 || data.current_fun <= 0.0 || data.current_care <= 0.0;
    }

    /// <summary>
    /// Handles at most one need per call, checking food, then fun, then care.
    /// </summary>
    public void DoJob(JobType jobType)
    {
      if (jobType == JobType.AnimalKeeping)
      {
        if (data.current_food <= 0.0)
        {
          CommitPinAction("feed");
        }
        else if (data.current_fun <= 0.0)
        {
          CommitPinAction("occupy");
        }
        else if (data.current_care <= 0.0)
        {
          CommitPinAction("clean");
        }
      }
    }

    #endregion

    #region Manage the Enclosure

    /// <summary>
    /// Setting the same value returns early, so nothing is registered twice. Otherwise the old
    /// container is unregistered, then the field and data.enclosure_instance_id are set, and then
    /// the new container is registered.
    /// </summary>
    public GameEntity EnclosureEntity
    {
      get
      {
        return _enclosureEntity;
      }
      set
      {
        if (_enclosureEntity == value)
        {
          return;
        }

        if (_enclosureEntity != null)
        {
          var entity = _enclosureEntity;
          // The field is cleared before the old container is told, so during
          // UnregisterContainedEntity this animal already reports no enclosure.
          _enclosureEntity = null;

          EnclosureContainerModule containerModule = entity.GetModule<EnclosureContainerModule>();
          if (containerModule != null)
          {
            containerModule.UnregisterContainedEntity(Owner);
          }
        }

        _enclosureEntity = value;
        data.enclosure_instance_id = value == null ? (int?)null : _enclosureEntity.GetModule<EnclosureDataProvider>().Id;

        if (_enclosureEntity != null)
        {
          _enclosureEntity.GetModule<EnclosureContainerModule>().RegisterContainedEntity(Owner);
        }
      }
    }
    
    #endregion

    #region IFriendJobProvider

    /// <summary>
    /// Offers one friend task for each pin name. Clicking a task plays the animal's sound.
    /// </summary>
    public IEnumerable<FriendTask> GetPotentialFriendJobs()
    {
      return new[] { "clean", "feed", "occupy" }
             .Select(each => new FriendTask(each, Owner, _messageBus, 
                                            new EffectConfig{EffectType = EffectType.AnimalPinEffect},
                                            new FriendTask.OnClickDelegate(PlaySound)));
    }

    #endregion

    #region IContextMenuButtonProvider

    /// <summary>
    /// Each button is enabled through MayHandleNeed with the default threshold and shows its need
    /// level as a 0 to 1 fraction.
    /// </summary>
    public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
    {
      yield return new ContextMenuButtonConfig(string.Empty,
                                               "säubern_n",
                                               OnCare,
                                               MayHandleNeed(NEED_CARE, -1),
                                               Loca.Get("tt_context_menu_animal_care"),
                                               false,
                                               data.current_care / 100.0f);
      yield return new ContextMenuButtonConfig(string.Empty,
                                               "füttern_n",
                                               OnFeed,
                                               MayHandleNeed(NEED_FOOD, -1),
                                               Loca.Get("tt_context_menu_animal_food"),
                                               false,
                                               data.current_food / 100.0f);
      yield return new ContextMenuButtonConfig(string.Empty,
                                               "spielen_n",
                                               OnEntertain,
                                               MayHandleNeed(NEED_FUN, -1),
                                               Loca.Get("tt_context_menu_animal_entertain"),
                                               false,
                                               data.current_fun / 100.0f);
    }

    /// <summary>
    /// Remove is enabled when no breeding runs, or when other adults of both genders remain. Its
    /// tooltip key gains "_disabled_breeding" when breeding runs and a gender is missing, otherwise
    /// "_disabled_baby" when the animal has a BabyModule. Example: breeding running with only a
    /// male mate disables Remove and picks "_disabled_breeding".
    /// </summary>
    public IEnumerable<ContextMenuBaseButtonConfig> GetBaseButtonConfigs()
    {
      var baseButtons = new List<ContextMenuBaseButtonConfig>();
      var hasBreedingLab = false;
      var isInBreeding = false;
      var hasMaleContainmate = false;
      var hasFemaleContainmate = false;

      if (EnclosureEntity != null)
      {
        isInBreeding = EnclosureEntity != null && 
                       EnclosureEntity.GetModule<EnclosureBreedingModule>() != null &&
                       EnclosureEntity.GetModule<EnclosureBreedingModule>().CurrentBreeding != null;

        var containmates = EnclosureEntity.GetModule<EnclosureContainerModule>().GetContainedModules<AnimalDataProvider>();
        foreach (AnimalDataProvider containmate in containmates)
        {
          // Babies and this animal itself are skipped. The loop stops once both genders have been
          // seen.
          if (!containmate.IsBaby && containmate.Id != Id)
          {
            if (containmate.Gender == AnimalGender.MALE)
            {
              hasMaleContainmate = true;
            }
            else if (containmate.Gender == AnimalGender.FEMALE)
            {
              hasFemaleContainmate = true;
            }
            if (hasMaleContainmate && hasFemaleContainmate)
            {
              break;
            }
          }
        }
        hasBreedingLab = Owner.GetModule<BabyModule>() != null;
      }
      baseButtons.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Remove,
                                             "tt_context_menu_animal_inventory" + 
                                             (isInBreeding && (!hasMaleContainmate || !hasFemaleContainmate) ? 
                                               "_disabled_breeding" : 
                                               (hasBreedingLab ? "_disabled_baby" : string.Empty)),
                                             !isInBreeding || (hasMaleContainmate && hasFemaleContainmate),
                                             OnRemoveBreedingClicked));

      baseButtons.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Move,
                                                      "tt_context_menu_animal_move",
                                                      true,
                                                      null));
      baseButtons.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Flip,
                                                      "tt_context_menu_animal_flip",
                                                      true,
                                                      null));
      return baseButtons;
    }

    /// <summary>
    /// A "$extend:" marker in the tooltip splits it into title and content. Without the marker,
    /// both title and content use the whole text.
    /// </summary>
    private void OnRemoveBreedingClicked(ContextMenuButton b)
    {
      var tooltip = b.ToolTip.Text.Replace("$extend:","#");
      var texts = tooltip.Split(new[] { '#' });
      _messageBus.Publish(new ShowPopupMessage(this,new NotificationConfig(typeof (StandardNotification),
                                                                           new[] { new NotificationButton(Loca.Get("alert_button_ok"), null), },
                                                                           new StandardNotificationData
                                                                             {
                                                                               Title = texts[0],
                                                                               Content = texts.Length>1?texts[1]:texts[0],
                                                                               Icon = "breeding_fodder",
                                                                             })));
    }

    /// <summary>
    /// The same need and object mapping as CommitPinAction.
    /// </summary>
    private void OnCare(ContextMenuButton button)
    {
      HandleNeed(NEED_CARE, FindEnclosureObjectId("drinking"));
    }

    private void OnFeed(ContextMenuButton button)
    {
      HandleNeed(NEED_FOOD, FindEnclosureObjectId("feeding"));
    }

    private void OnEntertain(ContextMenuButton button)
    {
      HandleNeed(NEED_FUN, FindEnclosureObjectId("toy"));
    }

    /// <summary>
    /// Opens the breeding window for this animal's enclosure, which may be null.
    /// </summary>
    private void OnBreed(ContextMenuButton button)
    {
      _messageBus.Publish(new Navigate(this,
                                       typeof (BreedingWindow),
                                       NavigateAction.Show,
                                       WindowMode.RessourcesUsable,
                                       new BreedingWindowAction
                                       {
                                         Enclosure = (EnclosureEntity != null) ? EnclosureEntity : null,
                                         
                                       }, true));
    }
    #endregion

    #region IContextMenuSmileyProvider

    public Happyness GetHappyness()
    {
      return GetMood();
    }

    #endregion

    #region IContextMenuSpecialButtonProvider

    /// <summary>
    /// The breed button is always enabled.
    /// </summary>
    public ContextMenuButtonConfig GetSpecialButton()
    {
      return new ContextMenuButtonConfig(string.Empty,
                                         "züchten_n",
                                         OnBreed,
                                         true,
                                         Loca.Get("tt_context_menu_building_breed"),
                                         true);
    }

    #endregion

    /// <summary>
    /// Returns only the server gender, without the temporary fallback that Gender uses.
    /// </summary>
    public AnimalGender GetGender()
    {
      return data.Gender;
    }

    #region ICanCancelEntityRemoval

    public EntityRemovalCancelResult GetCancelResult()
    {
      // Without an enclosure, a breeding module or a running breeding nothing blocks removal.
      if (EnclosureEntity == null ||
          EnclosureEntity.GetModule<EnclosureBreedingModule>() == null ||
          EnclosureEntity.GetModule<EnclosureBreedingModule>().CurrentBreeding == null)
      {
        return EntityRemovalCancelResult.Empty;
      }
      
      // The other animals in the enclosure, with this instance removed.
      var otherAnimals = EnclosureEntity.GetModule<EnclosureContainerModule>().ContainedUnits.SelectMany(each => each.GetModules<AnimalDataProvider>()).Except(Enumerable.Repeat(this, 1));
      // If another adult of the same gender stays, breeding keeps that gender and removal may go
      // ahead. Otherwise removal is blocked.
      if (otherAnimals.Any(each => !each.IsBaby && each.Gender.Equals(Gender)))
      {
        return EntityRemovalCancelResult.Empty;
      }
      return new NeededForBreedingCancelResult();
    }

    /// <summary>
    /// A removal result that always refuses and gives a localisation key as its reason.
    /// </summary>
    private class NeededForBreedingCancelResult : EntityRemovalCancelResult
    {
      public NeededForBreedingCancelResult() {}

      public override bool CanEntityBeRemoved
      {
        get
        {
          return false;
        }
      }

      public override string ReasonDisplay
      {
        get
        {
          return "cancel_result_scrollingmessage_needed_for_breeding";
        }
      }
    }
    #endregion

    #region IDisposable

    /// <summary>
    /// Explicit disposal clears the enclosure, which unregisters the animal from its container.
    /// _disposed turns repeated calls into no-ops.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool explicitCall)
    {
      if (_disposed)
      {
        return;
      }

      if (explicitCall)
      {
        EnclosureEntity = null;
      }

      _disposed = true;
    }

    /// <summary>
    /// Takes the non-explicit path, which leaves the enclosure untouched, and lowers InstanceCount.
    /// </summary>
    ~AnimalDataProvider()
    {
      Dispose(false);
      InstanceCount--;
    }

    [NonSerialized]
    private bool _disposed;

    #endregion
  }
}
