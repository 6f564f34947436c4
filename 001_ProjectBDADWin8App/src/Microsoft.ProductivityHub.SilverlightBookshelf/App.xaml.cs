using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Microsoft.SharePoint.Client;

namespace Microsoft.ProductivityHub.SilverlightBookshelf
{
    public partial class App : Application
    {
        // Document icons (DocIcon, upper case) that the hub's Images/Icons holds an ic<name>.png for
        public static readonly List<string> SupportedIconNames = new List<string>()
        {
            "DOC", "DOCX", "XLS", "XLSX", "PPT", "PPTX", "ONE", "VSD", "PDF", "WMV"
        };

        #region Constructor and Initialization

        public App()
        {
            this.Startup += new StartupEventHandler(Application_Startup);
            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The Web Part's InitParams hold MS.SP.url, which ApplicationContext.Current.Url gives back
            ApplicationContext.Init(e.InitParams, SynchronizationContext.Current);
            // MainPage is built only after ApplicationContext.Init, so any control under it that
            // reads ApplicationContext.Current.Url in its constructor already finds it set.
            this.RootVisual = new MainPage();
        }
        #endregion
    }
}
