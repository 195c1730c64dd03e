// Stand-in for the MobileAppTracking (MAT) SDK's install tracking: logs with Debug.Log.
using UnityEngine;

namespace MATSDK
{
    public static class MATBinding
    {
        public static void Init(string advertiserId, string conversionKey)
        {
            Debug.Log("MAT: init " + advertiserId);
        }

        public static void SetExistingUser(bool isExistingUser)
        {
            Debug.Log("MAT: existing user " + isExistingUser);
        }

        public static void MeasureSession()
        {
            Debug.Log("MAT: session measured");
        }
    }
}
