// Stand-in of Silverlight for Windows Phone's System.Windows.Media: brushes and fonts as plain values,
// the visual tree helper, bitmaps (decoded and encoded with ImageSharp) and storyboards, whose
// animations take their To value at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public class Brush : DependencyObject { }
    public class SolidColorBrush : Brush { }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
    }

    public class ImageSource : DependencyObject { }

    public static class VisualTreeHelper
    {
        /// <summary>Throws where the element has no such child.</summary>
        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((FrameworkElement)reference).VisualChildren.ElementAt(childIndex);
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }

        /// <summary>Decodes the stream; throws where it holds no image.</summary>
        public void SetSource(Stream streamSource)
        {
            using (SixLabors.ImageSharp.Image image = SixLabors.ImageSharp.Image.Load(streamSource))
            {
                PixelWidth = image.Width;
                PixelHeight = image.Height;
            }
        }
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }

    public class WriteableBitmap : BitmapSource
    {
        /// <summary>A blank bitmap of the element's size.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            // The transform is ignored; Silverlight renders the element through it.
            FrameworkElement fe = element as FrameworkElement;
            PixelWidth = fe == null ? 0 : (int)fe.ActualWidth;
            PixelHeight = fe == null ? 0 : (int)fe.ActualHeight;
        }
    }

    public static class Extensions
    {
        /// <summary>Encodes the bitmap, at the given size, as JPEG into the stream.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            // The bitmap's pixels and the orientation are ignored: a white picture is written,
            // where Silverlight encodes the bitmap.
            using (Image<Rgba32> image = new Image<Rgba32>(targetWidth, targetHeight, new Rgba32(255, 255, 255)))
            {
                image.Save(targetStream, new SixLabors.ImageSharp.Formats.Jpeg.JpegEncoder { Quality = quality });
            }
        }
    }
}

namespace System.Windows.Media
{
    public class Transform : DependencyObject { }
}

namespace System.Windows.Media.Animation
{
    public enum EasingMode { EaseOut, EaseIn, EaseInOut }

    public interface IEasingFunction { }

    public class ExponentialEase : IEasingFunction
    {
        public EasingMode EasingMode { get; set; }
    }

    public abstract class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
        internal DependencyObject Target;
        internal PropertyPath TargetProperty;
        internal abstract object ToValue { get; }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public IEasingFunction EasingFunction { get; set; }
        internal override object ToValue { get { return To; } }
    }

    public class Storyboard : Timeline
    {
        public List<Timeline> Children { get; } = new List<Timeline>();
        internal override object ToValue { get { return null; } }

        public static void SetTarget(Timeline timeline, DependencyObject value) { timeline.Target = value; }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.TargetProperty = path; }

        /// <summary>Each animation takes its end value at once.</summary>
        public void Begin()
        {
            // Nested Storyboards are skipped; Silverlight runs them.
            foreach (Timeline child in Children)
                if (child.ToValue != null)
                    child.Target.SetValue((DependencyProperty)child.TargetProperty.Parameter, child.ToValue);
        }
    }
}
