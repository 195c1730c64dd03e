/*
 * Shows a one-button info box. Setup sets the message and button text, stores an optional callback
 * and shows the background; OnClose runs the callback, if any, and hides it again. Awake registers
 * the instance and starts hidden.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;

public class PaymentInfoGUI : MonoBehaviour
{
    #region Fields

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public Transform Background;

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel ButtonLabel;

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1401:FieldsMustBePrivate",
        Justification = "Reviewed.")]
    public UILabel TextLabel;

    /// <summary>
    /// Replaced on every Setup and kept after closing, so another OnClose without a new Setup runs
    /// the same callback again.
    /// </summary>
    private Action callback;

    #endregion

    #region Public Properties

    public static PaymentInfoGUI Instance { get; private set; }

    #endregion

    #region Public Methods and Operators

    public void OnClose()
    {
        if (this.callback != null)
        {
            // The callback runs before the box is hidden.
            this.callback();
        }

        this.Background.gameObject.SetActive(false);
    }

    public void Setup(string labelText, string buttonText, Action callback = null)
    {
        this.TextLabel.text = labelText;
        this.ButtonLabel.text = buttonText;
        this.callback = callback;

        this.Background.gameObject.SetActive(true);
    }

    #endregion

    #region Methods

    private void Awake()
    {
        Instance = this;
        // Hidden until the first Setup call.
        this.Background.gameObject.SetActive(false);
    }
    
    #endregion
}
