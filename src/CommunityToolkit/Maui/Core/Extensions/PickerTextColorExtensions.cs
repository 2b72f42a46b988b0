namespace CommunityToolkit.Maui.Core.Extensions;

using Microsoft.Maui.Controls;

/// <summary>
/// Extension Methods for TextColorGenerator
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class PickerTextColorExtensions
{
	/// <summary>
	/// Transitions the <see cref="Picker.TextColor"/> property of a <see cref="Picker"/> object from its current color to a new color.
	/// </summary>
	/// <param name="element">The <see cref="Picker"/> object for which you want to transition its <see cref="Picker.TextColor"/>.</param>
	/// <param name="color">The destination color for the transition.</param>
	/// <param name="rate">The duration of the animation is this value times the previously specified number of frames.</param>
	/// <param name="length">The length of the animation in milliseconds.</param>
	/// <param name="easing">The type of easing to use.</param>
	/// <param name="token">The optional <see cref="CancellationToken"/> for the animation.</param>
	/// <returns>
	/// Returns a <see cref="Task{Result}"/> that represents the animation.
	/// The result of the task is <see langword="true"/> if the animation finished,
	/// or <see langword="false"/> if it was interrupted.
	/// </returns>
	public static Task<bool> TextColorTo(this Picker element, Microsoft.Maui.Graphics.Color color, uint rate = 16, uint length = 250, Microsoft.Maui.Easing? easing = null, CancellationToken token = default)
	{
		// A cancelled token throws here, before TextColor or any animation is touched.
		token.ThrowIfCancellationRequested();
		ArgumentNullException.ThrowIfNull(element);
		ArgumentNullException.ThrowIfNull(color);

		var tcs = new TaskCompletionSource<bool>();

		if (element is null)
		{
			throw new ArgumentException("Element must implement ITextStyle", nameof(element));
		}
		
		// The channel animations read their start values from TextColor, so a null colour starts
		// from transparent.
		if (element.TextColor == null)
		{
			element.TextColor = Microsoft.Maui.Graphics.Colors.Transparent;
		}

		try
		{
			// Create an animation that starts with the element's current `TextColor` and animate each component 
			var animation = new Microsoft.Maui.Controls.Animation();
			// Each channel animation captures its start value here and spans the whole 0 to 1
			// range, so all four channels move in step.
			animation.Add(0, 1, AnimateRedTextColor(element, color.Red));
			animation.Add(0, 1, AnimateGreenTextColor(element, color.Green));
			animation.Add(0, 1, AnimateBlueTextColor(element, color.Blue));
			animation.Add(0, 1, AnimateAlphaTextColor(element, color.Alpha));

			// Reusing the same animation name for every call on one element ties them to a single
			// handle.
			animation.Commit(element, "TextColorTo", rate, length, easing, (_, aborted) => tcs.SetResult(!aborted), (Func<bool>?) null);
		}
		catch (ArgumentException e)
		{
			// An ArgumentException is logged and reported as a false result instead of being
			// thrown.
			System.Diagnostics.Trace.WriteLine($"{e.GetType().Name} thrown in {typeof(PickerTextColorExtensions).FullName}: {e.Message}");
			tcs.SetResult(false);
		}

		// The token only ends this wait with OperationCanceledException; the animation is never
		// given it.
		return tcs.Task.WaitAsync(token);
	}
	/// <summary>
	/// Each step rewrites one channel of the current colour and keeps the others, so red from 0.2
	/// to 1.0 is 0.6 halfway with linear easing.
	/// </summary>
	internal static Animation AnimateRedTextColor(Picker @this, float to) => new Animation(v => @this.TextColor = @this.TextColor.WithRed(v), @this.TextColor.Red, to);
	internal static Animation AnimateGreenTextColor(Picker @this, float to) => new Animation(v => @this.TextColor = @this.TextColor.WithGreen(v), @this.TextColor.Green, to);
	internal static Animation AnimateBlueTextColor(Picker @this, float to) => new Animation(v => @this.TextColor = @this.TextColor.WithBlue(v), @this.TextColor.Blue, to);
	internal static Animation AnimateAlphaTextColor(Picker @this, float to) => new Animation(v => @this.TextColor = @this.TextColor.WithAlpha((float)v), @this.TextColor.Alpha, to);
}
