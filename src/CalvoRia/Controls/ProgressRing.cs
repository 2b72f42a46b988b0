/*
 * A circular progress indicator that draws through its own drawable. Colour, background colour,
 * thickness and line cap reach the drawable through bindings to this control's bindable
 * properties. Progress is instead pushed into the drawable's End on each change. With Smooth on
 * and a new value below 1, the change is animated from the value captured just before it;
 * otherwise the arc jumps and redraws at once. Run steps Progress from 0.01 to 1 over a given
 * duration and reports why it stopped: completion, cancellation, or the parent page disappearing.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ValreZo;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CalvoRia.Controls
{
     public class ProgressRing : GraphicsView
     {
          /// <summary>
          /// Drawable shared by the constructor, the change handlers and the animation; its End
          /// sets how far the arc is drawn.
          /// </summary>
          readonly ProgressRingDrawable _drawable;


          /// <summary>
          /// Result of Run: Error when no parent page is found, otherwise the reason the stepping
          /// loop ended.
          /// </summary>
          public enum RunCompletionEnum { Error, AbortedBecausePageDisapeared, Canceled, Completed };




          public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(ProgressRing));
          public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(ProgressRing), Colors.Blue);
          /// <summary>
          /// No default is given, so Progress starts at 0; Run writes values from 0.01 to 1, and
          /// the Smooth path treats 1 as the end.
          /// </summary>
          public static readonly BindableProperty ProgressProperty = BindableProperty.Create("Progress", typeof(double), typeof(ProgressRing));
          public static readonly BindableProperty ThicknessProperty = BindableProperty.Create("Thickness", typeof(float), typeof(ProgressRing), 4f);
          public static readonly BindableProperty SmoothProperty = BindableProperty.Create("Smooth", typeof(bool), typeof(ProgressRing), false);
          public static readonly BindableProperty StrokeLineCapProperty = BindableProperty.Create("StrokeLineCap", typeof(Microsoft.Maui.Graphics.LineCap), typeof(ProgressRing), Microsoft.Maui.Graphics.LineCap.Round);





          public ProgressRing()
          {
               _drawable = new ProgressRingDrawable();
               // Progress is deliberately not bound here, because it goes through
               // OnPropertyChanged so it can be animated instead of copied.
               _drawable.SetBinding(ProgressRingDrawable.ColorProperty, new Binding(ColorProperty.PropertyName, source: this));
               _drawable.SetBinding(ProgressRingDrawable.BackgroundColorProperty, new Binding(BackgroundColorProperty.PropertyName, source: this));
               _drawable.SetBinding(ProgressRingDrawable.ThicknessProperty, new Binding(ThicknessProperty.PropertyName, source: this));
               _drawable.SetBinding(ProgressRingDrawable.StrokeLineCapProperty, new Binding(StrokeLineCapProperty.PropertyName, source: this));
               WidthRequest = HeightRequest = 50;
               Drawable = _drawable;
          }


          /// <summary>
          /// Start point for the animation, captured before the new Progress is stored; for
          /// example, going from 0.3 to 0.5 animates End from 0.3 to 0.5.
          /// </summary>
          double _prevProgress;
          protected override void OnPropertyChanging([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
          {
               base.OnPropertyChanging(propertyName);
               if (propertyName == ProgressProperty.PropertyName)
               {
                    _prevProgress = Progress;
               }
          }
          protected override void OnPropertyChanged(string propertyName = null)
          {
               base.OnPropertyChanged(propertyName);
               // A running animation is aborted before a new one starts, so two "progress"
               // animations never write End at once; values of 1 or more always skip animation so
               // the full ring is drawn immediately.
               if ((propertyName == ProgressProperty.PropertyName) && (Smooth == true) && (Progress < 1))
               {
                    StopAnimation();
                    StartAnimation();
               }
               else if (propertyName == ProgressProperty.PropertyName)
               {
                    _drawable.End = Progress;
                    Invalidate();
               }
          }
          void StopAnimation()
          {
               // The name must match the one used in StartAnimation, or the abort would not find
               // it.
               this.AbortAnimation("progress");
          }
          void StartAnimation()
          {
               // Each frame sets End and redraws, with frames 16 ms apart over 200 ms, easing with
               // SinOut.
               this.Animate
               (
                    "progress",
                    (v) => { _drawable.End = v; Invalidate(); },
                    _prevProgress,
                    Progress,
                    length: 200,
                    rate: 16,
                    easing: Easing.SinOut
               );
          }



          public Color BackgroundColor
          {
               get => (Color)GetValue(BackgroundColorProperty);
               set => SetValue(BackgroundColorProperty, value);
          }
          public Color Color
          {
               get => (Color)GetValue(ColorProperty);
               set => SetValue(ColorProperty, value);
          }
          public double Progress
          {
               get => (double)GetValue(ProgressProperty);
               set => SetValue(ProgressProperty, value);
          }
          public float Thickness
          {
               get => (float)GetValue(ThicknessProperty);
               set => SetValue(ThicknessProperty, value);
          }
          public bool Smooth
          {
               get => (bool)GetValue(SmoothProperty);
               set => SetValue(SmoothProperty, value);
          }
          public LineCap StrokeLineCap
          {
               get => (LineCap)GetValue(StrokeLineCapProperty);
               set => SetValue(StrokeLineCapProperty, value);
          }



          public async Task<RunCompletionEnum> Run(TimeSpan duration, CancellationTokenSource cancellationTokenSource)
          {
               // The page is needed to watch Disappearing; without one, Run returns Error before
               // touching Progress.
               Page LE_page = this.FindParentPage();
               if (LE_page == null)
               {
                    return RunCompletionEnum.Error;
               }

               bool LB_pageDisappeared = false;
               EventHandler LE_eventHandler = null;
               // The handler is declared as null first so the lambda can refer to itself and
               // unsubscribe on its first call.
               LE_eventHandler = (s, e) =>
               {
                    LE_page.Disappearing -= LE_eventHandler;
                    LB_pageDisappeared = true;
               };
               LE_page.Disappearing += LE_eventHandler;

               try
               {
                    // Each of the 100 steps waits one hundredth of the duration, rounded; 5
                    // seconds gives 50 ms per step, and durations under 50 ms round to a delay of
                    // 0.
                    int LI_delay = Convert.ToInt32(Math.Round(duration.TotalMilliseconds / 100));
                    for (int LI = 0; LI < 100;)
                    {
                         if (LB_pageDisappeared == true)
                         {
                              return RunCompletionEnum.AbortedBecausePageDisapeared;
                         }

                         if (cancellationTokenSource.IsCancellationRequested == true)
                         {
                              return RunCompletionEnum.Canceled;
                         }

                         try
                         {
                              // Cancellation throws here, and the exception is swallowed so the
                              // checks below return Canceled rather than letting it escape.
                              await Task.Delay(LI_delay, cancellationTokenSource.Token);
                         }
                         catch (OperationCanceledException)
                         {
                         }

                         if (LB_pageDisappeared == true)
                         {
                              return RunCompletionEnum.AbortedBecausePageDisapeared;
                         }
                         if (cancellationTokenSource.IsCancellationRequested == true)
                         {
                              return RunCompletionEnum.Canceled;
                         }

                         // The increment comes before the division, so the first step shows 0.01
                         // and the hundredth shows exactly 1.
                         Progress = ++LI / 100.0;
                    }

                    if (LB_pageDisappeared == true)
                    {
                         return RunCompletionEnum.AbortedBecausePageDisapeared;
                    }
                    if (cancellationTokenSource.IsCancellationRequested == true)
                    {
                         return RunCompletionEnum.Canceled;
                    }
                    return RunCompletionEnum.Completed;
               }
               finally
               {
                    // When the page did disappear, the handler has already removed itself;
                    // otherwise it is removed here on every exit path.
                    if (LB_pageDisappeared == false)
                    {
                         LE_page.Disappearing -= LE_eventHandler;
                    }
               }
          }
     }
}
