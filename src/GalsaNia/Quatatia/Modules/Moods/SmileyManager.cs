/*
 * Shows short-lived smiley sprites where moods change. Awake subscribes to mood and park-switch
 * messages and maps each supported transition key to a sprite name. OnMoodChanged looks up the
 * sprite and spawns a child object, and Update counts each object's lifetime down and destroys it
 * at zero. Changes are shown only while the last ParkSwitchedMessage marked the park as the
 * player's own.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Moods {
	public class SmileyManager : MonoBehaviour {
		private IMessageBus _messageBus;

		public GameObject SmileyPrefab;
		public Camera GameCam;
		public Camera UICam;
		/// <summary>
		/// Lifetime given to each new smiley, counted in seconds of Time.deltaTime. At 0, a smiley
		/// is destroyed on its first Update.
		/// </summary>
		public float lifetime = 0;
		private Dictionary<string, string> _spriteNames = new Dictionary<string, string>();
		private bool _showChanges = true;

		public string HAPPY_to_VERY_HAPPY = "up_mood01";
		public string NEUTRAL_to_HAPPY = "up_mood02";
		public string SAD_to_NEUTRAL = "up_mood03";
		public string VERY_HAPPY_to_HAPPY = "down_mood02";
		public string HAPPY_to_NEUTRAL = "down_mood03";
		public string NEUTRAL_to_SAD = "down_mood04";

		private List<SmileyBehaviour> _smileys = new List<SmileyBehaviour>();

		private void Awake() {
			var sl = ServiceLocator.Instance;
			_messageBus = sl.GetService<IMessageBus>();
			_messageBus.Subscribe<MoodChanged>(OnMoodChanged);

			_messageBus.Subscribe<ParkSwitchedMessage>(this.OnParkSwitched);
			
			// Prepopulate sprite names
			_spriteNames[GetHappynessTransitionName(Happyness.HAPPY, Happyness.VERY_HAPPY)] = HAPPY_to_VERY_HAPPY;
			// The sprite fields are read only here, so edits made to them after Awake are not
			// picked up.
			_spriteNames[GetHappynessTransitionName(Happyness.NEUTRAL, Happyness.HAPPY)] = NEUTRAL_to_HAPPY;
			_spriteNames[GetHappynessTransitionName(Happyness.SAD, Happyness.NEUTRAL)] = SAD_to_NEUTRAL;
			_spriteNames[GetHappynessTransitionName(Happyness.VERY_HAPPY, Happyness.HAPPY)] = VERY_HAPPY_to_HAPPY;
			_spriteNames[GetHappynessTransitionName(Happyness.HAPPY, Happyness.NEUTRAL)] = HAPPY_to_NEUTRAL;
			_spriteNames[GetHappynessTransitionName(Happyness.NEUTRAL, Happyness.SAD)] = NEUTRAL_to_SAD;
		}

		private void Update() {
			if (_smileys.Count > 0) {
				float dt = Time.deltaTime;
				foreach (SmileyBehaviour smiley in _smileys) {
					smiley.lifetime -= dt;
					if (smiley.lifetime <= 0) {
						NGUITools.Destroy(smiley.gameObject);
					}
				}
				// Removal runs after the loop because changing a List during foreach throws, and
				// the same lifetime test drops exactly the destroyed entries.
				_smileys.RemoveAll(each => each.lifetime <= 0);
			}
		}

		private void OnParkSwitched(ParkSwitchedMessage m) {
			this._showChanges = m.IsOwn;
		}

		private void OnMoodChanged(MoodChanged moodChanged) {
			if (!_showChanges) {
				return;
			}

			string spriteName = SelectSpriteName(moodChanged.oldMood, moodChanged.newMood);
			if (spriteName != null) {
				SpawnSmiley(spriteName, moodChanged.location);
			}
		}

		private string SelectSpriteName(Happyness from, Happyness to) {
			// Keys are built from enum names, so NEUTRAL to HAPPY gives "NEUTRAL_to_HAPPY".
			// Unmapped transitions, such as SAD to HAPPY or an unchanged mood, return null and
			// spawn nothing.
			string key = GetHappynessTransitionName(from, to);
			if (_spriteNames.ContainsKey(key)) {
				return _spriteNames[key];
			}
			return null;
		}

		private string GetHappynessTransitionName(Happyness from, Happyness to) {
			return from.ToString() + "_to_" + to.ToString();
		}

		private void SpawnSmiley(string spriteName, Cell location) {
			// The prefab is instantiated as a child of this object, and its first child sprite
			// gets the chosen name. The added SmileyBehaviour receives both cameras and the mood's
			// cell.
			GameObject smileyGo = NGUITools.AddChild(gameObject, SmileyPrefab);
			smileyGo.GetComponentInChildren<UISprite>().spriteName = spriteName;
			SmileyBehaviour smiley = smileyGo.AddComponent<SmileyBehaviour>();
			smiley.GameCam = GameCam;
			smiley.UICam = UICam;
			smiley.cell = location;
			smiley.lifetime = lifetime;
			_smileys.Add(smiley);
		}
	}
}
