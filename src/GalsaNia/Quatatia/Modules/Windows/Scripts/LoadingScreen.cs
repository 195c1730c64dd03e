/*
 * Shows a loading overlay with animated trailing dots and a localized "loading park" text that
 * includes the user name once the user and settings are available. ShowLoadingScreenMessage and
 * HideLoadingScreenMessage switch it on and off. Show may supply a user name or localization key
 * that overrides the default text. The waiting and the dot cycle run as coroutines started in
 * Awake and OnShow.
 */
using System.Collections.Generic;
using System.Collections;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using UnityEngine;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts
{
    public class LoadingScreen : MonoBehaviour
    {
        public UILabel Label;
        public float DotDelay;
        /// <summary>
        /// Maximum number of dots in one cycle; it also sets how many spaces the "dots" token
        /// reserves.
        /// </summary>
        public int DotCount = 3;

        private IMessageBus _bus;
        private IUserManager _user;
        private ILocalization _loca;
        private ISettingsManager _settings;

        private string _userNameOverride;
        private string _messageOverride;

        private void Awake()
        {
            IServiceLocator locator = ServiceLocator.Instance;
            _bus = locator.GetService<IMessageBus>();
            _user = locator.GetService<IUserManager>();
            _loca = locator.GetService<ILocalization>();
            _settings = locator.GetService<ISettingsManager>();
            _bus.Subscribe<ShowLoadingScreenMessage>(OnShow);
            _bus.Subscribe<HideLoadingScreenMessage>(OnHide);

            StartCoroutine(DisplayDots());
            if (Label != null)
                StartCoroutine(WaitForUserName());
        }

        private IEnumerator DisplayDots()
        {
            int i = 0;

            while (gameObject.activeInHierarchy)
            {
                // Strips the previous dots and spaces, then pads back to DotCount characters so
                // the text width stays fixed. With DotCount 3 and i = 1, the suffix is one dot and
                // two spaces; i runs 0, 1, 2, 3 and then wraps to 0.
                Label.text = Label.text.TrimEnd(' ', '.') + new string('.', i) + new string(' ', DotCount - i);

                if (i < DotCount)
                {
                    i++;
                }
                else
                {
                    i = 0;
                }

                yield return new WaitForSeconds(DotDelay);
            }
        }

        /// <summary>
        /// Returns DotCount spaces, passed as the "dots" token so the first localized text already
        /// reserves room for the dots.
        /// </summary>
        private string GetDotSpaces()
        {
            string s = string.Empty;
            for (int i = 0; i < DotCount; i++)
            {
                s += " ";
            }
            return s;
        }

        private IEnumerator WaitForUserName()
        {
            // Polls once per frame until both user and settings exist, unless an override name
            // makes them unnecessary.
            while ((_user.User == null || _settings.Settings == null) && string.IsNullOrEmpty(_userNameOverride))
                yield return null;
            SetUserName();
        }

        private void SetUserName()
        {
            var tokens = new Dictionary<string, string>();
            // An override name comes first; otherwise the real username is used only if it has
            // been validated, and if not, no "user" token is added.
            if (!string.IsNullOrEmpty(_userNameOverride))
            {
                tokens.Add("user", _userNameOverride);
            }
            else if (_settings.Settings.UsernameValidated)
            {
                tokens.Add("user", _user.User.Username);
            }
            tokens.Add("dots", GetDotSpaces());
            // "dots" is always present, so a count above 1 means a "user" token was added and the
            // "_username" key variant is chosen.
            var id = "game_module_load_park" + (tokens.Count > 1 ? "_username" : string.Empty);
            if (!string.IsNullOrEmpty(_messageOverride))
            {
                // A non-empty message override replaces the key entirely, while the tokens stay
                // the same.
                id = _messageOverride;
            }
            _loca.GetStringLazyInit(Label, lab => lab.text, id, tokens);
        }

        private void OnHide(HideLoadingScreenMessage obj)
        {
            Logger.Log("Hide LoadingScreen " + Time.realtimeSinceStartup);
            gameObject.SetActive(false);
        }

        private void OnShow(ShowLoadingScreenMessage obj)
        {
            // The overrides are stored before activation and stay in effect until the next show
            // message replaces them.
            _userNameOverride = obj.UserName;
            _messageOverride = obj.Message;
            gameObject.SetActive(true);
            if (Label != null)
            {
                if ((_user.User == null || _settings.Settings == null) && string.IsNullOrEmpty(_userNameOverride))
                {
                    StartCoroutine(WaitForUserName());
                }
                else
                {
                    SetUserName();
                }
            }
        }
    }
}
