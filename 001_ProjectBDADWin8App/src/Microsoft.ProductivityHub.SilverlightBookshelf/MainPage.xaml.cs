/*
 * Hosts the markup-defined page; the constructor only calls InitializeComponent, which loads the
 * XAML and connects its named elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;



namespace Microsoft.ProductivityHub.SilverlightBookshelf
{
    public partial class MainPage : UserControl
    {
       
       
        #region Constructor and Initialization

        public MainPage()
        {
            
            InitializeComponent();
            
        }
        #endregion


    }

}
