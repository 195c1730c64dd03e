/*
 * Fills a popup that offers an enclosure's rechargeable modules as radio options. ProcessData
 * writes the title and content and rebuilds one option row per module from the prefab. It then
 * lays out the table and, at the end of the frame, the outer layout group. SelectedModule reads
 * back whichever option's radio button is checked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Notifications
{
    public class ChargeEnclosureNotification : AbstractNotification<ChargeEnclosureNotificationData>
    {
        public UILabel Title;
        public UILabel Content;
        public UITable SelectionTable;
        public GameObject ChargeOptionPrefab;
        public GalsaNia.Scripts.Layout.LayoutGroup ContentGroup;

        protected ChargeEnclosureNotificationData _data;

        public ChargeModule SelectedModule
        {
            get
            {
                // Returns the Charge of the first checked option, or null when none is checked.
                ChargeOptionViewModel[] options = SelectionTable.GetComponentsInChildren<ChargeOptionViewModel>();
                ChargeOptionViewModel selected = options.FirstOrDefault(c => c.RadioButton.value);
                return selected != null ? selected.Charge : null;
            }
        }

        protected override void ProcessData (ChargeEnclosureNotificationData data)
        {
            _data = data;

            #region Content
            Title.text = data.Title;
            Content.text = data.Content;

            // Unity's Destroy takes effect only at the end of the frame, so the children keep
            // their indexes and this loop reaches each of them.
            for(int i=0; i<SelectionTable.transform.childCount; i++)
            {
                Destroy(SelectionTable.transform.GetChild(i).gameObject);
            }

            foreach (var module in data.Rechargables)
            {
                ChargeOptionViewModel option = NGUITools.AddChild(SelectionTable.gameObject, ChargeOptionPrefab).GetComponent<ChargeOptionViewModel>();
                option.Charge = module;
            }
            #endregion

            SelectionTable.repositionNow = true;
            // The outer group waits until the end of the frame, after the table has been laid out,
            // so it measures the rebuilt table.
            StartCoroutine(DelayedReposition());
        }

        IEnumerator DelayedReposition()
        {
            yield return new WaitForEndOfFrame();
            ContentGroup.repositionNow = true;
        }
    }

    public class ChargeEnclosureNotificationData : INotificationData
    {
        #region INotificationdata
        public string Title
        {
            get;
            set;
        }
        
        public string Content
        {
            get;
            set;
        }

        public ICard ChargeCard { get; set; }
        /// <summary>
        /// ProcessData creates one option row for each module in this sequence.
        /// </summary>
        public IEnumerable<ChargeModule> Rechargables { get; set; }

        public PopupPriority Priority { get; set; }
        
        public bool ShowInForeignPark { get; set; }
        public bool ShowWhenWindowOpen { get { return true; } }
        #endregion


    }
}
