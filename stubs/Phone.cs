// Stand-in for the phone's own classes and devices: pages, frame, application service, app bar,
// camera, accelerometer and media library. What the app and its views use, and what the host
// calls to drive them: which devices the phone has, how it is held and what the camera sees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation
    {
        Portrait,
        LandscapeLeft,
        LandscapeRight
    }

    public enum SupportedPageOrientation
    {
        Portrait,
        Landscape
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation) => Orientation = orientation;

        public PageOrientation Orientation { get; }
    }

    public class PhoneApplicationPage : ContentControl
    {
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }
        public IApplicationBar ApplicationBar { get; set; }
        public NavigationService NavigationService { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        protected internal virtual void OnOrientationChanged(OrientationChangedEventArgs e) => Orientation = e.Orientation;
    }

    public class PhoneApplicationFrame : ContentControl
    {
        readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        // Queued, as on the phone: the page is shown when the dispatcher runs.
        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() =>
            {
                var type = Xaml.ClassOf(source.OriginalString.TrimStart('/'));
                if (type == null)
                {
                    var args = new NavigationFailedEventArgs();
                    NavigationFailed?.Invoke(this, args);
                    if (!args.Handled)
                        throw new InvalidOperationException("No page at " + source);
                    return;
                }
                var page = (PhoneApplicationPage)Activator.CreateInstance(type);
                page.NavigationService = new NavigationService(this);
                if (Content is PhoneApplicationPage current)
                    backStack.Push(current);
                Show(page);
            });
            return true;
        }

        // Host: the back key goes back, or closes the app from the first page.
        public void PressBackKey() => Show(backStack.Count > 0 ? backStack.Pop() : null);

        // Host: the phone is turned.
        public void Turn(PageOrientation orientation) =>
            (Content as PhoneApplicationPage)?.OnOrientationChanged(new OrientationChangedEventArgs(orientation));

        void Show(PhoneApplicationPage page)
        {
            (Content as PhoneApplicationPage)?.OnNavigatingFrom(new NavigatingCancelEventArgs());
            Content = page;
            if (page == null)
            {
                PhoneApplicationService.Current.RaiseClosing();
                return;
            }
            page.OnNavigatedTo(new NavigationEventArgs());
            Navigated?.Invoke(this, new NavigationEventArgs());
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() => Current = this;

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        // Host: the app is started from the Start menu.
        public void RaiseLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());

        internal void RaiseClosing() => Closing?.Invoke(this, new ClosingEventArgs());
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        IList Buttons { get; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public IList Buttons { get; } = new ArrayList();
    }

    public class ApplicationBarIconButton
    {
        public string Text { get; set; }
        public Uri IconUri { get; set; }
        public event EventHandler Click;

        // Host: the user presses the button.
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }
}

namespace Microsoft.Devices
{
    public enum CameraType
    {
        Primary,
        FrontFacing
    }

    public class CameraOperationCompletedEventArgs : EventArgs
    {
        public bool Succeeded { get; set; }
    }

    public class ContentReadyEventArgs : EventArgs
    {
        public Stream ImageStream { get; set; }
    }

    public abstract class Camera : IDisposable
    {
        // Host: the cameras that the phone has.
        public static CameraType[] Installed { get; set; } = { CameraType.Primary, CameraType.FrontFacing };

        public static bool IsCameraTypeSupported(CameraType type) => Installed.Contains(type);

        public CameraType CameraType { get; protected set; }

        // Host: whether the app has let the camera go.
        public bool IsDisposed { get; private set; }

        public event EventHandler<CameraOperationCompletedEventArgs> Initialized;
        internal static readonly CameraOperationCompletedEventArgs Done = new CameraOperationCompletedEventArgs { Succeeded = true };

        // Called when a viewfinder shows the camera.
        internal void Initialize() => Dispatcher.UI.BeginInvoke(() => Initialized?.Invoke(this, Done));

        public void Dispose() => IsDisposed = true;
    }

    public class PhotoCamera : Camera
    {
        bool busy;

        public PhotoCamera(CameraType type) => CameraType = type;

        // Host: the picture that the camera is pointed at, as the bytes of an image file.
        public static byte[] Picture { get; set; } = new byte[0];

        // The front camera has a fixed focus.
        public bool IsFocusSupported => CameraType == CameraType.Primary;

        public event EventHandler<CameraOperationCompletedEventArgs> AutoFocusCompleted;
        public event EventHandler<CameraOperationCompletedEventArgs> CaptureCompleted;
        public event EventHandler<ContentReadyEventArgs> CaptureImageAvailable;

        // Focus and the picture come through the dispatcher; until then the camera is busy.
        public void Focus() => Busy(() => AutoFocusCompleted?.Invoke(this, Done));

        public void CaptureImage() =>
            Busy(() => CaptureImageAvailable?.Invoke(this, new ContentReadyEventArgs { ImageStream = new MemoryStream(Picture) }));

        void Busy(Action done)
        {
            if (busy)
                throw new InvalidOperationException("The camera is busy.");
            busy = true;
            Dispatcher.UI.BeginInvoke(() =>
            {
                busy = false;
                done();
            });
        }
    }
}

namespace Microsoft.Devices.Sensors
{
    public class AccelerometerReading
    {
        public Vector3 Acceleration { get; set; }
    }

    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; set; }
    }

    // Once started, reports the phone's position every TimeBetweenUpdates of the dispatcher's clock.
    public class Accelerometer
    {
        readonly DispatcherTimer timer = new DispatcherTimer();

        public Accelerometer()
        {
            timer.Tick += (sender, e) => CurrentValueChanged?.Invoke(this,
                new SensorReadingEventArgs<AccelerometerReading> { SensorReading = new AccelerometerReading { Acceleration = Position } });
        }

        // Host: whether the phone has the sensor.
        public static bool IsSupported { get; set; } = true;

        // Host: how the phone is held; lying flat on its back at first.
        public static Vector3 Position { get; set; } = new Vector3(0, 0, -1);

        public TimeSpan TimeBetweenUpdates { get => timer.Interval; set => timer.Interval = value; }

        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

        public void Start() => timer.Start();

        public void Stop() => timer.Stop();
    }
}

namespace Microsoft.Xna.Framework
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z) => (X, Y, Z) = (x, y, z);
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        // Host: the folder that stands for the camera roll.
        public static string CameraRollFolder { get; set; } = "CameraRoll";

        public void SavePictureToCameraRoll(string name, Stream source)
        {
            Directory.CreateDirectory(CameraRollFolder);
            using (var file = File.Create(Path.Combine(CameraRollFolder, name)))
            {
                source.CopyTo(file);
            }
        }
    }
}
