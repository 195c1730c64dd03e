/*
 * Spawns visual feedback for park events: particle prefabs, floating money and XP labels,
 * placement dust clouds and camera pans. Every effect is driven by messages from the message bus
 * subscribed in Awake. OnShowEffect sends each ShowEffectMessage to one helper per EffectType, and
 * OnHidePin plays the effects for collected pins. A single ShowEffects flag gates the floating
 * labels and the pin effects. Loading screens, popups and window navigation switch it off, their
 * closing counterparts switch it back on, and each change is published as a ToggleEffectsMessage.
 * Most screen effects convert a game cell to a viewport point with GameCam, then back to world
 * space with UICam, so the prefab can sit under this object in UI space.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Park.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects
{
    public class EffectManager : MonoBehaviour
    {
        //general particle gameobject
        public GameObject Firework;
        public GameObject RechargeEffect;
        public Camera GameCam;
        /// <summary>
        /// Added to an entity's cell position to get the camera rig's target. For example, cell
        /// (10, 5) with the camera at height h gives (34, h, -29).
        /// </summary>
        public Vector3 GameObjectToCameraOffset = new Vector3(24, 0, -24);
        /// <summary>
        /// UI point that floating money labels fly to.
        /// </summary>
        public Transform MoneyTarget;
        public GameObject PinClickedEffect;
        public GameObject TrashCollectedEffect;
        public GameObject PlacementEffect;
        public GameObject BuyEmployeeEffect;
        public GameObject AnimalPinEffect;
        public GameObject CardEffect;
        public GameObject BabyPlacementEffect;
        public GameObject StarCollectedEffect;
        public GameObject ScrollingTextPrefab;
        public Camera UICam;
        public GameObject WaterEffect;
        public GameObject XpGainEffect;
        /// <summary>
        /// UI point that floating XP labels fly to.
        /// </summary>
        public Transform XpTarget;

        private IMessageBus _bus;
        /// <summary>
        /// Set by OnParkSwitched. While false, OnHidePin also adds the generic pin effect on top of
        /// any typed effect.
        /// </summary>
        private bool _currentIsOwnPark = true; //always assume own park to start
        /// <summary>
        /// Employee stored by ShowSpawnEmployeeEffect and held until an EmployeeWindow closes.
        /// ShowEmployeeEffect reads it and clears it.
        /// </summary>
        private GameEntity _employeeEntity;
        private PopupManager _popups;
        /// <summary>
        /// Pool of scrolling labels, created on the first GetScrollingText call. Labels whose
        /// GameObject is inactive are reused.
        /// </summary>
        private List<ScrollingUIText> _scrollingTexts;
        private bool _showEffects;
        /// <summary>
        /// While true, OnNavigate leaves ShowEffects alone and OnClosePopup will not turn effects
        /// back on.
        /// </summary>
        private bool _loadingScreenActive;
        /// <summary>
        /// True after a Navigate with the Show action and false after any other action. While true,
        /// OnClosePopup does not re-enable effects.
        /// </summary>
        private bool _windowOpen;


        /// <summary>
        /// The setter logs and publishes only when the value actually changes. Several handlers
        /// assigning the same value therefore send one ToggleEffectsMessage per transition.
        /// </summary>
        private bool ShowEffects
        {
            get { return _showEffects; }
            set
            {
                if (_showEffects != value)
                {
                    _showEffects = value;
                    Logger.Log("[Effects] ShowEffects: " + value);
                    _bus.Publish(new ToggleEffectsMessage(this, value));
                }
            }
        }

        /// <summary>
        /// Tints the root particle system and every child system with the config's colour. A null
        /// config or a null EffectColor leaves the prefab's colours unchanged.
        /// GetComponentsInChildren also returns the root's own system, so the root is set twice.
        /// </summary>
        private void ApplyEffectConfig(GameObject go, EffectConfig config)
        {
            if (config != null)
            {
                if (config.EffectColor != null)
                {
                    var effect = go.GetComponent<ParticleSystem>();
                    effect.startColor = (Color) config.EffectColor;

                    foreach (var c in go.GetComponentsInChildren<ParticleSystem>())
                    {
                        c.startColor = (Color) config.EffectColor;
                    }
                }
            }
        }


        /// <summary>
        /// Subscribes every handler. The PopupManager is looked up once here, and OnClosePopup
        /// relies on it having been found.
        /// </summary>
        private void Awake()
        {
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _bus.Subscribe<ShowScrollingUITextMessage>(OnShowUIText);
            _bus.Subscribe<HidePinMessage>(OnHidePin);
            _bus.Subscribe<Navigate>(OnNavigate);
            _bus.Subscribe<ShowPopupMessage>(OnShowPopup);
            _bus.Subscribe<PopupClosedMessage>(OnClosePopup);
            _bus.Subscribe<ParkMessage>(OnParkInitialized);
            _bus.Subscribe<ShowCloudLoadingScreenMessage>(OnShowClouds);
            _bus.Subscribe<HideCloudLoadingScreenMessage>(OnHideClouds);
            _bus.Subscribe<ShowLoadingScreenMessage>(OnShowLoadingScreen);
            _bus.Subscribe<HideLoadingScreenMessage>(OnHideLoadingScreen);
            _bus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
            _bus.Subscribe<ShowEffectMessage>(OnShowEffect);

            _popups = FindObjectOfType<PopupManager>();
        }

        /// <summary>
        /// Shows the text with a pooled label instead of creating a new one each time.
        /// </summary>
        private void OnShowUIText(ShowScrollingUITextMessage message)
        {
            var text = GetScrollingText();
            text.Show(message.Text, message.Position);
        }

        /// <summary>
        /// Pans the camera rig (GameCam's grandparent) to the stored employee, then adds
        /// BuyEmployeeEffect 0.13 units below that employee's UI point.
        /// </summary>
        private IEnumerator ShowEmployeeEffect()
        {
            // The field is copied and cleared before the first yield, so a new spawn message can
            // store another employee while this pan is still running.
            GameEntity entity = _employeeEntity;
            _employeeEntity = null;
            Vector3 target = new Vector3(entity.Spatial.Cell.X, GameCam.transform.position.y, -entity.Spatial.Cell.Y);
            target += GameObjectToCameraOffset;
            // Each frame halves the remaining distance until it is within 0.3 units. For example,
            // 4 becomes 2, then 1, then 0.5, then 0.25, so the loop stops after four frames.
            while (Vector3.Distance(GameCam.transform.parent.parent.position, target) > 0.3f)
            {
                GameCam.transform.parent.parent.position = Vector3.Lerp(GameCam.transform.parent.parent.position, target, 0.5f);
                yield return null;
            }

            Vector3 particlePosition = GameCam.WorldToViewportPoint(entity.Spatial.Cell.ToVector3());
            if (particlePosition.x < 0 || particlePosition.x > Screen.width || particlePosition.y < 0 || particlePosition.y > Screen.height)
                yield break;
            Vector3 pinPosition = UICam.ViewportToWorldPoint(particlePosition);
            pinPosition.z = 0;
            pinPosition.y -= 0.13f;
            GameObject go = NGUITools.AddChild(gameObject, BuyEmployeeEffect);
            go.transform.position = pinPosition;
        }

        /// <summary>
        /// Floating money label that flies to MoneyTarget with a random sideways hop. It is skipped
        /// when the prefab is unassigned or effects are hidden.
        /// </summary>
        private void ShowMoneyEffect(Cell position, int amount)
        {
            if (XpGainEffect == null) return;
            if (!ShowEffects) return;
            Vector3 particlePosition = GameCam.WorldToViewportPoint(position.ToVector3());
            if (particlePosition.x < 0 || particlePosition.x > Screen.width || particlePosition.y < 0 || particlePosition.y > Screen.height)
                return;
            particlePosition = UICam.ViewportToWorldPoint(particlePosition);
            particlePosition.z = 0;
            GameObject go = NGUITools.AddChild(gameObject, XpGainEffect);
            go.transform.position = particlePosition;
            // The XP prefab is shared with the other label effects, so the sprite is swapped to
            // the money icon and resized to that icon's native size.
            UISprite sprite = go.GetComponent<UISprite>();
            sprite.spriteName = "icon_money";
            sprite.MakePixelPerfect();
            go.GetComponentInChildren<UILabel>().text = "" + amount;
            go.GetComponent<RandomMoveTo>().StartMove(MoneyTarget.position, true);
        }


        /// <summary>
        /// A positive delay defers the effect through a coroutine; zero or a negative delay shows
        /// it at once. Unlike the label effects, this one does not check ShowEffects.
        /// </summary>
        private void ShowRechargeEffect(Cell position, float delay)
        {
            if (RechargeEffect == null)
                return;
            if (delay > 0f)
                StartCoroutine(DelayedShowRechargeEffect(position, delay));
            else
                ShowRechargeEffect(position);
        }

        private void ShowRechargeEffect(Cell position)
        {
            Vector3 particlePosition = GameCam.WorldToViewportPoint(position.ToVector3());
            if (particlePosition.x < 0 || particlePosition.x > Screen.width || particlePosition.y < 0 || particlePosition.y > Screen.height)
                return;
            particlePosition = UICam.ViewportToWorldPoint(particlePosition);
            particlePosition.z = 0;
            GameObject go = NGUITools.AddChild(gameObject, RechargeEffect);
            go.transform.position = particlePosition;
        }

        /// <summary>
        /// Uses the same prefab as the money and XP labels, but clears the sprite and shows
        /// arbitrary text. The text drifts 200 units straight down in UI space instead of flying to
        /// a HUD target.
        /// </summary>
        private void ShowRewardTextEffect(Cell position, string text)
        {
            if (XpGainEffect == null) return;
            if (!ShowEffects) return;
            Vector3 particlePosition = GameCam.WorldToViewportPoint(position.ToVector3());
            if (particlePosition.x < 0 || particlePosition.x > Screen.width || particlePosition.y < 0 || particlePosition.y > Screen.height)
                return;
            particlePosition = UICam.ViewportToWorldPoint(particlePosition);
            particlePosition.z = 0;
            GameObject go = NGUITools.AddChild(gameObject, XpGainEffect);
            go.transform.position = particlePosition;
            go.GetComponent<UISprite>().spriteName = "";
            go.GetComponentInChildren<UILabel>().text = text;
            go.GetComponent<RandomMoveTo>().StartMove(particlePosition + new Vector3(0, -200, 0), false);
        }

        /// <summary>
        /// Outlines a placement footprint with dust. The cells are marked in a grid the size of
        /// their bounding box. Each side of an occupied cell that borders the box edge or an empty
        /// cell gets a cloud. For example, cells (3,4) and (4,4) get six clouds: up and down on
        /// both, left on the first and right on the second.
        /// </summary>
        private void ShowSmokeEffect(CellSet cellSet)
        {
            int maxX = int.MinValue;
            int minX = int.MaxValue;
            int maxY = int.MinValue;
            int minY = int.MaxValue;

            foreach (Cell cell in cellSet)
            {
                maxX = Math.Max(cell.X, maxX);
                maxY = Math.Max(cell.Y, maxY);
                minX = Math.Min(cell.X, minX);
                minY = Math.Min(cell.Y, minY);
            }

            // The array is sized from the min and max values, so cell coordinates are shifted by
            // minX and minY to start at zero.
            bool[,] occupied = new bool[maxX - minX + 1, maxY - minY + 1];

            foreach (Cell cell in cellSet)
            {
                occupied[cell.X - minX, cell.Y - minY] = true;
            }

            for (int x = 0; x < maxX - minX + 1; ++x)
            {
                for (int y = 0; y < maxY - minY + 1; ++y)
                {
                    if (occupied[x, y])
                    {
                        // The edge test is evaluated first, so the neighbour lookup at x + 1 (or y
                        // + 1 below) only runs while that index is inside the grid.
                        if (maxX - minX <= x || !occupied[x + 1, y])
                            CreatePlacementCloud(new Vector2(x + minX, y + minY), Vector2.right);

                        if (maxY - minY <= y || !occupied[x, y + 1])
                            CreatePlacementCloud(new Vector2(x + minX, y + minY), Vector2.up);

                        if (x == 0 || !occupied[x - 1, y])
                            CreatePlacementCloud(new Vector2(x + minX, y + minY), -Vector2.right);

                        if (y == 0 || !occupied[x, y - 1])
                            CreatePlacementCloud(new Vector2(x + minX, y + minY), -Vector2.up);
                    }
                }
            }
        }

        /// <summary>
        /// Only stores the employee. The pan and particle play later, when OnNavigate sees an
        /// EmployeeWindow close.
        /// </summary>
        private void ShowSpawnEmployeeEffect(GameEntity employee)
        {
            if (BuyEmployeeEffect == null) return;
            _employeeEntity = employee;
        }

        /// <summary>
        /// Same flow as ShowMoneyEffect, but with the XP sprite and flying to XpTarget. Unlike the
        /// money effect, the sprite is not resized.
        /// </summary>
        private void ShowXpEffect(Cell position, int amount)
        {
            if (XpGainEffect == null) return;
            if (!ShowEffects) return;
            Vector3 particlePosition = GameCam.WorldToViewportPoint(position.ToVector3());
            if (particlePosition.x < 0 || particlePosition.x > Screen.width || particlePosition.y < 0 || particlePosition.y > Screen.height)
                return;
            particlePosition = UICam.ViewportToWorldPoint(particlePosition);
            particlePosition.z = 0;
            GameObject go = NGUITools.AddChild(gameObject, XpGainEffect);
            go.transform.position = particlePosition;
            go.GetComponent<UISprite>().spriteName = "xp_full";
            go.GetComponentInChildren<UILabel>().text = "" + amount;
            go.GetComponent<RandomMoveTo>().StartMove(XpTarget.position, true);
        }

        /// <summary>
        /// Same camera pan as ShowEmployeeEffect, without a particle.
        /// </summary>
        private IEnumerator ShowZoomEffect(GameEntity target)
        {
            Vector3 offsetVector = new Vector3(target.Spatial.Cell.X, GameCam.transform.position.y, -target.Spatial.Cell.Y);
            offsetVector += GameObjectToCameraOffset;
            while (Vector3.Distance(GameCam.transform.parent.parent.position, offsetVector) > 0.3f)
            {
                GameCam.transform.parent.parent.position = Vector3.Lerp(GameCam.transform.parent.parent.position, offsetVector, 0.5f);
                yield return null;
            }
        }

        /// <summary>
        /// After the delay, the given prefab is instantiated under this object at a position that
        /// is already in world space. The scale is reset after parenting.
        /// </summary>
        private IEnumerator WaitAndShowEffect(float seconds, Vector3 cardPosition, GameObject effect)
        {
            if (CardEffect == null)
                yield break;
            yield return new WaitForSeconds(seconds);
            var card = Instantiate(effect) as GameObject;
            card.transform.parent = this.transform;
            card.transform.position = cardPosition;
            card.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Adds the new label to the pool, so the list must already exist; GetScrollingText makes
        /// sure it does.
        /// </summary>
        private ScrollingUIText CreateNewScrollingText()
        {
            var go = NGUITools.AddChild(gameObject, ScrollingTextPrefab);
            var text = go.GetComponent<ScrollingUIText>();
            _scrollingTexts.Add(text);
            return text;
        }

        /// <summary>
        /// Converts a cell corner to world space as x = cellX + 1 and z = -cellY - 1 at height 1.
        /// Up-facing clouds move one unit further along -z and right-facing clouds one unit along
        /// +x; left and down clouds stay at the base corner. Up clouds are flipped 180° about x,
        /// and facing.x sets a yaw of ±90°. Left and down clouds use sorting order 0, and right and
        /// up clouds use 3.
        /// </summary>
        private void CreatePlacementCloud(Vector2 position, Vector2 facing)
        {
            var effect = Instantiate(PlacementEffect) as GameObject;
            effect.name = "DustParticle - Velocity: " + facing;
            effect.transform.localPosition = new Vector3(position.x + 1, 1, -position.y - 1) +
                (facing == Vector2.up ?
                    new Vector3(0, 0, -1) :
                    (facing == Vector2.right ?
                        new Vector3(1, 0, 0) :
                        Vector3.zero));

            effect.transform.localEulerAngles = new Vector3((Vector2.up == facing ? 180 : 0), 90 * facing.x, 0);
            effect.renderer.sortingOrder = (facing == -Vector2.right || facing == -Vector2.up) ? 0 : 3;
        }

        private IEnumerator DelayedShowRechargeEffect(Cell position, float delay)
        {
            yield return new WaitForSeconds(delay);
            ShowRechargeEffect(position);
        }

        /// <summary>
        /// The first call creates the pool with one label. Later calls return the first label whose
        /// GameObject is inactive, or create and add a new one when every label is in use.
        /// </summary>
        private ScrollingUIText GetScrollingText()
        {
            if (_scrollingTexts == null)
            {
                _scrollingTexts = new List<ScrollingUIText>();
                return CreateNewScrollingText();
            }
            var text = _scrollingTexts.FirstOrDefault(text2 => !text2.gameObject.activeSelf);
            if (text != null)
                return text;
            return CreateNewScrollingText();
        }

        /// <summary>
        /// Re-enables effects only when no loading screen is up, no window is open and the
        /// PopupManager has no further popup queued.
        /// </summary>
        private void OnClosePopup(PopupClosedMessage m)
        {
            if (!_loadingScreenActive && !_windowOpen && !_popups.HasNext())
                ShowEffects = true;
        }


        /// <summary>
        /// Re-enables effects straight away, even if a window is open.
        /// </summary>
        private void OnHideClouds(HideCloudLoadingScreenMessage m)
        {
            ShowEffects = true;
            _loadingScreenActive = false;
        }

        private void OnHideLoadingScreen(HideLoadingScreenMessage m)
        {
            ShowEffects = true;
            _loadingScreenActive = false;
        }

        /// <summary>
        /// Plays effects for a hidden pin. An EffectType of None suppresses everything, as do a
        /// missing pin cell or hidden effects. The pin cell is mapped into UI space, and the
        /// config's EffectType then picks one typed effect. The generic PinClickedEffect is also
        /// added whenever the current park is not the player's own.
        /// </summary>
        private void OnHidePin(HidePinMessage message)
        {
            if (message.EffectConfig != null && message.EffectConfig.EffectType == EffectType.None)
                return;
            if (message.PinProvider.GetPinCell() == null || !ShowEffects)
                return;

            Vector3 particlePosition = GameCam.WorldToViewportPoint(message.PinProvider.GetPinCell().ToVector3());

            //check if out of bounds
            if (particlePosition.x < 0 || particlePosition.x > Screen.width || particlePosition.y < 0 || particlePosition.y > Screen.height)
                return;

            particlePosition = UICam.ViewportToWorldPoint(particlePosition);
            particlePosition.z = 0;

            if (message.EffectConfig != null)
            {
                if (message.EffectConfig.EffectType != null)
                {
                    switch (message.EffectConfig.EffectType)
                    {
                        case EffectType.CollectTrash:
                            if (TrashCollectedEffect != null)
                            {
                                var effect = Instantiate(TrashCollectedEffect) as GameObject;
                                // The trash effect is placed in the game world, not UI space, at
                                // the centre of the pin entity's cell.
                                effect.transform.position = new Vector3(message.PinProvider.Entity.Spatial.Cell.X + .5f, .5f, -message.PinProvider.Entity.Spatial.Cell.Y - .5f);
                                effect.transform.localScale = Vector3.one;
                                effect.renderer.sortingOrder = 3;
                            }
                            break;
                        case EffectType.AnimalPinEffect:
                            if (AnimalPinEffect != null)
                            {
                                var go = NGUITools.AddChild(gameObject, AnimalPinEffect);
                                go.transform.position = particlePosition;
                            }
                            break;
                        case EffectType.PinEffectWater:
                            if (WaterEffect != null)
                            {
                                var go = NGUITools.AddChild(gameObject, WaterEffect);
                                go.transform.position = particlePosition + new Vector3(0, 0.2f, 0);
                            }
                            break;
                    }
                }
            }

            if ((message.EffectConfig != null && message.EffectConfig.EffectType == null) || !_currentIsOwnPark)
            {
                // NO SPECIAL EFFECT
                if (PinClickedEffect != null)
                {
                    // Raises the shared pin point only after any typed effect has used it, so only
                    // the generic effect is shifted up.
                    particlePosition.y += 0.13f;
                    GameObject go = NGUITools.AddChild(gameObject, PinClickedEffect);
                    go.transform.position = particlePosition;
                    ApplyEffectConfig(go, message.EffectConfig);
                }
            }
        }


        /// <summary>
        /// Opening a window (Show) hides effects and any other action shows them, unless a loading
        /// screen is active; _windowOpen is tracked either way. Closing an EmployeeWindow while a
        /// spawned employee is pending starts the pan and particle.
        /// </summary>
        private void OnNavigate(Navigate nav)
        {
            if (!_loadingScreenActive)
                ShowEffects = !(nav.Action == NavigateAction.Show);
            _windowOpen = (nav.Action == NavigateAction.Show);

            if (nav.Action == NavigateAction.Close && _employeeEntity != null)
            {
                if (nav.Sender is EmployeeWindow)
                    StartCoroutine(ShowEmployeeEffect());
            }
        }

        /// <summary>
        /// Park initialisation ends a loading screen and turns effects on.
        /// </summary>
        private void OnParkInitialized(ParkMessage m)
        {
            ShowEffects = true;
            _loadingScreenActive = false;
        }

        private void OnParkSwitched(ParkSwitchedMessage m)
        {
            _currentIsOwnPark = m.IsOwn;
        }


        /// <summary>
        /// The cloud screen counts as a loading screen. Effects stay off until a hide message or a
        /// park message arrives.
        /// </summary>
        private void OnShowClouds(ShowCloudLoadingScreenMessage m)
        {
            ShowEffects = false;
            _loadingScreenActive = true;
        }

        /// <summary>
        /// Each effect type reads its own fields from the message. Card and star effects use
        /// ScreenWorldPosition; baby placement, money, XP, recharge and reward text use GameCell;
        /// smoke uses GameCells and EffectTarget. Types without a case are ignored.
        /// </summary>
        private void OnShowEffect(ShowEffectMessage m)
        {
            switch (m.Effect)
            {
                case EffectType.CardFlipEffect:
                    StartCoroutine(WaitAndShowEffect(m.Delay, m.ScreenWorldPosition, CardEffect));
                    break;

                case EffectType.StarCollectedEffect:
                    if (StarCollectedEffect != null)
                    {
                        var star = Instantiate(StarCollectedEffect) as GameObject;
                        star.transform.parent = this.transform;
                        star.transform.position = m.ScreenWorldPosition;
                        star.transform.localScale = Vector3.one;
                    }
                    break;

                case EffectType.BabyPlacementEffect:
                    if (BabyPlacementEffect != null)
                    {
                        var baby = Instantiate(BabyPlacementEffect) as GameObject;
                        // Placed on the ground (y = 0) at the cell's corner in world space, not in
                        // UI space.
                        baby.transform.position = new Vector3(m.GameCell.X, 0, -m.GameCell.Y);
                        baby.transform.localScale = Vector3.one;
                        baby.renderer.sortingOrder = 3;
                    }
                    break;

                case EffectType.PlacementSmokeEffect:
                    // Smoke plays only for targets that have a building or enclosure data module.
                    if (PlacementEffect != null && (m.EffectTarget.HasModule<BuildingDataProvider>() || m.EffectTarget.HasModule<EnclosureDataProvider>()))
                        ShowSmokeEffect(m.GameCells);
                    break;

                case EffectType.MoneyGainEffect:
                    ShowMoneyEffect(m.GameCell, m.Amount);
                    break;

                case EffectType.XpGainEffect:
                    ShowXpEffect(m.GameCell, m.Amount);
                    break;

                case EffectType.SpawnEmployeeEffect:
                    ShowSpawnEmployeeEffect(m.Employee);
                    break;

                case EffectType.ZoomEffect:
                    StartCoroutine(ShowZoomEffect(m.ZoomTarget));
                    break;

                case EffectType.RechargeEffect:
                    ShowRechargeEffect(m.GameCell, m.Delay);
                    break;

                case EffectType.RewardText:
                    ShowRewardTextEffect(m.GameCell, m.Text);
                    break;
            }
        }

        private void OnShowLoadingScreen(ShowLoadingScreenMessage m)
        {
            ShowEffects = false;
            _loadingScreenActive = true;
        }

        /// <summary>
        /// Hides effects; OnClosePopup turns them back on once no popup is left queued.
        /// </summary>
        private void OnShowPopup(ShowPopupMessage m)
        {
            ShowEffects = false;
        }
    }


    /// <summary>
    /// Vertical-only wobble offsets and durations per entity kind. The magnitudes are static fields
    /// instead of const because a Vector3 cannot be a constant in C#.
    /// </summary>
    public static class EntityEffectValues
    {
        public static Vector3 BUILDING_WOBBLE_MAGNITUDE = new Vector3(0.0f, 0.1f, 0.0f);
        public const float BUILDING_WOBBLE_DURATION = 0.1f;

        public static Vector3 ANIMAL_WOBBLE_MAGNITUDE = new Vector3(0.0f, 0.3f, 0.0f);
        public const float ANIMAL_WOBBLE_DURATION = 0.1f;

        public static Vector3 DECORATION_WOBBLE_MAGNITUDE = new Vector3(0.0f, 0.3f, 0.0f);
        public const float DECORATION_WOBBLE_DURATION = 0.1f;

        public static Vector3 ENCLOSURE_WOBBLE_MAGNITUDE = new Vector3(0.0f, 0.2f, 0.0f);
        public const float ENCLOSURE_WOBBLE_DURATION = 0.1f;

        public static Vector3 ENCLOSUREOBJECT_WOBBLE_MAGNITUDE = new Vector3(0.0f, 0.2f, 0.0f);
        public const float ENCLOSUREOBJECT_WOBBLE_DURATION = 0.1f;
    }
}
