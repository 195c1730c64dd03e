/*
 * Builds runtime tutorials from a loaded definition graph and converts their state back into
 * server progress entries. Load must run first: it keeps the graph and caches pointer presets by
 * id. CreateTutorial finds the tutorial node for a saved progress entry, reads its fulfilled
 * actions, then builds steps recursively. Each leaf step, its condition and its buttons are
 * restored from the saved progress that matches its step id and condition ids. A step with no
 * saved progress is reported to the manager right away, and CreateProgressEntries flattens steps
 * and conditions back into per-step entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Conditions;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Core.Application;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Statistics;

namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public class TutorialFactory : IGraphLoader
    {
        /// <summary>
        /// The graph handed to Load; it stays null until Load runs, and CreateTutorial refuses to
        /// build anything while it is null.
        /// </summary>
        private IGraphSerializer _tutorialsData;
        private IMessageBus _bus;
        private ICardManager _cards;
        private IGameConstants _constants;

        /// <summary>
        /// Presets keyed by id. Load fills this and LoadPointer reads it; attributes on a pointer
        /// node override the preset's values one field at a time.
        /// </summary>
        private Dictionary<string, PointerPreset> _pointerPresets;
		private IStatistics _statistics;

        /// <summary>
        /// Named default values for a pointer's offset, rotation and delay, which a pointer node
        /// refers to through its preset attribute.
        /// </summary>
        private class PointerPreset
        {
            public string Id { get; set; }
            public float OffsetX { get; set; }
            public float OffsetY { get; set; }
            public float Rotation { get; set; }
            public float Delay { get; set; }
        }

        public TutorialFactory(IMessageBus bus, ICardManager cards, IGameConstants constants, IStatistics statistics)
        {
            _bus = bus;
            _cards = cards;
            _constants = constants;
            _statistics = statistics;
            _pointerPresets = new Dictionary<string, PointerPreset>();
        }

        /// <summary>
        /// Stores the graph and caches every pointerPreset under pointerPresets. Dictionary.Add
        /// throws on a repeated id, so preset ids must be unique and the same presets cannot be
        /// loaded twice into one factory.
        /// </summary>
        public void Load(IGraphSerializer element)
        {
            _tutorialsData = element;

            var pointerPresetsNodes = _tutorialsData.GetChildNode("pointerPresets");
            if (pointerPresetsNodes != null)
            {
                var pointerPresets = pointerPresetsNodes.GetChildNodes("pointerPreset");
                foreach (var preset in pointerPresets)
                {
                    // A preset without an id is stored under the empty string. LoadPointer then
                    // applies it to every pointer that names no preset.
                    var id = preset.GetAttribute("id", string.Empty);
                    // Absent numeric attributes default to "0"; a present but non-numeric value
                    // makes float.Parse throw. Parsing uses the invariant culture.
                    _pointerPresets.Add(id, new PointerPreset() {
                        Id = id,
                        OffsetX = float.Parse(preset.GetAttribute("offsetX", "0"), CultureInfo.InvariantCulture),
                        OffsetY = float.Parse(preset.GetAttribute("offsetY", "0"), CultureInfo.InvariantCulture),
                        Rotation = float.Parse(preset.GetAttribute("rotation", "0"), CultureInfo.InvariantCulture),
                        Delay = float.Parse(preset.GetAttribute("delay", "0"), CultureInfo.InvariantCulture)
                    });
                }
            }
        }

        /// <summary>
        /// Returns null when the entry is already fulfilled, when Load has not run, or when the
        /// graph has no tutorial node of the entry's type. Otherwise it returns a tutorial with its
        /// fulfilled actions and steps set. Building the steps can also queue server updates
        /// through the manager.
        /// </summary>
        public ITutorial CreateTutorial(TutorialProgress entry, ITutorialManager manager)
        {
			// This check comes before the data checks, so fulfilled tutorials are skipped without
			// logging anything.
			if (entry.Fulfilled)
				return null;

			if (_tutorialsData == null) {
				Logger.Log("[Tutorial]Trying to create tutorial but tutorial data not loaded, yet!", LogLevel.error);
				return null;
			}

			// The tutorial node is found by its type attribute, using the same string that is
			// converted to TutorialType below.
			var tutorialNode = _tutorialsData.FindChildNode ("tutorial", "type", entry.Type);
			if (tutorialNode == null) {
				Logger.Log ("[Tutorial]Could not find tutorial node in xml for type: " + entry.Type, LogLevel.error);
				return null;
			}

			var tutorialType = EnumConverter<TutorialType>.Convert (entry.Type, true);
            var tutorial = new Tutorial(tutorialType, false);

			// The tutorialfullfilled node is optional. Each action child becomes a fulfilled
			// action: its name attribute is converted to FulfilledActionType and its value
			// attribute is kept as a raw string, with empty strings when either attribute is
			// missing.
			var fulfilledActionNode = tutorialNode.GetChildNode ("tutorialfullfilled");
			if (fulfilledActionNode != null) {
				List<TutorialFulfilledAction> actions = new List<TutorialFulfilledAction> ();
                var actionsNodes = fulfilledActionNode.GetChildNodes ("action");
				foreach (var actionNode in actionsNodes) {
					actions.Add(new TutorialFulfilledAction(EnumConverter<FulfilledActionType>.Convert(actionNode.GetAttribute("name", string.Empty), true
						), actionNode.GetAttribute("value", string.Empty)));
				}

				tutorial.SetFulfilledActions (actions);
			}

            var stepNodes = tutorialNode.GetChildNodes("tutorialstep");
            var steps = CreateTutorialSteps(entry, manager, tutorialType, stepNodes);
            tutorial.SetTutorialSteps(steps);

			return tutorial;
		}

        /// <summary>
        /// Builds steps in document order and numbers them from 1 within each nesting level. A
        /// composite takes the number of its position, and its children are numbered again from 1.
        /// Example: nodes A, composite B holding B1 and B2, then C get numbers 1, 2 (children 1, 2)
        /// and 3. Only leaf steps are matched against saved progress; composite steps have no
        /// stepID of their own.
        /// </summary>
        private IEnumerable<TutorialStep> CreateTutorialSteps(TutorialProgress entry, ITutorialManager manager, TutorialType tutorialType, IEnumerable<IGraphSerializer> tutorialStepNodes)
        {
            var steps = new List<TutorialStep>();
            var currentStep = 1;
            foreach (var stepNode in tutorialStepNodes) {
                TutorialStep step;

                // Only a type attribute of exactly "composite" makes a composite step; every other
                // node is read as a leaf step.
                if (stepNode.GetAttribute("type", string.Empty) == "composite")
                {
                    var compositeStep = new CompositeTutorialStep(currentStep);
                    var childNodes = stepNode.GetChildNodes("tutorialstep");
                    compositeStep.SetTutorialSteps(CreateTutorialSteps(entry, manager, tutorialType, childNodes));
                    step = compositeStep;
                }
                else
                {
                    string stepId = stepNode.GetChildNode("stepID").Text;
                    // Saved progress is matched by step id. A null Progress list counts as no
                    // saved progress, so every step becomes new.
                    var progress = entry.Progress != null ? entry.Progress.FirstOrDefault(each => each.StepId == stepId) : null;
                    if (progress != null)
                    {
                        // A restored step keeps its saved fulfilled flag and gets its conditions'
                        // saved progress.
                        step = CreateTutorialStepFromData(stepNode, currentStep, progress.Fulfilled, progress.ConditionsProgress);
                    }
                    else
                    {
                        step = CreateTutorialStepFromData(stepNode, currentStep, false);
                        // A step with no saved entry is created unfulfilled and reported at once.
                        // The server then holds an entry for every leaf step, including the ids
                        // and starting progress of its conditions.
                        manager.UpdateServerProgressEntry(CreateProgressEntry(tutorialType, step));
                    }
                }

                // The counter advances for every step, composite ones included, so numbers match
                // positions among siblings.
                currentStep++;
                steps.Add(step);
            }

            return steps;
        }

        /// <summary>
        /// Builds one leaf step. The stepID, headline and text child nodes are read directly.
        /// Buttons are collected with active buttons first and ignore buttons after them. When
        /// conditionsProgress is null, every condition keeps its starting progress.
        /// </summary>
        private TutorialStep CreateTutorialStepFromData(IGraphSerializer stepData, int step, bool fulfilled, IEnumerable<ConditionProgress> conditionsProgress = null)
        {
            var activeButtonNodes = stepData.GetChildNodes("activebutton");
            var tutorialButtons = new List<TutorialActiveButton>();

            foreach (var activeButtonNode in activeButtonNodes)
            {
                // The pointer node is optional. Without it the active button has a null pointer
                // config.
                var pointerNode = activeButtonNode.GetChildNode("pointer");
                PointerConfig pointers = null;
                if (pointerNode != null)
                {
                    pointers = LoadPointer(pointerNode);
                }
                // Missing id or subId attributes become empty strings.
                tutorialButtons.Add(new TutorialActiveButton(activeButtonNode.GetAttribute("id", string.Empty), activeButtonNode.GetAttribute("subId", string.Empty), pointers, TutorialButtonType.Default));
            }

            var ignoreButtonNodes = stepData.GetChildNodes("ignorebutton");
            foreach (var ignoreButtonNode in ignoreButtonNodes)
            {              
                // Ignore buttons never have a pointer.
                tutorialButtons.Add(new TutorialActiveButton(ignoreButtonNode.GetAttribute("id", string.Empty), ignoreButtonNode.GetAttribute("subId", string.Empty), null, TutorialButtonType.Ignore));
            }

            var tutorialStep = new TutorialStep(
                stepData.GetChildNode("stepID").Text,
                step,
                stepData.GetChildNode("headline").Text,
                stepData.GetChildNode("text").Text,
                fulfilled
            );

            // Assigning Condition also makes the step subscribe to the condition's progress and
            // fulfilment events.
            tutorialStep.Condition = CreateCondition(stepData, conditionsProgress);

            var stepActionNodes = stepData.GetChildNodes("action");
            var stepActions = new List<TutorialStepAction>();
            foreach (var stepActionNode in stepActionNodes)
            {
                // Each step action gets the bus, and its name and value are kept as raw attribute
                // strings.
                var action = new TutorialStepAction(_bus);
                action.Name = stepActionNode.GetAttribute("name", string.Empty);
                action.Value = stepActionNode.GetAttribute("value", string.Empty);
                stepActions.Add(action);
            }
            tutorialStep.Actions = stepActions;

            tutorialStep.SetTutorialButtons(tutorialButtons);

            return tutorialStep;
        }

        /// <summary>
        /// Starts from zeros, then takes the named preset's values, then applies any explicit
        /// attribute. Example: a preset with offsetX 10 and rotation 90, used by a pointer with
        /// rotation="45", gives offsetX 10, offsetY 0, rotation 45 and the preset's delay.
        /// </summary>
        private PointerConfig LoadPointer(IGraphSerializer pointerXml)
        {
            string presetId = pointerXml.GetAttribute("preset", string.Empty);
            float offsetX = 0;
            float offsetY = 0;
            float rotation = 0;
            float delay = 0;

            if (_pointerPresets.ContainsKey(presetId))
            {
                var preset = _pointerPresets[presetId];
                offsetX = preset.OffsetX;
                offsetY = preset.OffsetY;
                rotation = preset.Rotation;
                delay = preset.Delay;
            }
            else if (presetId != string.Empty)
            {
                Logger.Log("[Tutorial]Preset not found! Tried to load pointer presetId '" + presetId + "'", LogLevel.warn);
            }

            // Any attribute that is present wins over the preset, even "0". A present value that
            // is not a number makes float.Parse throw.
            if (pointerXml.HasAttribute("offsetX"))
            {
                offsetX = float.Parse(pointerXml.GetAttribute("offsetX", string.Empty), CultureInfo.InvariantCulture);
            }
            if (pointerXml.HasAttribute("offsetY"))
            {
                offsetY = float.Parse(pointerXml.GetAttribute("offsetY", string.Empty), CultureInfo.InvariantCulture);
            }
            if (pointerXml.HasAttribute("rotation"))
            {
                rotation = float.Parse(pointerXml.GetAttribute("rotation", string.Empty), CultureInfo.InvariantCulture);
            }
            if (pointerXml.HasAttribute("delay"))
            {
                delay = float.Parse(pointerXml.GetAttribute("delay", string.Empty), CultureInfo.InvariantCulture);
            }

            return new PointerConfig(offsetX, offsetY, rotation, delay);
        }

        /// <summary>
        /// Builds one condition per condition child and drops types that GetConditionForType does
        /// not recognise. Saved progress is copied onto each condition whose Id matches. No
        /// conditions gives null, one gives that condition, and several are wrapped in a
        /// CompositeCondition with id 0.
        /// </summary>
        private ICondition CreateCondition(IGraphSerializer stepData, IEnumerable<ConditionProgress> conditionsProgress)
        {
            var conds = new List<ICondition>();
            var conditionsData = stepData.GetChildNodes("condition");
            foreach (var conditionData in conditionsData)
            {
                var conditionType = conditionData.GetChildNode("type").Text;
                var cond = GetConditionForType(conditionType, conditionData);
                if (cond != null)
                {
                    if (conditionsProgress != null)
                    {
                        // When several saved entries share an id, the first one wins.
                        var condProgress = conditionsProgress.FirstOrDefault(each => each.Id == cond.Id);
                        if (condProgress != null)
                        {
                            cond.Progress = condProgress.Progress;
                        }
                    }
                    conds.Add(cond);
                }
            }
            // The composite's id 0 is never saved, because CreateConditionEntries stores only its
            // leaf children.
            if (conds.Count > 1)
            {
                return new CompositeCondition(0, _bus, conds);
            }
            else if (conds.Count == 1)
            {
                return conds[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Maps a type string to a condition class, then passes each param child to InitParam in
        /// document order. An unknown type logs a warning and returns null, and its params are
        /// never read.
        /// </summary>
        private ICondition GetConditionForType(string type, IGraphSerializer conditionData)
        {
            TutorialCondition condition = null;
            // The id is parsed before the type is checked, so even an unknown type needs a numeric
            // id child, or int.Parse throws.
            var id = int.Parse(conditionData.GetChildNode("id").Text);

            if (type == "windowClosed")
                condition = new WindowClosedCondition(id, _bus);
            else if (type == "windowOpened")
                condition = new WindowOpenedCondition(id, _bus);
            else if (type == "popupClosed")
                condition = new PopupClosedCondition(id, _bus);
            else if (type == "selectCard")
                condition = new SelectCardCondition(id, _bus, 1);
            else if (type == "buildCard")
                condition = new BuildCardCondition(id, _bus, 1);
            else if (type == "placeAll")
                condition = new BuildAllCardsInLibraryCondition(id, _bus, _cards, 1);
            else if (type == "buyCard")
                condition = new BuyCardCondition(id, _bus, 1);
            else if (type == "cardInPark")
                condition = new GameEntityInParkCondition(id, _bus, 1);
            else if (type == "shopTab")
                condition = new ShopCatgoryCondition(id, _bus, 1);
            else if (type == "visitorsInPark")
                condition = new VisitorsInParkCondition(id, _bus, _constants, _statistics, 1);
            else if (type == "tutorialButtonClicked")
                condition = new TutorialButtonClickedCondition(id, _bus);
            else if (type == "pinClicked")
                condition = new PinClickedCondition(id, _bus);

            if (condition == null)
            {
                Logger.Log("[Tutorial]No condition class found for type '" + type + "'", LogLevel.warn);
                return null;
            }

            //init parameters
            var paramNodes = conditionData.GetChildNodes("param");
            foreach (var paramNode in paramNodes)
            {
                condition.InitParam(paramNode);
            }

            return condition;
        }

		/// <summary>
		/// The type is the lowercased enum name, the same form TutorialManager sends when it marks
		/// a tutorial finished. Condition progress is flattened to leaf conditions.
		/// </summary>
		private ProgressEntry CreateProgressEntry(TutorialType tutorialType, TutorialStep tutorialStep)
		{
            return new ProgressEntry()
            {
                Type = tutorialType.ToString().ToLower(),
                StepId = tutorialStep.StepID,
                Fulfilled = tutorialStep.Fulfilled,
                ConditionsProgress = CreateConditionEntries(tutorialStep.Condition)
            };
        }

        /// <summary>
        /// Walks composite steps depth-first in order and returns one entry per leaf step.
        /// Composite steps themselves produce no entry.
        /// </summary>
        public IEnumerable<ProgressEntry> CreateProgressEntries(TutorialType tutorialType, TutorialStep tutorialStep)
        {
            var progresses = new List<ProgressEntry>();
            if (tutorialStep is CompositeTutorialStep)
            {
                var composite = tutorialStep as CompositeTutorialStep;
                foreach (var step in composite.Steps)
                {
                    progresses.AddRange(CreateProgressEntries(tutorialType, step));
                }
            }
            else
            {
                progresses.Add(CreateProgressEntry(tutorialType, tutorialStep));
            }

            return progresses;
        }

        /// <summary>
        /// Flattens nested composite conditions into id and progress pairs for their leaf
        /// conditions only. A null condition gives an empty list.
        /// </summary>
        private List<ConditionProgress> CreateConditionEntries(ICondition condition)
        {
            var progress = new List<ConditionProgress>();
            if (condition is CompositeCondition)
            {
                var composite = condition as CompositeCondition;
                foreach (var child in composite.Conditions)
                {
                    progress = progress.Concat(CreateConditionEntries(child)).ToList();
                }
            }
            else if (condition != null)
            {
                var conditionProgress = new ConditionProgress();
                conditionProgress.Id = condition.Id;
                conditionProgress.Progress = condition.Progress;
                progress.Add(conditionProgress);
            }

            return progress;
        }
    }
}
