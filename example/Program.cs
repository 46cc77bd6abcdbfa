// The phone's part: starts the app as the phone does, then plays one action a line from standard
// input and prints what the screen shows after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Devices;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Virtual_Level;

// args[0] is the image file the camera sees, and any further words name the hardware. Without them
// the phone has both cameras and the accelerometer. Every word but "Accelerometer" must be a
// CameraType name, or Enum.Parse throws.
var hardware = args.Length > 1 ? args[1..] : new[] { "Primary", "FrontFacing", "Accelerometer" };
PhotoCamera.Picture = File.ReadAllBytes(args[0]);
Camera.Installed = hardware.Where(h => h != "Accelerometer").Select(Enum.Parse<CameraType>).ToArray();
Accelerometer.IsSupported = hardware.Contains("Accelerometer");
// These are the photo names already in the camera roll before launch, so Show reports only photos
// this run takes.
var photos = new HashSet<string>(Photos());
// Creating App clears the dispatcher's queue, timers and clock, so the host state above stays but
// no old work does.
var frame = new App().RootFrame;
PhoneApplicationService.Current.RaiseLaunching();
frame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
// Navigate only queues the page, so the queue must be run before the first Show can print
// MainPage.
Dispatcher.Run();
Show();

string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var page = frame.Content as PhoneApplicationPage;
    switch (words.FirstOrDefault())
    {
        case "click":
            ((Button)page.FindName(words[1])).PerformClick();
            break;
        case "tilt":
            // tilt takes three invariant-culture numbers, for example "tilt -0.3 -0.2 0". It only
            // moves the phone: the app sees the position when a timer tick runs under "wait".
            var axes = Array.ConvertAll(words[1..4], w => float.Parse(w, CultureInfo.InvariantCulture));
            Accelerometer.Position = new Vector3(axes[0], axes[1], axes[2]);
            break;
        case "wait":
            Dispatcher.RunFor(int.Parse(words[1]));
            break;
        case "tap":
            ((Grid)page.FindName("LayoutRoot")).RaiseTap();
            break;
        case "camera":
            ((ApplicationBarIconButton)page.ApplicationBar.Buttons[0]).PerformClick();
            break;
        case "turn":
            frame.Turn(Enum.Parse<PageOrientation>(words[1]));
            break;
        case "back":
            frame.PressBackKey();
            break;
        // Blank or unknown lines skip the run and print below, so they print nothing.
        default:
            continue;
    }
    // Work an action queued, such as the navigation from a click, must run before the screen is
    // read.
    Dispatcher.Run();
    Show();
}

IEnumerable<string> Photos() => Directory.Exists(MediaLibrary.CameraRollFolder)
    ? new DirectoryInfo(MediaLibrary.CameraRollFolder).EnumerateFiles().Select(f => f.Name) : new string[0];

void Show()
{
    var page = frame.Content as PhoneApplicationPage;
    // After back from the first page, Content is null and "closed" is printed.
    Console.Write(page?.GetType().Name ?? "closed");
    if (page?.FindName("textBlockTip") is TextBlock tip)
    {
        // The screen shows nothing fainter than transparent.
        var opacity = Math.Max(0, tip.Opacity).ToString("0.##", CultureInfo.InvariantCulture);
        // A viewfinder without a CompositeTransform prints rotation 0.
        var turn = ((VideoBrush)page.FindName("viewfinderBrush")).RelativeTransform as CompositeTransform;
        var bar = page.ApplicationBar.IsVisible ? "shown" : "hidden";
        Console.Write($"; tip \"{tip.Text}\" opacity {opacity}; app bar {bar}; viewfinder {turn?.Rotation ?? 0}");
    }
    Console.WriteLine();
    // photos.Add returns false for a name it has seen, so each new photo is printed once.
    foreach (var photo in Photos().Where(photos.Add))
    {
        Console.WriteLine("photo saved: " + photo);
    }
}
