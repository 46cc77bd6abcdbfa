/*
 * Start page whose button sends the frame to the landscape level page, where the camera preview
 * and accelerometer hints are set up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace Virtual_Level
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/TestLevelLandscape.xaml", UriKind.Relative));
        }
    }
}
