/*
 * When a category is selected, waits until the end of the frame, then scans the
 * CardConfigurationComponents on and below this object and passes the first one whose UIToggle is
 * on to ShopWindow to filter cards. If no toggle is on, nothing is filtered.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using UnityEngine;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Utils;

internal class CategoryProvider : MonoBehaviour
{
    public ShopWindow ShopWindow;
    public UIToggle MainTab;

    public void CategorySelected()
    {
        StartCoroutine(CategorySelectedDelayed());
    }

    IEnumerator CategorySelectedDelayed()
    {
        // Reading is deferred to the end of the current frame, so toggle values changed earlier in
        // that frame are seen.
        yield return new WaitForEndOfFrame();
        CardConfigurationComponent[] subCategories = gameObject.GetComponentsInChildren<CardConfigurationComponent>();

        foreach (CardConfigurationComponent comp in subCategories)
        {
            UIToggle toggle = comp.gameObject.GetComponent<UIToggle>();
            if (toggle.value)
            {
                ShopWindow.OnFilterCardsByConfigurationComponent(comp);
                break;
            }
        }
    }
}
