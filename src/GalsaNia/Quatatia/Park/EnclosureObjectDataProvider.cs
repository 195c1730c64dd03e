/*
 * Models an object placed inside an enclosure, such as a drinking trough, a feeder or a toy, which
 * holds a limited number of charges. The EnclosureEntity setter keeps a two-way link with the
 * enclosure's container module. The enclosure id is also added to the create and update payloads.
 * One context-menu button or pin per object handles a single need (care, food or fun) for every
 * animal contained in the enclosure, and each simulation update shows or hides that pin from the
 * current charges and animal needs. Recharging goes either through a card action queued in the
 * immediate batch or through a payment request. The enclosure must be set before payloads are
 * built or the need handler runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Galsania.Quatatia.WebServices.Batches;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Park
{
    public class EnclosureObjectDataProvider : ParkObjectDataProvider<VOEnclosureObjectTemplate, VOEnclosureObject>, System.IDisposable, ICanCancelEntityRemoval, IChargeable, IContextMenuButtonProvider, IEnclosureObjectModule, ISimulationListener, IPinActionHandler
    {
        /// <summary>
        /// Buy-option key shared by Charge here and by ChargeModule, which reads the displayed
        /// price from it.
        /// </summary>
        public const String RECHARGE_ENCLOSURE_OBJECT_FEE = "recharge_enclosure_object_fee";
        /// <summary>
        /// Incremented in the constructor and decremented in the finalizer.
        /// </summary>
        public static int InstanceCount = 0;
        
        private GameEntity _enclosureEntity;
        /// <summary>
        /// Guards Dispose so that it runs its body once only.
        /// </summary>
        [NonSerialized]
        private bool _disposed;
        private IGameConstants _constants;
       
        /// <summary>
        /// These names serve both as context-menu button ids and as pin types. GetPinTypeForNeed
        /// and GetNeedForPinType translate between them and the needs care, food and fun.
        /// </summary>
        public const string PIN_FEED_ALL = "feed";
        public const string PIN_CLEAN_ALL = "clean";
        public const string PIN_OCCUPY_ALL = "occupy";
        
        public EnclosureObjectDataProvider(GameEntity owner, VOEnclosureObjectTemplate template, VOEnclosureObject deco, ExecutionBatchManager executionBatchManager)
            : base(owner, template, deco, GameEntityTypeZoo.ENCLOSURE_OBJECTS, executionBatchManager)
        {
            removalAction = "removeEnclosureObject";
            updateAction = "updateEnclosureObject";
            createAction = "createEnclosureObject";
            InstanceCount++;

            _constants = ServiceLocator.Instance.GetService<IGameConstants>();
        }

        /// <summary>
        /// Removal result that always refuses, giving a localization key as its reason.
        /// GetCancelResult returns a new instance on each call.
        /// </summary>
        class CantBeRemovedExplicitly : EntityRemovalCancelResult
        {
            public override bool CanEntityBeRemoved
            {
                get { return false; }
            }

            public override string ReasonDisplay
            {
                get { return "cancel_result_scrollingmessage_cant_be_removed_explicitly"; }
            }
        }

        EntityRemovalCancelResult ICanCancelEntityRemoval.GetCancelResult()
        {
            return new CantBeRemovedExplicitly();
        }

        public GameEntity EnclosureEntity
        {
            get {
                return _enclosureEntity;
            }
            // Assigning the same enclosure does nothing. Otherwise the owner is unregistered from
            // the old container and registered with the new one, and a side without an
            // EnclosureContainerModule is skipped. Assigning null only detaches. Example: moving
            // from enclosure A to B calls A.Unregister(Owner) and then B.Register(Owner).
            set
            {
                if (_enclosureEntity == value)
                    return;
                if (_enclosureEntity != null)
                {
                    var containerModule = _enclosureEntity.GetModule<EnclosureContainerModule>();
                    if (containerModule != null)
                        containerModule.UnregisterContainedEntity(Owner);
                }
                _enclosureEntity = value;
                if (_enclosureEntity != null)
                {
                    var containerModule = _enclosureEntity.GetModule<EnclosureContainerModule>();
                    if (containerModule != null)
                        containerModule.RegisterContainedEntity(Owner);
                }
            }
        }

        /// <summary>
        /// Pins are recomputed on each update, while AdvanceSimulation ignores the park state.
        /// </summary>
        public void UpdateSimulation()
        {
            UpdatePins();
        }

        public void AdvanceSimulation(GalsaNia.Quatatia.Park.Simulation.ParkState state)
        {
            // ignored
        }
        
        protected override void AddCreationData(Dictionary<string, object> list)
        {
            base.AddCreationData(list);
            // EnclosureEntity must be set and must carry an EnclosureDataProvider before the
            // creation data is built. The same holds for update data.
            list.Add("enclosure_id", EnclosureEntity.GetModule<EnclosureDataProvider>().Id);
        }

        protected override void AddUpdateData(Dictionary<string, object> list)
        {
            base.AddUpdateData(list);
            list.Add("enclosure_id", EnclosureEntity.GetModule<EnclosureDataProvider>().Id);
        }
        
        public int Charges
        {
            // The value comes from the object's data. This class never changes it locally, not
            // even in ChargeByCard or Charge.
            get { return data.Charges; }
        }

        public void ChargeByCard(int cardId)
        {
            // Queues a fillEnclosureObject action at the owner's cell, carrying the card id and
            // this object's id, and then publishes a recharge effect delayed by 0.5 seconds.
            _executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y, new Dictionary<string, object>(){
                { "action", "fillEnclosureObject" },
                { "card_id", cardId },
                { "enclosure_object_id", Id }
            });
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEffectMessage(this, EffectType.RechargeEffect) { GameCell = Owner.Spatial.Cell, Delay = 0.5f });
        }

        public void Charge()
        {
            // The recharge cost comes from a game constant, while the buy option comes from the
            // shared fee key. Both are passed into a payment request that the payment manager
            // executes.
            int cost = (int)_constants.GetNumber("enclosure_object_misc_big_fodder");
            var paymentService = ServiceLocator.Instance.GetService<IPaymentManager>();
            IPaymentRequest request = new RechargeEnclosureObjectRequest(this, paymentService.GetBuyOption(RECHARGE_ENCLOSURE_OBJECT_FEE), paymentService.PaymentService, cost);
            paymentService.ExecuteRequest(request);
        }

        public void CommitPinAction(string pinName)
        {
            // A pin name other than the three constants maps to a null need and is ignored.
            string needForThisPin = GetNeedForPinType(pinName);
            if (needForThisPin != null)
                HandleMany(needForThisPin);
        }

        public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
        {
            // Yields at most one button, chosen by the template's object type, and none for other
            // types. Its enabled flag uses the default threshold of -1, whereas UpdatePins uses 0.
            if (template.enclosure_object_type == "drinking")
            {
                yield return new ContextMenuButtonConfig(PIN_CLEAN_ALL,
                    "s\u00E4ubern_n",
                    HandleManyCare,
                    MayHandleAnimalNeed("care"),
                    Loca.Get("tt_context_menu_encobject_handle_care_all"));
            }
            else if (template.enclosure_object_type == "feeding")
            {
                yield return new ContextMenuButtonConfig(PIN_FEED_ALL,
                    "f\u00FCttern_n",
                    HandleManyFood,
                    MayHandleAnimalNeed("food"),
                    Loca.Get("tt_context_menu_encobject_handle_food_all"));
            }
            else if (template.enclosure_object_type == "toy")
            {
                yield return new ContextMenuButtonConfig(PIN_OCCUPY_ALL,
                    "spielen_n",
                    HandleManyFun,
                    MayHandleAnimalNeed("fun"),
                    Loca.Get("tt_context_menu_encobject_handle_mood_all"));
            }
        }

        /// <summary>
        /// Returns a one-element list for the three known types and an empty list otherwise, so
        /// UpdatePins does nothing for other object types.
        /// </summary>
        private List<string> GetNeedsToCheck()
        {
            var list = new List<string>();
            var type = template.enclosure_object_type;
            switch (template.enclosure_object_type)
            {
                case "drinking":
                    list.Add("care");
                    break;
                case "feeding":
                    list.Add("food");
                    break;
                case "toy":
                    list.Add("fun");
                    break;
            }
            return list;
        }

        private string GetPinTypeForNeed(string need)
        {
            string type = null;
            switch (need)
            {
                case "care":
                    type = PIN_CLEAN_ALL;
                    break;
                case "food":
                    type = PIN_FEED_ALL;
                    break;
                case "fun":
                    type = PIN_OCCUPY_ALL;
                    break;
            }
            return type;
        }

        private string GetNeedForPinType(string pintype)
        {
            string need = null;
            switch (pintype)
            {
                case PIN_CLEAN_ALL:
                    need = "care";
                    break;
                case PIN_FEED_ALL:
                    need = "food";
                    break;
                case PIN_OCCUPY_ALL:
                    need = "fun";
                    break;
            }
            return need;
        }
        
        /// <summary>
        /// True if any animal among the enclosure's contained units may handle the need at the
        /// given threshold, and false when no enclosure is linked.
        /// </summary>
        private bool MayHandleAnimalNeed(string need, float threshold = -1)
        {
            if (EnclosureEntity != null)
            {
                var animals = EnclosureEntity.GetModule<EnclosureContainerModule>().ContainedUnits.SelectMany(each => each.GetModules<AnimalDataProvider>()).ToArray();

                return animals.Any(animal => animal.MayHandleNeed(need, threshold));
            }
            return false;
        }

        void HandleManyFood(ContextMenuButton button) { HandleMany("food"); }
        void HandleManyCare(ContextMenuButton button) { HandleMany("care"); }
        void HandleManyFun(ContextMenuButton button) { HandleMany("fun"); }

        /// <summary>
        /// The matching pin is hidden with an effect first, and then every contained animal handles
        /// the need with this object's id. Unlike MayHandleAnimalNeed, this step requires
        /// EnclosureEntity to be set, and it checks neither the charges nor each animal's
        /// MayHandleNeed.
        /// </summary>
        private void HandleMany(string need)
        {
            if (Owner.HasModule<PinModule>())
                Owner.GetModule<PinModule>().HidePin(GetPinTypeForNeed(need), new EffectConfig(){EffectType = EffectType.AnimalPinEffect});

            var animals = EnclosureEntity.GetModule<EnclosureContainerModule>().ContainedUnits.SelectMany(each => each.GetModules<AnimalDataProvider>()).ToArray();

            foreach (var animal in animals)
            {
                animal.HandleNeed(need, Id);
            }
        }

        private void UpdatePins()
        {
            // Pins change only once the object is known to the server and has a PinModule.
            if (IsServerKnown && Owner.HasModule(typeof(PinModule)))
            {
                // check for every button, remove/add button
                List<string> needs = GetNeedsToCheck();
                foreach (var need in needs)
                {
                    var type = GetPinTypeForNeed(need);
                    // A pin needs at least one charge and at least one animal that may handle the
                    // need at threshold 0. Example: a feeder with 0 charges keeps the feed pin
                    // hidden even when animals are hungry.
                    if (Charges > 0 && MayHandleAnimalNeed(need, 0))
                    {
                        Owner.GetModule<PinModule>().ShowPin(type);
                    }
                    else
                    {
                        Owner.GetModule<PinModule>().HidePin(type);
                    }
                }
            }
        }
        
        public EnclosureObjectType EnclosureObjectType
        {
            get
            {
                return (EnclosureObjectType) this.template.enclosure_object_type;
            }
        }

        public UInt32 AllowedEnclosureType
        {
            get { return this.template.allowed_enclosure_types; }
        }
        
        #region IDisposable implementation
        public void Dispose()
        {
            Dispose(explicitCall: true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed)
                return;
            // Only the explicit path touches other objects. Clearing EnclosureEntity unregisters
            // the owner from its container, while the finalizer path only marks the object
            // disposed.
            if (explicitCall)
            {
                EnclosureEntity = null;
            }
            _disposed = true;
        }
        
        ~EnclosureObjectDataProvider()
        {
            Dispose(explicitCall: false);
            InstanceCount--;
        }
        #endregion

        public IEnumerable<ContextMenuBaseButtonConfig> GetBaseButtonConfigs()
        {
            var buttonConfigs = new List<ContextMenuBaseButtonConfig>();

            var bundle = "encobject";
            // Tooltip keys are built from the bundle, for example tt_context_menu_encobject_move.
            // Remove is passed false and OnRemoveClicked, while Move and Flip are passed true and
            // no handler.
            buttonConfigs.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Remove, "tt_context_menu_" + bundle + "_inventory_disabled", false, OnRemoveClicked));
            buttonConfigs.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Move, "tt_context_menu_" + bundle + "_move", true));
            buttonConfigs.Add(new ContextMenuBaseButtonConfig(ContextMenuBaseButtonConfig.BaseButtonType.Flip, "tt_context_menu_" + bundle + "_flip", true));

            return buttonConfigs;
        }
        
        private void OnRemoveClicked(ContextMenuButton b)
        {
            // The $extend: marker becomes a # separator. Example: "No removal$extend:Empty it"
            // gives the title "No removal" and the content "Empty it". Without the marker, the
            // whole text serves as both title and content, and parts after the second are dropped.
            var str = b.ToolTip.Text.Replace("$extend:", "#");
            var desc = str.Split(new char[] { '#' });

            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(
                this,
                new NotificationConfig(typeof(StandardNotification),
                    new[] { new NotificationButton(Loca.Get("alert_button_ok")) },
                    new StandardNotificationData(){
                        Title = desc[0],
                        Content = desc.Length > 1 ? desc[1] : desc[0],
                        Icon = "error"}
                )
            ));
        }
    }
}
