using System;
using System.Linq;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Net.NetworkInformation;

namespace ZenriVik
{
    public partial class App : Application
    {
        #region Static Properties
        static ZenriVik.ViewModels.CateContentViewModel _CateContentViewModel; // 类树页面
        static ZenriVik.ViewModels.TopicsViewModel _TopicsViewModel; //主题列表页面
        static ZenriVik.ViewModels.RecommendedViewModel _RecommendedViewModel; //相关推荐页面
        static ZenriVik.ViewModels.ListViewModel _ListViewModel; //列表页
        /// <summary>
        /// These view models are created on first access and kept for the application's lifetime.
        /// </summary>
        public static ZenriVik.ViewModels.CateContentViewModel CateContentViewModel
        {
            get
            {
                if (_CateContentViewModel == null)
                {
                    _CateContentViewModel = new ZenriVik.ViewModels.CateContentViewModel();
                }
                return _CateContentViewModel;
            }
        }

        public static ZenriVik.ViewModels.TopicsViewModel TopicsViewModel
        {
            get
            {
                if (_TopicsViewModel == null)
                {
                    _TopicsViewModel = new ZenriVik.ViewModels.TopicsViewModel();
                }
                return _TopicsViewModel;
            }
        }
        public static ZenriVik.ViewModels.RecommendedViewModel RecommendedViewModel
        {
            get
            {
                if (_RecommendedViewModel == null)
                {
                    _RecommendedViewModel = new ZenriVik.ViewModels.RecommendedViewModel();
                }
                return _RecommendedViewModel;
            }
        }
        public static ZenriVik.ViewModels.ListViewModel ListViewModel
        {
            get
            {
                if (_ListViewModel == null)
                {
                    _ListViewModel = new ZenriVik.ViewModels.ListViewModel();
                }
                return _ListViewModel;
            }
        }
        #endregion

        #region Constructor

        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Disable the application idle detection by setting the UserIdleDetectionMode property of the
                // application's PhoneApplicationService object to Disabled.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

        }
        #endregion
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }


        #region Event Handlers

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // A missing network only shows a message; launch continues. The exception just carries
            // the text to MessageBox.
            try
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    throw (new Exception("无法连接网络。请检查您的网络连接。"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(MessagePub.GetMessage(ex));
            }
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // The same check repeats on reactivation, because the network may have dropped while
            // the app was in the background.
            try
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    throw (new Exception("无法连接网络。请检查您的网络连接。"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(MessagePub.GetMessage(ex));
            }
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #endregion

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }



        #endregion
    }
}
