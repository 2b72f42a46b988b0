#pragma warning disable
namespace CommunityToolkit.Maui.Core.Extensions;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Threading;
/// <summary>
/// Provides extension methods for the <see cref="global::Microsoft.Maui.Controls.InputView"/> class.
/// </summary>
[ExcludeFromCodeCoverage]
[GeneratedCode("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
internal static class InputViewExtensions
{
        /// <summary>------
        /// Defines a <see cref="global::Microsoft.Maui.Graphics.Color"/> change animation that is applied to a <see cref="global::Microsoft.Maui.Controls.InputView"/>.
        /// </summary>
        /// <param name="element">The target <see cref="global::Microsoft.Maui.Controls.InputView"/> on which to add generated code.</param>
        /// <param name="color">The target <see cref="global::Microsoft.Maui.Graphics.Color"/> to apply to the <see cref="element"/>.</param>
        /// <param name="rate">The rate at which a step of the animation advances.</param>
        /// <param name="length">The dation of the animation.</param>
        /// <param name="easing">The <see cref="global::Microsoft.Maui.Easing"/> to apply to the animation.</param>
        /// <param name="token"> A <see cref="global::System.Threading.CancellationToken" /> to be used to signal cancellation of the underlying animation.</param>
        /// <returns>Task which Result gets set to false if the animation was not applied on the element, and true otherwise.</returns>
        public static Task<bool> TextColorTo(this global::Microsoft.Maui.Controls.InputView element, global::Microsoft.Maui.Graphics.Color color, uint rate = 16, uint length = 250, global::Microsoft.Maui.Easing? easing = null, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            ArgumentNullException.ThrowIfNull(element);
            ArgumentNullException.ThrowIfNull(color);
            if (element is not global::Microsoft.Maui.Controls.InputView styledView)
                throw new ArgumentException("Element must implement ITextStyle", nameof(element));

            if (styledView.TextColor is null)
                styledView.TextColor = global::Microsoft.Maui.Graphics.Colors.Transparent;

            var tcs = new TaskCompletionSource<bool>();

            try
            {
                var animation = new global::Microsoft.Maui.Controls.Animation()
                {
                    { 0d, 1d, RedAnimation(a: element, b:color.Red) },
                    { 0d, 1d, GreenAnimation(a: element, b:color.Green) },
                    { 0d, 1d, BlueAnimation(a: element, b:color.Blue) },
                    { 0d, 1d, AlphaAnimation(a: element, b:color.Alpha) },
                };
                animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_,_)=> tcs.SetResult(true), () => false);
            } 		catch (ArgumentException e)
            {
                global::System.Diagnostics.Trace.WriteLine($"{e.GetType().Name} thrown in {typeof(InputViewExtensions).FullName}: {e.Message}");
                tcs.SetResult(false);
                /* Sometimes the view is already disposed when the generated function is executing.
                 * In this case catch the ArgumentException thrown by the `Commit` and return false.
                 * Adding the catch to the generated function by this generator, since it should not require any changes for the users.
                 */
            }
            return tcs.Task.WaitAsync(token);
        }
        /// <summary>------
        /// Animation for the Red attribute of the element <see cref="global::Microsoft.Maui.Graphics.Color"/>.
        /// </summary>
        /// <param name="a">The target <see cref="global::Microsoft.Maui.Controls.InputView"/> animation to apply the targetted color to.</param>
        /// <param name="b">The target <see cref="float"/> to apply to the Red attribute.</param>
        /// <returns><see cref="global::Microsoft.Maui.Controls.Animation"/> animating just the Red attribute of the element <see cref="global::Microsoft.Maui.Graphics.Color"/>.</returns>
        internal static global::Microsoft.Maui.Controls.Animation RedAnimation(global::Microsoft.Maui.Controls.InputView a, float b) => new(v => a.TextColor = a.TextColor.WithRed(v), a.TextColor.Red, b);
        /// <summary>------
        /// Animation for the Green attribute of the element <see cref="global::Microsoft.Maui.Graphics.Color"/>.
        /// </summary>
        /// <param name="a">The target <see cref="global::Microsoft.Maui.Controls.InputView"/> animation to apply the targetted color to.</param>
        /// <param name="b">The target <see cref="float"/> to apply to the Green attribute.</param>
        /// <returns><see cref="global::Microsoft.Maui.Controls.Animation"/> animating just the Green attribute of the element <see cref="global::Microsoft.Maui.Graphics.Color"/>.</returns>
        internal static global::Microsoft.Maui.Controls.Animation GreenAnimation(global::Microsoft.Maui.Controls.InputView a, float b) => new(v => a.TextColor = a.TextColor.WithGreen(v), a.TextColor.Green, b);
        /// <summary>------
        /// Animation for the Blue attribute of the element <see cref="global::Microsoft.Maui.Graphics.Color"/>.
        /// </summary>
        /// <param name="a">The target <see cref="global::Microsoft.Maui.Controls.InputView"/> animation to apply the targetted color to.</param>
        /// <param name="b">The target <see cref="float"/> to apply to the Blue attribute.</param>
        /// <returns><see cref="global::Microsoft.Maui.Controls.Animation"/> animating just the Blue attribute of the element <see cref="global::Microsoft.Maui.Graphics.Color"/>.</returns>
        internal static global::Microsoft.Maui.Controls.Animation BlueAnimation(global::Microsoft.Maui.Controls.InputView a, float b) => new(v => a.TextColor = a.TextColor.WithBlue(v), a.TextColor.Blue, b);
        /// <summary>------
        /// Animation for the Alpha attribute of the element <see cref="global::Microsoft.Maui.Graphics.Color"/>.
        /// </summary>
        /// <param name="a">The target <see cref="global::Microsoft.Maui.Controls.InputView"/> animation to apply the targetted color to.</param>
        /// <param name="b">The target <see cref="float"/> to apply to the Alpha attribute.</param>
        /// <returns><see cref="global::Microsoft.Maui.Controls.Animation"/> animating just the Alpha attribute of the element <see cref="global::Microsoft.Maui.Graphics.Color"/>.</returns>
        internal static global::Microsoft.Maui.Controls.Animation AlphaAnimation(global::Microsoft.Maui.Controls.InputView a, float b) => new(v => a.TextColor = a.TextColor.WithAlpha((float)v), a.TextColor.Alpha, b);
}
#pragma warning restore
