// Stand-in for the phone's Silverlight runtime: what the app and its views use, what the host
// (the example or a test) calls to drive it, and a XAML reader that builds a view from the XAML
// that the app embeds, by reflection over the types of this stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Phone.Controls;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            // A new app is a new process on the phone: nothing queued or ticking is left.
            Current = this;
            Dispatcher.Reset();
        }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public IList ApplicationLifetimeObjects { get; } = new ArrayList();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator) => Xaml.Load(component, resourceLocator.OriginalString);

        // True when a handler marked the unhandled exception handled.
        internal bool Handled()
        {
            var args = new ApplicationUnhandledExceptionEventArgs();
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public static class MessageBox
    {
        // Printed, as the phone's screen would show it.
        public static void Show(string messageBoxText) => Console.WriteLine(messageBoxText);
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public class DependencyObject
    {
        public Dispatcher Dispatcher => Dispatcher.UI;
    }

    public class UIElement : DependencyObject
    {
        public double Opacity { get; set; } = 1;
        public event EventHandler<GestureEventArgs> Tap;

        // Host: the user taps the element.
        public void RaiseTap() => Tap?.Invoke(this, new GestureEventArgs());
    }

    public class FrameworkElement : UIElement
    {
        // The x:Name entries of the view whose root this is.
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public object FindName(string name) => Names.GetValueOrDefault(name);
    }

    internal static class Xaml
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] Presentation = { "System.Windows", "System.Windows.Controls", "System.Windows.Media" };
        static readonly string[] ContentProperties = { "Children", "Buttons", "Content" };

        static XElement Read(Assembly assembly, string name)
        {
            using (var stream = assembly.GetManifestResourceStream(name))
            {
                return stream == null ? null : XElement.Load(stream);
            }
        }

        // The x:Class of a view of the running app, or null when it has no such view.
        internal static Type ClassOf(string name)
        {
            var assembly = Application.Current.GetType().Assembly;
            var root = Read(assembly, name);
            return root == null ? null : assembly.GetType(root.Attribute(X + "Class").Value);
        }

        // locator: "/Assembly;component/View.xaml"
        internal static void Load(object component, string locator)
        {
            var parts = locator.TrimStart('/').Split(";component/");
            Build(component, Read(Assembly.Load(parts[0]), parts[1]), component);
        }

        static void Build(object target, XElement element, object component)
        {
            var type = target.GetType();
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                    ((FrameworkElement)component).Names[attribute.Value] = target;
                else if (attribute.Name.Namespace != XNamespace.None)
                    continue;
                else if (type.GetEvent(name) is EventInfo handled)
                    handled.AddEventHandler(target, Delegate.CreateDelegate(handled.EventHandlerType, component, attribute.Value));
                else
                    Set(target, type.GetProperty(name) ?? throw new InvalidOperationException(type.Name + " has no " + name), attribute.Value);
            }
            foreach (var child in element.Elements())
            {
                // Owner.Property elements hold the property's value; other children are content.
                var dot = child.Name.LocalName.IndexOf('.');
                var property = type.GetProperty(dot < 0 ? ContentProperties.First(p => type.GetProperty(p) != null) : child.Name.LocalName.Substring(dot + 1));
                foreach (var value in (dot < 0 ? new[] { child } : child.Elements()).Select(e => Create(e, component)))
                {
                    if (property.GetValue(target) is IList list)
                        list.Add(value);
                    else
                        property.SetValue(target, value);
                }
            }
        }

        static object Create(XElement element, object component)
        {
            var xmlns = element.Name.NamespaceName;
            var namespaces = xmlns.StartsWith("clr-namespace:") ? new[] { xmlns.Substring(14).Split(';')[0] } : Presentation;
            var value = Activator.CreateInstance(namespaces.Select(n => typeof(Xaml).Assembly.GetType(n + "." + element.Name.LocalName)).First(t => t != null));
            Build(value, element, component);
            return value;
        }

        static void Set(object target, PropertyInfo property, string text)
        {
            var type = property.PropertyType;
            property.SetValue(target, type.IsEnum ? Enum.Parse(type, text)
                : type == typeof(Uri) ? new Uri(text, UriKind.RelativeOrAbsolute)
                : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
        }
    }
}

namespace System.Windows.Controls
{
    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
    }

    public class Button : ContentControl
    {
        public event EventHandler<RoutedEventArgs> Click;

        // Host: the user presses the button.
        public void PerformClick() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Grid : FrameworkElement
    {
        public Brush Background { get; set; }
        public List<UIElement> Children { get; } = new List<UIElement>();
    }
}

namespace System.Windows.Media
{
    public abstract class Transform
    {
    }

    public class CompositeTransform : Transform
    {
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double Rotation { get; set; }
    }

    public abstract class Brush
    {
        public Transform RelativeTransform { get; set; }
    }

    public class VideoBrush : Brush
    {
        // Host: the camera that the viewfinder shows.
        public Microsoft.Devices.Camera Source { get; private set; }

        public void SetSource(Microsoft.Devices.Camera camera)
        {
            Source = camera;
            camera.Initialize();
        }
    }
}

namespace System.Windows.Media.Animation
{
    // Only so that the pages' using compiles.
    internal class Storyboard
    {
    }
}

namespace System.Windows.Ink
{
    // Only so that the pages' using compiles.
    internal class Stroke
    {
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigatingCancelEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class NavigationService
    {
        readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame) => this.frame = frame;

        public bool Navigate(Uri source) => frame.Navigate(source);
    }
}

namespace System.Windows.Threading
{
    // The one UI queue, and the clock that its timers tick on.
    public class Dispatcher
    {
        internal static readonly Dispatcher UI = new Dispatcher();
        internal static readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        internal static TimeSpan Now;
        static readonly Queue<Action> queue = new Queue<Action>();

        public void BeginInvoke(Action action) => queue.Enqueue(action);

        internal static void Reset()
        {
            queue.Clear();
            Timers.Clear();
            Now = TimeSpan.Zero;
        }

        // Host: runs the queue until it is empty.
        public static void Run()
        {
            while (queue.Count > 0)
            {
                Invoke(queue.Dequeue());
            }
        }

        // Host: lets time pass, ticking each timer as it falls due, earliest first.
        public static void RunFor(int milliseconds)
        {
            var end = Now + TimeSpan.FromMilliseconds(milliseconds);
            Run();
            DispatcherTimer next;
            while ((next = Timers.Where(t => t.Due <= end).OrderBy(t => t.Due).FirstOrDefault()) != null)
            {
                Now = next.Due;
                next.Due += next.Interval;
                Invoke(next.RaiseTick);
                Run();
            }
            Now = end;
        }

        // What the app leaves unhandled goes on to the host.
        static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception)
            {
                if (!Application.Current.Handled())
                    throw;
            }
        }
    }

    public class DispatcherTimer
    {
        internal TimeSpan Due;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        // Starting a running timer leaves its next tick where it was.
        public void Start()
        {
            if (!Dispatcher.Timers.Contains(this))
            {
                Due = Dispatcher.Now + Interval;
                Dispatcher.Timers.Add(this);
            }
        }

        public void Stop() => Dispatcher.Timers.Remove(this);

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
    }
}
