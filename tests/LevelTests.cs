using System;
using System.IO;
using System.Windows.Threading;
using Microsoft.Devices;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Virtual_Level.Tests
{
    // Plays the phone's part. The stand-in holds static host state, so the tests share one class.
    public class LevelTests
    {
        readonly StringWriter screen = new StringWriter();
        App app;

        public LevelTests()
        {
            Console.SetOut(screen);
            MediaLibrary.CameraRollFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            PhotoCamera.Picture = new byte[] { 0xFF, 0xD8, 1, 2, 3 };
            Accelerometer.Position = new Vector3(0, 0, -1);
        }

        // No camera given: both.
        void Launch(bool accelerometer = true, params CameraType[] cameras)
        {
            Accelerometer.IsSupported = accelerometer;
            Camera.Installed = cameras.Length > 0 ? cameras : new[] { CameraType.Primary, CameraType.FrontFacing };
            app = new App();
            PhoneApplicationService.Current.RaiseLaunching();
            app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            Dispatcher.Run();
        }

        TestLevelLandscape Open(bool accelerometer = true, params CameraType[] cameras)
        {
            Launch(accelerometer, cameras);
            ((MainPage)app.RootFrame.Content).btnStart.PerformClick();
            Dispatcher.Run();
            return Assert.IsType<TestLevelLandscape>(app.RootFrame.Content);
        }

        [Fact]
        public void LaunchShowsMainPageInTheRootVisual()
        {
            Launch();
            Assert.IsType<MainPage>(app.RootFrame.Content);
            Assert.Same(app.RootFrame, app.RootVisual);
        }

        [Fact]
        public void StartOpensTheLevelPage()
        {
            Assert.NotNull(Open().viewfinderBrush.Source);
        }
    }
}
