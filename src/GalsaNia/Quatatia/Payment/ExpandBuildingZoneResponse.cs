/*
 * Result of the park-expansion payment call. It carries the shared payment fields plus the updated
 * park value object, which is exposed through a public data property backed by a private field.
 */
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using System;
using UnityEngine;


namespace GalsaNia.Quatatia.Payment
{
    public class ExpandBuildingZoneResponse : PaymentResponse
    {
        private VOPark _data;

        public ExpandBuildingZoneResponse() { }

        public VOPark data
        {
            get { return _data; }

            set
            {
                try
                {
                    _data = value;
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.InnerException + "   ");
                }
            }
        }
    }
}
