/*
 * Draws a circular progress ring on a MAUI canvas: a full track ellipse plus an arc from Start to
 * End, both fractions of a turn. Colour, thickness and line cap are bindable; Start, End and
 * IsClockwise are plain properties. Once End reaches 1, Draw strokes a single ellipse in Color
 * instead; CalculateEndAngle turns the fractions into the arc's end angle.
 */
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

namespace CalvoRia.Controls;

public class ProgressRingDrawable : BindableObject, IDrawable
{
    /// <summary>
    /// No default is given, so BackgroundColor stays null until set, and Draw then uses Color at
    /// 20% alpha for the track.
    /// </summary>
    public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(ProgressRingDrawable));

    public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ProgressRingDrawable), Colors.Blue);

    public static readonly BindableProperty ThicknessProperty = BindableProperty.Create(nameof(Thickness), typeof(float), typeof(ProgressRingDrawable), 4f);

    public static readonly BindableProperty StrokeLineCapProperty = BindableProperty.Create(nameof(StrokeLineCap), typeof(LineCap), typeof(ProgressRingDrawable), LineCap.Round);

    public double Start { get; set; }

    public double End { get; set; }

    public bool IsClockwise { get; set; }

    public Color BackgroundColor
    {
        get
        {
            return (Color)GetValue(BackgroundColorProperty);
        }
        set
        {
            SetValue(BackgroundColorProperty, value);
        }
    }

    public Color Color
    {
        get
        {
            return (Color)GetValue(ColorProperty);
        }
        set
        {
            SetValue(ColorProperty, value);
        }
    }

    public float Thickness
    {
        get
        {
            return (float)GetValue(ThicknessProperty);
        }
        set
        {
            SetValue(ThicknessProperty, value);
        }
    }

    public LineCap StrokeLineCap
    {
        get
        {
            return (LineCap)GetValue(StrokeLineCapProperty);
        }
        set
        {
            SetValue(StrokeLineCapProperty, value);
        }
    }

    public ProgressRingDrawable()
		=> Start = 0.25;

	public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        canvas.StrokeLineCap = StrokeLineCap;
        // Shrinking the ellipse by Thickness and offsetting it by half of that keeps the whole
        // stroke, which is centred on the path, inside the rect.
        float width = dirtyRect.Width - Thickness;
        float height = dirtyRect.Height - Thickness;
        float num = Thickness / 2f;
        float num2 = num;
        // Clamps End and writes it back, so a caller reading End afterwards sees the clamped
        // value.
        End = ((End < 0.0) ? 0.0 : ((End > 1.0) ? 1.0 : End));
        if (End < 1.0)
        {
            canvas.StrokeColor = ((BackgroundColor == null) ? Color.WithAlpha(0.2f) : BackgroundColor);
            canvas.StrokeSize = Thickness * 0.9f;
            canvas.DrawEllipse(num, num2, width, height);
            canvas.StrokeColor = Color;
            canvas.StrokeSize = Thickness;
            canvas.DrawArc(num, num2, width, height, (float)Start * 360f, CalculateEndAngle(), clockwise: true, false);
        }
        else
        {
            canvas.StrokeColor = Color;
            canvas.StrokeSize = Thickness;
            canvas.DrawEllipse(num, num2, width, height);
        }
    }

    private float CalculateEndAngle()
    {
        // Example: Start 0.25 and End 0.5 give -90, which wraps to 270; a result at or above 0 is
        // returned as is.
        float num = (float)(Start - End) * 360f;
        return (!(num < 0f)) ? num : (360f + num);
    }
}
