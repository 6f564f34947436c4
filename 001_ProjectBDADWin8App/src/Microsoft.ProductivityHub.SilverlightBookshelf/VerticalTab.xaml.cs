/*
 * Shows a tab's caption and icon: each setter stores its string and at once updates the TabText or
 * TabImage element, and each getter returns the stored string, which is empty until set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Microsoft.ProductivityHub.SilverlightBookshelf
{
    public partial class VerticalTab : UserControl
    {
        private string _imageSource = "";
        private string _title = "";

        public VerticalTab()
        {
            InitializeComponent();
        }



        #region Properties
        public string TabTitle
        {
            get
            {
                return _title;
            }

            set
            {
                _title = value;
                TabText.Text = _title;
            }
        }

        public string TabImageSource
        {
            get
            {
                return _imageSource;
            }
            set
            {
                _imageSource = value;
                // The path is read as relative; the field is already updated, so if the Uri
                // constructor throws, such as on null, the getter returns the new value while the
                // old image stays.
                BitmapImage imageSource = new BitmapImage(new Uri(_imageSource, UriKind.Relative));
                TabImage.Source = imageSource;
            }
        }       
        #endregion
    }
}
