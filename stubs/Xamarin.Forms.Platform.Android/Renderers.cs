// Stand-in for Xamarin.Forms' Android renderer base classes (the real ones need a device): what
// src/Droid/Renderers derive from and call. The renderers register (HeadlessPlatform.Init), but the
// headless platform draws nothing, so it creates none and hands none an element.
using System;
using System.ComponentModel;
using AContext = Android.Content.Context;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        /// <summary>
        /// With no setter or constructor, NewElement is always null here, and there is no
        /// OldElement, whereas in Forms both carry the elements passed to OnElementChanged.
        /// </summary>
        public TElement NewElement { get; }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color)
            => new global::Android.Graphics.Color((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }

    public class VisualElementRenderer<TElement> : global::Android.Views.View where TElement : VisualElement
    {
        public VisualElementRenderer(AContext context) : base(context) { }

        public TElement Element { get; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public class EntryRenderer : AppCompat.ViewRenderer<Entry, global::Android.Widget.EditText>
    {
        public EntryRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (Control == null && e.NewElement != null) SetNativeControl(new global::Android.Widget.EditText(Context));
            base.OnElementChanged(e);
        }
    }

    public class EditorRenderer : AppCompat.ViewRenderer<Editor, global::Android.Widget.EditText>
    {
        public EditorRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            if (Control == null && e.NewElement != null) SetNativeControl(new global::Android.Widget.EditText(Context));
            base.OnElementChanged(e);
        }
    }

    public class LabelRenderer : AppCompat.ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            if (Control == null && e.NewElement != null) SetNativeControl(new global::Android.Widget.TextView(Context));
            base.OnElementChanged(e);
        }
    }

    public class ProgressBarRenderer : AppCompat.ViewRenderer<ProgressBar, global::Android.Widget.ProgressBar>
    {
        public ProgressBarRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<ProgressBar> e)
        {
            if (Control == null && e.NewElement != null) SetNativeControl(new global::Android.Widget.ProgressBar(Context));
            base.OnElementChanged(e);
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(AContext context) : base(context) { }

        public TNativeView Control { get; private set; }

        /// <summary>
        /// This only stores the control. In Forms, SetNativeControl also adds it as the renderer's
        /// child view.
        /// </summary>
        protected void SetNativeControl(TNativeView control) => Control = control;
    }
}
