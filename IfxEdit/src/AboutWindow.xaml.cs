/*
 * About dialog. It binds to itself so its XAML can show the assembly version. A clicked hyperlink
 * opens through Process.Start, and the close button ends the dialog.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Reflection;
using System.Windows.Controls;

namespace IfxEdit
{
    public partial class AboutWindow : Window
    {
        // Versionsinformation
        public static string Version
        {
            get
            {
                return "Version  " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public AboutWindow()
        {
            InitializeComponent();
            // Makes the window its own binding source, so XAML bindings resolve against its
            // members.
            this.DataContext = this;
        }
        // Hyperlink klicken
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Passes the absolute URI string to Process.Start, which opens it with the system's
            // handler.
            Process.Start(e.Uri.AbsoluteUri);
        }

        private void ui_btn_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
