/*
 * Sets up the Windows Phone application: it registers a global exception handler and builds the
 * root frame. Under a debugger it also shows the frame-rate counter and turns off idle detection.
 * The frame becomes RootVisual only when its first navigation completes, so the splash screen
 * stays until the first page is ready. The lifecycle handlers are empty, and the
 * navigation-failure and exception handlers only break into an attached debugger.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Virtual_Level
{
    public partial class App : Application
    {

        /// <summary>
        /// The frame every page navigates in; it is created once in InitializePhoneApplication and
        /// shown only after its first Navigated event.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Guard so that a second call to InitializePhoneApplication cannot build another frame or
        /// attach its handlers twice.
        /// </summary>
        private bool phoneApplicationInitialized = false;

        // 构造函数
        public App()
        {
            // 未捕获的异常的全局处理程序。
            UnhandledException += Application_UnhandledException;

            // 标准 Silverlight 初始化
            InitializeComponent();

            // Phone-specific 初始化
            InitializePhoneApplication();

            // 显示当前的图形分析信息。
            if (Debugger.IsAttached)
            {
                // 显示当前帧率计数器。
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // 禁用应用程序空闲检测。
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

        }

        // 启动应用程序(例如，从“开始”菜单启动)时执行的代码
        // 此代码在重新激活应用程序时不执行
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // 激活应用程序(置于前台)时执行的代码
        // 此代码在首次启动应用程序时不执行
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }
        
        // 应用程序停用(发送到后台)时执行的代码
        // 此代码在应用程序关闭时不执行
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // 应用程序关闭(例如，用户点击“后退”)时执行的代码
        // 此代码在应用程序停用时不执行
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // 导航到失败时执行的代码
        void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Nothing else is done, so without a debugger attached a failed navigation is simply
            // ignored here.
            if (Debugger.IsAttached)
            {
                // 导航已失败；强制进入调试器
                Debugger.Break();
            }
        }

        // 出现未处理的异常时执行的代码
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // e.Handled is left unset, so without a debugger the exception stays unhandled.
            if (Debugger.IsAttached)
            {
                // 出现未处理的异常；强制进入调试器
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // 不要向此方法添加任何其他代码
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // 创建框架但先不将其设置为 RootVisual；这将使
            // 初始屏幕保持活动状态，直到准备呈现应用程序。
            RootFrame = new PhoneApplicationFrame();
            // Detaches itself in CompleteInitializePhoneApplication, so it runs for the first
            // navigation only.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // 处理导航故障
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // 确保我们不会再次初始化
            phoneApplicationInitialized = true;
        }

        // 请勿将任何附加代码添加到此方法
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 将框架设置为 RootVisual，使其呈现该应用程序
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 移除此处理程序，因为不再需要它
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
