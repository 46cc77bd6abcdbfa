/*
 * Plays the phone's part for the level app. Each test sets the host's devices, launches a new App,
 * and waits until MainPage shows. Most tests then press start to reach the level page. From there
 * they feed accelerometer positions, turns, taps, camera presses or the back key, advancing the
 * dispatcher clock. Each test checks the page's state, the console output and the camera roll
 * folder. Because that host state is static, the constructor resets it for every test.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Devices;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Virtual_Level.Tests
{
    // Plays the phone's part. The stand-in holds static host state, so the tests share one class.
    public class LevelTests
    {
        /// <summary>
        /// Captures everything the app prints, including message boxes, so tests can search it.
        /// </summary>
        readonly StringWriter screen = new StringWriter();
        App app;

        public LevelTests()
        {
            Console.SetOut(screen);
            // A new random folder each test keeps photos from leaking between tests. It also lets
            // a test assert that no folder was ever created.
            MediaLibrary.CameraRollFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            PhotoCamera.Picture = new byte[] { 0xFF, 0xD8, 1, 2, 3 };
            Accelerometer.Position = new Vector3(0, 0, -1);
        }

        // No camera given: both.
        void Launch(bool accelerometer = true, params CameraType[] cameras)
        {
            // Host devices are set before new App(), since its constructor only resets the
            // dispatcher.
            Accelerometer.IsSupported = accelerometer;
            Camera.Installed = cameras.Length > 0 ? cameras : new[] { CameraType.Primary, CameraType.FrontFacing };
            app = new App();
            PhoneApplicationService.Current.RaiseLaunching();
            app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            // Navigation is queued, so MainPage appears only after this run.
            Dispatcher.Run();
        }

        TestLevelLandscape Open(bool accelerometer = true, params CameraType[] cameras)
        {
            Launch(accelerometer, cameras);
            ((MainPage)app.RootFrame.Content).btnStart.PerformClick();
            Dispatcher.Run();
            return Assert.IsType<TestLevelLandscape>(app.RootFrame.Content);
        }

        // Until one reading has come.
        static void Tilt(float x, float y)
        {
            Accelerometer.Position = new Vector3(x, y, 0);
            Dispatcher.RunFor(20);
        }

        static void PressCamera(TestLevelLandscape page) => ((ApplicationBarIconButton)page.ApplicationBar.Buttons[0]).PerformClick();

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

        // null: the tip before stays.
        [Fact]
        public void ReadingsShowTheTipOfTheirSideAndBand()
        {
            var tip = Open().textBlockTip;
            // The expected text for a given Y depends on the sign of X. For example, Y -0.2
            // expects a different tip at X -0.3 than at X 0.3. The last row, with X 0, expects no
            // change.
            var steps = new (float X, float Y, string Tip)[]
            {
                (-0.3f, -0.2f, "请将您的手机向左倾斜。"),
                (-0.3f, -0.07f, "请将您的手机向左倾斜稍许。这样更准一些！"),
                (-0.3f, 0.2f, "请将您的手机向右倾斜稍。"),
                (-0.3f, 0.07f, "请将您的手机向右倾斜稍许。这样更准一些！"),
                (-0.3f, 0.02f, null),
                (-0.3f, 0.001f, "这个位置刚刚好，Hold住哈。"),
                (0.3f, -0.2f, "请将您的手机向右倾斜。"),
                (0.3f, -0.07f, "请将您的手机向右倾斜稍许。这样更准一些！"),
                (0.3f, 0.2f, "请将您的手机向左倾斜稍。"),
                (0.3f, 0.07f, "请将您的手机向左倾斜稍许。这样更准一些！"),
                (0.3f, -0.02f, null),
                (0.3f, -0.001f, "这个位置刚刚好，Hold住哈。"),
                (0, 0.2f, null),
            };
            var expected = "";
            foreach (var step in steps)
            {
                Tilt(step.X, step.Y);
                expected = step.Tip ?? expected;
                // Each reading is checked, so a tip that should persist through a null row must
                // survive that reading.
                Assert.Equal(expected, tip.Text);
            }
        }

        [Fact]
        public void TipFadesOnceReadingsStopChangingIt()
        {
            var tip = Open().textBlockTip;
            // Two rounds check that a new tip restarts the fade from full opacity.
            for (var fade = 0; fade < 2; fade++)
            {
                // The second tilt matches a row that keeps the previous tip, so from then on
                // readings stop changing it.
                Tilt(-0.3f, -0.07f);
                Tilt(-0.3f, 0.02f);
                Dispatcher.RunFor(80);
                // The test expects 0.95 after 80 ms, then exactly 0 after a further 1900 ms.
                Assert.Equal(0.95, tip.Opacity, 9);
                Dispatcher.RunFor(1900);
                Assert.Equal(0, tip.Opacity, 9);
                // Stopped at 0 until the next tip.
                Dispatcher.RunFor(1000);
                Assert.Equal(0, tip.Opacity, 9);
            }
        }

        [Fact]
        public void WithoutSensorTheCameraIsStillSetUp()
        {
            // With no accelerometer the message is printed, yet the viewfinder still gets a
            // camera.
            var page = Open(false);
            Assert.Contains("很抱歉，您的手机不支持感应器。", screen.ToString());
            Assert.NotNull(page.viewfinderBrush.Source);
        }

        [Theory]
        [InlineData(-180, CameraType.Primary, CameraType.FrontFacing)]
        [InlineData(180, CameraType.Primary)]
        public void TurningRotatesTheViewfinder(double rotation, params CameraType[] cameras)
        {
            var brush = Open(true, cameras).viewfinderBrush;
            // The last camera listed is the one expected in use: the front camera when both exist,
            // the primary when alone.
            Assert.Equal(cameras[^1], brush.Source.CameraType);
            app.RootFrame.Turn(PageOrientation.LandscapeRight);
            // LandscapeRight expects -180 with the front camera and 180 with only the primary.
            // LandscapeLeft expects 0 in both cases.
            Assert.Equal(rotation, ((CompositeTransform)brush.RelativeTransform).Rotation);
            app.RootFrame.Turn(PageOrientation.LandscapeLeft);
            Assert.Equal(0, ((CompositeTransform)brush.RelativeTransform).Rotation);
        }

        [Fact]
        public void WithoutPrimaryCameraTheCameraButtonDoesNothing()
        {
            var page = Open(true, CameraType.FrontFacing);
            PressCamera(page);
            Dispatcher.Run();
            Assert.Contains("很抱歉您的手机不支持后置摄像头！", screen.ToString());
            Assert.True(page.ApplicationBar.IsVisible);
            // Nothing was saved, so the roll folder was never created.
            Assert.False(Directory.Exists(MediaLibrary.CameraRollFolder));
        }

        [Theory]
        [InlineData(CameraType.Primary)]
        [InlineData(CameraType.Primary, CameraType.FrontFacing)]
        public void CameraButtonSavesThePhotoAndRefusesWhileItIsPending(params CameraType[] cameras)
        {
            var page = Open(true, cameras);
            PressCamera(page);
            Assert.False(page.ApplicationBar.IsVisible);
            // The tap and second press happen before the dispatcher runs, while the first capture
            // is still pending.
            page.LayoutRoot.RaiseTap();
            PressCamera(page);
            Dispatcher.Run();
            Assert.Contains("照片正在保存，请稍等。", screen.ToString());
            // Only the first press saves a photo, named with 14 digits and holding the picture's
            // exact bytes.
            var photo = Assert.Single(Directory.GetFiles(MediaLibrary.CameraRollFolder));
            Assert.Matches(@"^\d{14}\.jpg$", Path.GetFileName(photo));
            Assert.Equal(PhotoCamera.Picture, File.ReadAllBytes(photo));
        }

        [Fact]
        public void TapTogglesTheAppBar()
        {
            var page = Open();
            page.LayoutRoot.RaiseTap();
            Assert.False(page.ApplicationBar.IsVisible);
            page.LayoutRoot.RaiseTap();
            Assert.True(page.ApplicationBar.IsVisible);
        }

        [Fact]
        public void BackDisposesTheCameraAndShowsMainPage()
        {
            var page = Open();
            app.RootFrame.PressBackKey();
            // Back must release the camera.
            Assert.True(page.viewfinderBrush.Source.IsDisposed);
            // The sensor stopped with it.
            Tilt(-0.3f, -0.2f);
            // Text stays null because no reading reached the page after back.
            Assert.Null(page.textBlockTip.Text);
            Assert.IsType<MainPage>(app.RootFrame.Content);
        }
    }
}
