/*
 * Starts the tracking SDK on Awake and measures a session; the first run on a device sets a
 * PlayerPrefs flag and can mark the user as existing, and any failure is ignored.
 */
using System;
using MATSDK;
using UnityEngine;


public class MobileAppTrackingManager : MonoBehaviour
{
		
		private const string AdvertiserId = "YOUR_ADVERTISER_ID";
		private const string ConversionKey = "YOUR_CONVERSION_KEY";
	
	void Awake() {
		Track();
	}
	
	public static void Track(bool userExist = false) {
		try {
			MATBinding.Init(AdvertiserId, ConversionKey);
			if (!UnityEngine.PlayerPrefs.HasKey("trackedByMAT")) {
				if (userExist) {
					MATBinding.SetExistingUser(true);
				}
				UnityEngine.PlayerPrefs.SetInt("trackedByMAT", 1);
			}
			MATBinding.MeasureSession();
		} catch (Exception) {
		}
	}
	
}
