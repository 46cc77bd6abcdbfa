/*
 * Overlays a level helper on a live camera preview. On each navigation here it starts a 50 Hz
 * accelerometer and a fade timer, plus a viewfinder where a camera exists. Each reading is
 * marshalled to the UI thread, where the sign of X and the size of Y pick a tilt hint for
 * textBlockTip. The camera button hides the application bar and focuses when supported;
 * AutoFocusCompleted then captures, and CaptureImageAvailable saves the JPEG to the camera roll.
 * Leaving the page disposes the camera and stops the sensor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Devices;
using Microsoft.Devices.Sensors;
using System.Windows.Threading;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;

namespace Virtual_Level
{
    public partial class TestLevelLandscape : PhoneApplicationPage
    {
        /// <summary>
        /// Used by the image-available handler to write every capture from this page to the camera
        /// roll.
        /// </summary>
        MediaLibrary library = new MediaLibrary();
        // Constructor
        public TestLevelLandscape()
        {
            InitializeComponent();
        }

        #region 变量定义
        // The camera
        private PhotoCamera _camera;

        // Accelerometer for gathering phone position 
        Accelerometer accelerometer_;

        /// <summary>
        /// Rebuilt by InitTimer on each visit; the accelerometer handler starts it and timer_Tick
        /// stops it once the hint is invisible.
        /// </summary>
        DispatcherTimer timer;
        #endregion

        private void InitTimer()
        {
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += new EventHandler(timer_Tick);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // At 0.05 per 100 ms tick from full opacity, the hint fades out in about 20 ticks,
            // roughly two seconds, and then the timer stops itself until another hint restarts it.
            if (this.textBlockTip.Opacity <= 0f)
            {
                timer.Stop();
                return;
            }
            this.textBlockTip.Opacity -= 0.05;
        }

        #region 重力感应设置
        //开始加速感应器
        void StartAccelerometer()
        {
            // With no accelerometer only a notice is shown and no reading handler exists, so hints
            // never appear; the caller still creates the timer.
            if (!Accelerometer.IsSupported)
            {
                MessageBox.Show("很抱歉，您的手机不支持感应器。");
                return;
            }
            accelerometer_ = new Accelerometer();
            // Readings arrive off the UI thread, which is why the handler forwards all UI work
            // through the Dispatcher.
            accelerometer_.CurrentValueChanged += new EventHandler<SensorReadingEventArgs<AccelerometerReading>>(
                accelerometer_CurrentValueChanged);
            // 采样频率50Hz(50次每秒)
            accelerometer_.TimeBetweenUpdates = TimeSpan.FromMilliseconds(20);
            accelerometer_.Start();
        }

        //加速传感器的回调函数
        void accelerometer_CurrentValueChanged(object sender, SensorReadingEventArgs<AccelerometerReading> e)
        {
            //...可以对x、y、z方向的回调值进行处理
            var vector3 = e.SensorReading.Acceleration;
            // Queued after the OnNavigatedTo dispatcher item that calls StartAccelerometer and
            // then InitTimer, so timer is already assigned when these branches start it.
            Dispatcher.BeginInvoke(() =>
            {
                // The sign of X picks between two mirrored sets of hints: the same Y value gives
                // opposite left and right advice in the two branches. X exactly 0 matches neither
                // branch and leaves the hint unchanged.
                if (vector3.X < 0f)
                {
                    // Y bands are tested in order: beyond ±0.1 asks for a full tilt, 0.05 to 0.1
                    // in either direction asks for a slight tilt, within ±0.005 reports level, and
                    // 0.005 to 0.05 changes nothing. For example, Y = -0.07 fails the first test
                    // and hits the slight-tilt hint.
                    if (vector3.Y < -0.1)
                    {
                        // Every reading in an off-level band resets opacity to 1 and restarts the
                        // timer, so the hint stays fully visible while the phone is tilted and
                        // fades only after readings leave these bands.
                        textBlockTip.Opacity = 1f;
                        textBlockTip.Text = "请将您的手机向左倾斜。";
                        timer.Start();
                    }
                    else if (vector3.Y < -0.05)
                    {
                        textBlockTip.Opacity = 1f;
                        textBlockTip.Text = "请将您的手机向左倾斜稍许。这样更准一些！";
                        timer.Start();
                    }
                    else if (vector3.Y > 0.1)
                    {
                        textBlockTip.Opacity = 1f;
                        textBlockTip.Text = "请将您的手机向右倾斜稍。";
                        timer.Start();
                    }
                    else if (vector3.Y > 0.05)
                    {
                        textBlockTip.Opacity = 1f;
                        textBlockTip.Text = "请将您的手机向右倾斜稍许。这样更准一些！";
                        timer.Start();
                    }
                    else if (vector3.Y < 0.005 && vector3.Y > -0.005)
                    {
                        // The level hint restores full opacity but does not start the timer, so it
                        // fades only if the timer is still running from an earlier hint.
                        textBlockTip.Opacity = 1f;
                        textBlockTip.Text = "这个位置刚刚好，Hold住哈。";
                    }
                }
                else if (vector3.X > 0f)
                {
                    // Same thresholds as the X < 0 branch, with left and right swapped in the
                    // wording.
                    if (vector3.Y < -0.1)
                    {
                        textBlockTip.Opacity = 1f;
                        textBlockTip.Text = "请将您的手机向右倾斜。";
                        timer.Start();
                    }
                    else if (vector3.Y < -0.05)
                    {
                        textBlockTip.Opacity = 1f;
                        textBlockTip.Text = "请将您的手机向右倾斜稍许。这样更准一些！";
                        timer.Start();
                    }
                    else if (vector3.Y > 0.1)
                    {
                        textBlockTip.Opacity = 1f;
                        textBlockTip.Text = "请将您的手机向左倾斜稍。";
                        timer.Start();
                    }
                    else if (vector3.Y > 0.05)
                    {
                        textBlockTip.Opacity = 1f;
                        textBlockTip.Text = "请将您的手机向左倾斜稍许。这样更准一些！";
                        timer.Start();
                    }
                    else if (vector3.Y < 0.005 && vector3.Y > -0.005)
                    {
                        textBlockTip.Opacity = 1f;
                        textBlockTip.Text = "这个位置刚刚好，Hold住哈。";
                    }
                }
            });
        }
        #endregion


        // Handle camera interraction
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Runs after this method returns, creating a new sensor and timer on every visit to
            // the page.
            Dispatcher.BeginInvoke(() =>
            {
                StartAccelerometer();
                InitTimer();
            });
            // Check to see if the camera is available on the device.
            if ((PhotoCamera.IsCameraTypeSupported(Microsoft.Devices.CameraType.Primary) == true))
            {
                //＝＝＝＝＝＝＝＝＝＝添加拍摄照片功能需要的初始化内容===============
                // Initialize the camera.
                if (Microsoft.Devices.Camera.IsCameraTypeSupported(Microsoft.Devices.CameraType.FrontFacing) == true)
                {
                    // Use front-facing camera if available.
                    _camera = new Microsoft.Devices.PhotoCamera(Microsoft.Devices.CameraType.FrontFacing);
                }
                else
                {
                    // Otherwise, use default camera.
                    _camera = new Microsoft.Devices.PhotoCamera(Microsoft.Devices.CameraType.Primary);
                }

                // Event handlers for the _camera object.
                _camera.Initialized += new EventHandler<Microsoft.Devices.CameraOperationCompletedEventArgs>(_camera_Initialized);
                // AutoFocusCompleted chains focus into capture for btnCamera_Click, and
                // CaptureImageAvailable delivers the JPEG stream that gets saved.
                _camera.CaptureImageAvailable += new EventHandler<Microsoft.Devices.ContentReadyEventArgs>(_camera_CaptureImageAvailable);
                _camera.AutoFocusCompleted += new EventHandler<Microsoft.Devices.CameraOperationCompletedEventArgs>(_camera_AutoFocusCompleted);
                viewfinderBrush.SetSource(_camera);
            }
            else
            {
                // _camera is not assigned on this path; while it is null, btnCamera_Click and
                // OnOrientationChanged skip all camera work.
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show("很抱歉您的手机不支持后置摄像头！");
                });
            }
        }


        //＝＝＝＝＝＝＝＝＝＝需要添加的代码内容=来源Windows Phone 内部的教程＝＝＝＝
        // Dispose camera on page exit
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (_camera != null)
            {
                // Dispose camera to minimize power consumption.
                _camera.Dispose();

                // Event handlers for the _camera object.
                _camera.Initialized -= new EventHandler<Microsoft.Devices.CameraOperationCompletedEventArgs>(_camera_Initialized);
                _camera.CaptureCompleted -= new EventHandler<Microsoft.Devices.CameraOperationCompletedEventArgs>(_camera_CaptureCompleted);
                _camera.CaptureImageAvailable -= new EventHandler<Microsoft.Devices.ContentReadyEventArgs>(_camera_CaptureImageAvailable);
            }
            // Each visit starts its own sensor.
            if (accelerometer_ != null)
            {
                accelerometer_.Stop();
            }
        }
        //视窗的界面方向改变时触发

        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            // Only LandscapeRight is rotated, about the brush centre; every other orientation
            // resets the preview to no rotation.
            if (_camera != null)
            {
                //＝＝＝＝＝＝＝＝＝＝需要添加的代码部分==来源Windows Phone 内部的教程＝＝＝＝
                int rotation = 180;

                // A front-facing camera flips the sign, so in LandscapeRight it gets Rotation
                // -180.
                if (_camera.CameraType == Microsoft.Devices.CameraType.FrontFacing)
                {
                    // The viewfinder is mirrored. Mirroring seems to account
                    // for the default camera being on "top" and thus
                    // not requiring rotation when horizontal.
                    rotation = -rotation;
                }

                if (e.Orientation == PageOrientation.LandscapeRight)
                {
                    // Rotate for LandscapeRight orientation.
                    viewfinderBrush.RelativeTransform =
                        new CompositeTransform() { CenterX = 0.5, CenterY = 0.5, Rotation = rotation };
                }
                else
                {
                    // Rotate for standard landscape orientation.
                    viewfinderBrush.RelativeTransform =
                        new CompositeTransform() { CenterX = 0.5, CenterY = 0.5, Rotation = 0 };
                }
            }

            base.OnOrientationChanged(e);
        }
        //＝＝＝＝＝＝＝＝＝＝添加拍摄照片的功能需要的代码内容=来源Windows Phone 内部的教程＝＝＝＝
        void _camera_AutoFocusCompleted(object sender, Microsoft.Devices.CameraOperationCompletedEventArgs e)
        {
            // Completes the focus-then-shoot sequence started in btnCamera_Click; e.Succeeded is
            // not checked, so capture follows whether or not focusing worked.
            _camera.CaptureImage();
        }
        void _camera_Initialized(object sender, Microsoft.Devices.CameraOperationCompletedEventArgs e)
        {
            if (e.Succeeded)
            {
                Dispatcher.BeginInvoke(() => { });
            }
        }

        void _camera_CaptureCompleted(object sender, Microsoft.Devices.CameraOperationCompletedEventArgs e) { }
        void _camera_CaptureImageAvailable(object sender, Microsoft.Devices.ContentReadyEventArgs e)
        {
            // Names the file from local time to the second, as 14 digits plus .jpg, so two
            // captures within the same second share a name.
            string fileName = DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
            try
            {
                // The stream is closed in finally whether saving succeeds or throws; an exception
                // from saving still leaves the handler.
                this.library.SavePictureToCameraRoll(fileName, e.ImageStream);
            }
            finally
            {
                // Close image stream
                e.ImageStream.Close();
            }

        }
        private void LayoutRoot_Tap(object sender, GestureEventArgs e)
        {
            // Tapping toggles the bar, which is how the user gets the camera button back after a
            // capture hides it.
            ApplicationBar.IsVisible = !ApplicationBar.IsVisible;
        }

        private void btnCamera_Click(object sender, EventArgs e)
        {
            if (_camera != null)
            {
                ApplicationBar.IsVisible = false;
                try
                {
                    // Start image capture.
                    if (_camera.IsFocusSupported == true)
                    {
                        // Capture follows once focus completes.
                        _camera.Focus();
                    }
                    else
                    {
                        // Without focus support the capture starts at once; the image arrives
                        // later in _camera_CaptureImageAvailable.
                        _camera.CaptureImage();
                    }
                }
                catch (Exception)
                {
                    // Any exception from Focus or CaptureImage is reported as a save still in
                    // progress, and the bar stays hidden until the user taps.
                    Dispatcher.BeginInvoke(() => { MessageBox.Show("照片正在保存，请稍等。"); });
                }
            }
        }

    }
}
