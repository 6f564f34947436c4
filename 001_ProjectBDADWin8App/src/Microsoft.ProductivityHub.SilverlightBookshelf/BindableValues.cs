/*
 * Supplies shared colors and brushes for the bookshelf UI through static properties: four settable
 * colors and six brushes. Each brush getter builds its brush on first read from the current color
 * values and caches it in a static field, so every element that reads it shares one instance.
 * Because of this caching, a color must be set before its brush is first read; a later color
 * change reaches a brush only after that brush's field is cleared by setting the brush to null.
 * Bookshelf reads ButtonGradientBrush and ContentGradientBrush to restyle tab backgrounds on each
 * switch.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Microsoft.ProductivityHub.SilverlightBookshelf
{
    public class BindableValues
    {
        // Binding Properties
        static Color _buttonFaceColor = Colors.White;
        /// <summary>
        /// Each two-character string is parsed as base 16 into a byte from 0 to 255, e.g. "66"
        /// gives 102; an invalid digit would throw during static initialization and make the whole
        /// type unusable.
        /// </summary>
        static Color _linkColor = Color.FromArgb(255, Convert.ToByte("00", 16), Convert.ToByte("66", 16), Convert.ToByte("CC", 16));
        static Color _buttonBackDarkColor = Color.FromArgb(255, Convert.ToByte("F5", 16), Convert.ToByte("70", 16), Convert.ToByte("17", 16));
        static Color _buttonBackLightColor = Color.FromArgb(255, Convert.ToByte("FE", 16), Convert.ToByte("D0", 16), Convert.ToByte("34", 16));

        /// <summary>
        /// Null means the brush is not built yet; the matching getter creates and stores it on its
        /// first read.
        /// </summary>
        static LinearGradientBrush _buttonGradientBrush = null;
        static LinearGradientBrush _contentGradientBrush = null;
        static LinearGradientBrush _ratingGradientBrush = null;            
            
                
        /// <summary>
        /// These two colors have no public property, so ContentGradientBrush can only use these
        /// initial values.
        /// </summary>
        static Color _contentLightColor = Colors.White;
        static Color _contentDarkColor = Color.FromArgb(255, Convert.ToByte("F1", 16), Convert.ToByte("F1", 16), Convert.ToByte("F1", 16));



        // Solid Brushes
        static SolidColorBrush _buttonFaceBrush = null;
        /// <summary>
        /// Cached solid brushes; each stays null until its getter first runs.
        /// </summary>
        static SolidColorBrush _linkColorBrush = null;
        static SolidColorBrush _lightColorBrush = null;
        static SolidColorBrush _darkColorBrush = null;
        #region Properties


        /// <summary>
        /// Feeds ButtonFaceBrush; setting this after that brush exists leaves the brush unchanged.
        /// </summary>
        public static Color HubButtonFace
        {
            get
            {
                return _buttonFaceColor;
            }
            set
            {
                _buttonFaceColor = value;
            }
        }

        public static Color LinkColor
        {
            get
            {
                return _linkColor;
            }
            set
            {
                _linkColor = value;
            }
        }

        /// <summary>
        /// Used both by DarkColorBrush and as the top stop of ButtonGradientBrush.
        /// </summary>
        public static Color ButtonBackDarkColor
        {
            get
            {
                return _buttonBackDarkColor;
            }
            set
            {
                _buttonBackDarkColor = value;
            }
        }

        public static Color ButtonBackLightColor
        {
            get
            {
                return _buttonBackLightColor;
            }
            set
            {
                _buttonBackLightColor = value;
            }
        }

        /// <summary>
        /// Built from LinkColor on first read; assigning a brush replaces the cache, and assigning
        /// null forces a rebuild from the current LinkColor on the next read.
        /// </summary>
        public static SolidColorBrush LinkColorBrush
        {
            get
            {
                if (_linkColorBrush == null)
                {
                    _linkColorBrush = new SolidColorBrush(LinkColor);
                }
                return _linkColorBrush;
            }
            set
            {
                _linkColorBrush = value;
            }
        }

        public static SolidColorBrush ButtonFaceBrush
        {
            get
            {
                if (_buttonFaceBrush == null)
                {
                    _buttonFaceBrush = new SolidColorBrush(HubButtonFace);
                }
                return _buttonFaceBrush;
            }
            set
            {
                _buttonFaceBrush = value;
            }
        }

        public static SolidColorBrush DarkColorBrush
        {
            get
            {
                if (_darkColorBrush == null)
                {
                    _darkColorBrush = new SolidColorBrush(ButtonBackDarkColor);
                }
                return _darkColorBrush;
            }
            set
            {
                _darkColorBrush = value;
            }
        }

        public static SolidColorBrush LightColorBrush
        {
            get
            {
                if (_lightColorBrush == null)
                {
                    _lightColorBrush = new SolidColorBrush(ButtonBackLightColor);
                }
                return _lightColorBrush;
            }
            set
            {
                _lightColorBrush = value;
            }
        }

        /// <summary>
        /// Vertical gradient from a fixed color at the top (offset 0) to the LinkColor current at
        /// first read at the bottom (offset 1).
        /// </summary>
        public static LinearGradientBrush RatingGradientBrush
        {
            get
            {
                if (_ratingGradientBrush == null)
                {
                    GradientStop gs1 = new GradientStop();
                    gs1.Color = Color.FromArgb(255, Convert.ToByte("D1", 16), Convert.ToByte("D1", 16), Convert.ToByte("D1", 16));
                    gs1.Offset = 0;

                    GradientStop gs5 = new GradientStop();
                    gs5.Color = LinkColor;
                    gs5.Offset = 1;
                        


                    GradientStopCollection gradientCollection = new GradientStopCollection();        
                    gradientCollection.Add(gs1);
                    gradientCollection.Add(gs5);
                   

                    // The 90 passed to the constructor is an angle, but the StartPoint and
                    // EndPoint set next fix the axis from top-center (0.5, 0) to bottom-center
                    // (0.5, 1) in the brush's relative coordinates.
                    _ratingGradientBrush = new LinearGradientBrush(gradientCollection, 90);
                    _ratingGradientBrush.EndPoint = new System.Windows.Point(0.5, 1);
                    _ratingGradientBrush.StartPoint = new System.Windows.Point(0.5, 0);

                }
                return _ratingGradientBrush;
            }
            set
            {
                _ratingGradientBrush = value;
            }
        }

        /// <summary>
        /// Fades from _contentLightColor at the top to _contentDarkColor at the bottom; Bookshelf
        /// paints the newly expanded tab with this brush.
        /// </summary>
        public static LinearGradientBrush ContentGradientBrush
        {
            get
            {
                if (_contentGradientBrush == null)
                {
                    GradientStop gs1 = new GradientStop();
                    gs1.Color = _contentLightColor;
                    gs1.Offset = 0;

                    GradientStop gs2 = new GradientStop();
                    gs2.Color = _contentDarkColor;
                    gs2.Offset = 1;

                    GradientStopCollection gradientCollection = new GradientStopCollection();
                    gradientCollection.Add(gs1);                    
                    gradientCollection.Add(gs2);


                    _contentGradientBrush = new LinearGradientBrush(gradientCollection, 90);
                    _contentGradientBrush.EndPoint = new System.Windows.Point(0.5, 1);
                    _contentGradientBrush.StartPoint = new System.Windows.Point(0.5, 0);

                }
                return _contentGradientBrush;
            }
            set
            {
                _contentGradientBrush = value;
            }
        }

        /// <summary>
        /// Runs from ButtonBackDarkColor at the top to ButtonBackLightColor at the bottom;
        /// Bookshelf assigns this one instance to each tab it collapses, so changing the brush
        /// changes all of them.
        /// </summary>
        public static LinearGradientBrush ButtonGradientBrush
        {
            get
            {
                if (_buttonGradientBrush == null)
                {
                    GradientStop gs1 = new GradientStop();
                    gs1.Color = ButtonBackDarkColor;
                    gs1.Offset = 0;

                    GradientStop gs2 = new GradientStop();
                    gs2.Color = ButtonBackLightColor;
                    gs2.Offset = 1;

                    GradientStopCollection gradientCollection = new GradientStopCollection();
                    gradientCollection.Add(gs1);                    
                    gradientCollection.Add(gs2);


                    _buttonGradientBrush = new LinearGradientBrush(gradientCollection, 90);
                    _buttonGradientBrush.EndPoint = new System.Windows.Point(0.5, 1);
                    _buttonGradientBrush.StartPoint = new System.Windows.Point(0.5, 0);

                }
                return _buttonGradientBrush;
            }
            set
            {
                _buttonGradientBrush = value;
            }
        }


        #endregion

        
    }
}
