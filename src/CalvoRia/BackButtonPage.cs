/*
 * A ContentPage whose back button first asks a static pre-handler shared by all pages, then any
 * BackButtonPressed subscriber, and only then falls back to default navigation.
 */
using ZalvoVex.PlatformMaui;
using static CalvoRia.PenguinToTunnel;
using System;

namespace CalvoRia
{
  public class BackButtonPage : ContentPage
  {
    public event EventHandler BackButtonPressed;
    public static PreBackButtonPressedDelegate PreBackButtonPressed { get; internal set; }

    protected override bool OnBackButtonPressed()
    {
      var handled1 =
        PreBackButtonPressed?.Invoke() ?? false;
      // Returning true marks the press as consumed, so the page stays open.
      if (handled1)
        return true;

      if (BackButtonPressed != null)
      {
        BackButtonPressed?.Invoke(this, EventArgs.Empty);
        return true;
      }

      return base.OnBackButtonPressed();
    }

    public BackButtonPage() : base()
    {
      Api.SetUseSafeArea(this);
      HideSoftInputOnTapped = true;
    }
  }
}
