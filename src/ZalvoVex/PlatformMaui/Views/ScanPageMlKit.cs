/*
 * Runs a modal barcode-scanning page. The constructor builds a back-facing camera view, adds it to
 * the page grid and turns the camera on each time the page appears. The first non-empty detected
 * value, with the optional prefix in front, goes to the optional validator; if accepted, the page
 * pops itself, passes the code to the result callback and re-enables the calling button. Cancel
 * runs the same teardown but passes null. The detection handler detaches itself while it runs and
 * reattaches only while the camera is still enabled.
 */
using MercatorApi;
using System;
using System.Linq;
using BarcodeScanning;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel;
using Color = Microsoft.Maui.Graphics.Color;

namespace ZalvoVex.PlatformMaui.Views;

public partial class ScanPageMlKit : ContentPage
{
    /// <summary>
    /// Returning false rejects the code and keeps scanning; the label lets the validator show a
    /// message, and the handler hides it before each call.
    /// </summary>
    public delegate bool DelegateBool1string1label(string barcode, Label label);
    public delegate void DelegateVoid1string(string s);
    INavigation Navigation;
    Button CallingButton;
    DelegateVoid1string DelegateSetReturnValue;
    CameraView objCameraView;

    internal ScanPageMlKit(
    ApiLangues langue,
        INavigation navigation,
        Button callingButton,
        Color cancelButtonTextColor,
        Color cancelButtonBackgroundColor,
        string title = null,
        DelegateVoid1string delegateSetResult = null,
        string prefix = null,
        DelegateBool1string1label delegateValidate = null,
        BarcodeFormats formats = BarcodeFormats.All)
    {
        InitializeComponent();
        Navigation = navigation;
        DelegateSetReturnValue = delegateSetResult;
        CallingButton = callingButton;
        btnCancel.Text = MercatorApi.Api.Iif_langue(langue, 1);
        btnCancel.TextColor = cancelButtonTextColor;
        btnCancel.BackgroundColor = cancelButtonBackgroundColor;
        btnCancel.Clicked += async (s, e) =>
        {
            objCameraView.CameraEnabled = false;
            await Navigation.PopModalAsync();
            DelegateSetReturnValue?.Invoke(null);
            if (CallingButton != null) CallingButton.IsEnabled = true;
            objCameraView.Handler?.DisconnectHandler();
        };
        // Both exit paths call PopModalAsync on this navigation, so Cancel is hidden when there is
        // none.
        btnCancel.IsVisible = Navigation != null;
        if (title != null)
        {
            labelTitle.Text = title;
            labelTitle.IsVisible = true;
        }
        objCameraView = new CameraView
        {
            CaptureQuality = CaptureQuality.Medium,
            ForceInverted = true,
            TapToFocusEnabled = true,
            BarcodeSymbologies = formats,
            AimMode = true,
            VibrationOnDetected = true,
            CameraFacing = CameraFacing.Back
        };
        grid.Add(objCameraView, column: 0, row: 1);
        Appearing += (s, e) => { objCameraView.CameraEnabled = true; };
        // Declared as null first so the lambda can refer to itself to unsubscribe and resubscribe.
        EventHandler<OnDetectionFinishedEventArg> detectionHandler = null;
        detectionHandler = async (s, e) =>
        {
            // A detection arriving while this one awaits the pop therefore finds no handler and is
            // not processed.
            objCameraView.OnDetectionFinished -= detectionHandler;
            try
            {
                if (e.BarcodeResults.Any(p => !string.IsNullOrEmpty(p.RawValue)))
                {
                    string code = prefix + e.BarcodeResults.First(p => !string.IsNullOrEmpty(p.RawValue)).RawValue;
                    labelError.IsVisible = false;
                    // After a rejection the camera stays enabled, so the finally block reattaches
                    // the handler and scanning goes on.
                    if (delegateValidate != null && !delegateValidate(code, labelError)) return;

                    objCameraView.CameraEnabled = false;
                    await Navigation.PopModalAsync();
                    DelegateSetReturnValue?.Invoke(code);
                    if (CallingButton != null) CallingButton.IsEnabled = true;
                    objCameraView.Handler?.DisconnectHandler();
                }
            }
            finally
            {
                // Once a code is accepted the camera is off, so the handler stays detached.
                if (objCameraView.CameraEnabled) objCameraView.OnDetectionFinished += detectionHandler;
            }
        };
        objCameraView.OnDetectionFinished += detectionHandler;
    }
}
