/*
 * Binds a Color one way onto an ImageView by tinting its image with that colour as a colour
 * filter.
 */
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;

namespace PersonGenerator.Droid.Bindings;

public class TintColorMvxTargetBinding : MvxTargetBinding<ImageView, Color>
{
    public TintColorMvxTargetBinding(ImageView target) : base(target)
    {
    }

    public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

    protected override void SetValue(Color color)
    {
        // Each new value replaces the filter set by the one before.
        Target.SetColorFilter(color);
    }
}
