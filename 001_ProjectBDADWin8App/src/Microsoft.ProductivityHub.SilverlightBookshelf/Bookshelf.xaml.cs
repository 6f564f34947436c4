/*
 * Runs a four-tab accordion in which one tab, a Border in BookshelfPanel, is expanded to 526
 * pixels while the others sit at 36. A left click on a different tab collapses the current one
 * while fading its vertical title in, expands the clicked one, swaps the two tabs' background
 * brushes from BindableValues and toggles their content grids. currentTabIndex and
 * selectedTabIndex are 1-based and reach the 0-based storyboard arrays and panel children by
 * subtracting one. Favorites changes raised by three child controls reload FavoritesControl1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Microsoft.ProductivityHub.SilverlightBookshelf
{
    public partial class Bookshelf : UserControl
    {
        /// <summary>
        /// Child controls raise this with themselves as the source; the handler here ignores the
        /// source and reloads favorites.
        /// </summary>
        public delegate void FavoritesUpdated(UserControl source);
        /// <summary>
        /// Widths in pixels for a collapsed and an expanded tab; both storyboards animate between
        /// these values.
        /// </summary>
        private const int _collapsedWidth = 36;
        private const int _expandedWidth = 526;        
        /// <summary>
        /// Starts at 1 to match Init, which expands Tab1.
        /// </summary>
        private int currentTabIndex = 1;
        private int selectedTabIndex = 1;
        /// <summary>
        /// Indexed by tab number minus one: hoverAnimations widens a tab, collapseAnimations
        /// narrows it and fades its title in.
        /// </summary>
        Storyboard[] hoverAnimations;
        Storyboard[] collapseAnimations;
        /// <summary>
        /// Read only by SB_Collapse_Completed, which does nothing while this is null.
        /// </summary>
        Border lastCollapsedBorder = null;

        #region Constructor and Initialization

        public Bookshelf()
        {
            InitializeComponent();
            Init();

            FeaturedVideoControl1.OnFavoritesUpdated += new FavoritesUpdated(Bookshelf_OnFavoritesUpdated);
            FeaturedContentControl1.OnFavoritesUpdated += new FavoritesUpdated(Bookshelf_OnFavoritesUpdated);
            TopRatedControl1.OnFavoritesUpdated += new FavoritesUpdated(Bookshelf_OnFavoritesUpdated);

            // Storyboards are built once and reused on every click; slot order must match Tab1 to
            // Tab4.
            hoverAnimations = new Storyboard[4];
            hoverAnimations[0] = CreateHoverStoryboard(Tab1, TabTitle1);
            hoverAnimations[1] = CreateHoverStoryboard(Tab2, TabTitle2);
            hoverAnimations[2] = CreateHoverStoryboard(Tab3, TabTitle3);
            hoverAnimations[3] = CreateHoverStoryboard(Tab4, TabTitle4);

            collapseAnimations = new Storyboard[4];
            collapseAnimations[0] = CreateCollapseStoryboard(Tab1, TabTitle1);
            collapseAnimations[1] = CreateCollapseStoryboard(Tab2, TabTitle2);
            collapseAnimations[2] = CreateCollapseStoryboard(Tab3, TabTitle3);
            collapseAnimations[3] = CreateCollapseStoryboard(Tab4, TabTitle4);

        }

        #endregion

        #region Helpers
        /// <summary>
        /// Sets the starting layout to agree with currentTabIndex = 1: Tab1 wide with its content
        /// grid shown, the others narrow.
        /// </summary>
        private void Init()
        {

            Tab1.Width = _expandedWidth;
            Tab2.Width = _collapsedWidth;
            Tab3.Width = _collapsedWidth;
            Tab4.Width = _collapsedWidth;
            FavoritesControl1.LoadData();
            ((Grid)Tab1.Child).Visibility = Visibility.Visible;
        }
        #endregion

        #region CreateVerticalTabStoryboard

        private Storyboard CreateCollapseStoryboard(DependencyObject tabTarget, DependencyObject verticalTabTarget)
        {
            Storyboard storyboard = new Storyboard();
            DoubleAnimation animation1 = new DoubleAnimation();

            // Width shrinks from 526 to 36 in 350 ms, always starting at 526 whatever the tab's
            // width is when Begin runs.
            Duration duration = new Duration(TimeSpan.FromMilliseconds(350));

            animation1.Duration = duration;
            animation1.From = _expandedWidth;
            animation1.To = _collapsedWidth;
            storyboard.Duration = duration;
            storyboard.Children.Add(animation1);

            Storyboard.SetTarget(animation1, tabTarget);
            Storyboard.SetTargetProperty(animation1, new PropertyPath("Width"));
            
                      
            DoubleAnimation animation2 = new DoubleAnimation();


            Duration verticalTabdDuration = new Duration(TimeSpan.FromMilliseconds(450));

            animation2.Duration = verticalTabdDuration;
            animation2.From = 0;
            animation2.To = 1;
            // Replaces the 350 ms set above so the storyboard lasts until the 450 ms title fade
            // finishes.
            storyboard.Duration = verticalTabdDuration;
            storyboard.Children.Add(animation2);


            Storyboard.SetTarget(animation2, verticalTabTarget);
            Storyboard.SetTargetProperty(animation2, new PropertyPath("Opacity"));

            return storyboard;
        }

        /// <summary>
        /// Once a collapse ends, puts the button gradient back on the Grid inside
        /// lastCollapsedBorder.
        /// </summary>
        private void SB_Collapse_Completed(object sender, EventArgs e)
        {
            if (lastCollapsedBorder != null)
            {
                Grid tabGrid = (Grid)lastCollapsedBorder.Child;
                tabGrid.Background = BindableValues.ButtonGradientBrush;
            }
        }

        /// <summary>
        /// Only widens the tab from 36 to 526 in 350 ms; there is no opacity animation, so
        /// AnimateTab hides the title by setting Opacity to 0.
        /// </summary>
        private Storyboard CreateHoverStoryboard(DependencyObject tabTarget, DependencyObject verticalTabTarget)
        {
            Storyboard storyboard = new Storyboard();
            DoubleAnimation animation1 = new DoubleAnimation();

            Duration duration = new Duration(TimeSpan.FromMilliseconds(350));

            animation1.Duration = duration;
            animation1.From = _collapsedWidth;
            animation1.To = _expandedWidth;
            storyboard.Duration = duration;
            storyboard.Children.Add(animation1);

            Storyboard.SetTarget(animation1, tabTarget);
            Storyboard.SetTargetProperty(animation1, new PropertyPath("Width"));


            return storyboard;
        }
        #endregion

        #region Animation Delegates
        private void Bookshelf_OnFavoritesUpdated(UserControl source)
        {
            FavoritesControl1.LoadData();
        }

        #endregion

        #region Click Handlers

        /// <summary>
        /// Expects BookshelfPanel's children in tab order, each Border holding a Grid whose child 0
        /// is the VerticalTab and child 1 the content grid; other layouts throw on the casts or
        /// indexes. Example: clicking Tab3 while Tab1 is open collapses Tab1 (526 to 36), expands
        /// Tab3 (36 to 526), hides Tab1's content and shows Tab3's.
        /// </summary>
        private void AnimateTab(Border selectedTab, int currentTabIndex, int selectedTabIndex)
        {
            // Pauses the featured video on every switch, whichever two tabs are involved.
            if (FeaturedVideoControl1 != null)
            {
                FeaturedVideoControl1.PauseVideo();
            }


            collapseAnimations[currentTabIndex - 1].Begin();
            hoverAnimations[selectedTabIndex - 1].Begin();

            Border parentTab1 = (Border)BookshelfPanel.Children[currentTabIndex - 1];
            Grid container1 = (Grid)parentTab1.Child;

            Grid content1 = (Grid)container1.Children[1];            
            Grid container2 = (Grid)selectedTab.Child;

            Grid content2 = (Grid)container2.Children[1];

            // The old tab takes the button gradient and the new one the content gradient; both are
            // shared single instances.
            container1.Background = BindableValues.ButtonGradientBrush;
            content1.Visibility = Visibility.Collapsed;            
            container2.Background = BindableValues.ContentGradientBrush;

            //Hide Tab
            //If it is the same tab, it may already have been rendered at 36px
            //so explicitly hide the tab once the Hover animation has begun
            VerticalTab tab = (VerticalTab)container2.Children[0];
            tab.Opacity = 0;
            content2.Visibility = Visibility.Visible;
                        

        }

        /// <summary>
        /// selectedTabIndex is set before the check and currentTabIndex only after it, so
        /// AnimateTab receives the previous tab; clicking the already open tab skips the animation.
        /// </summary>
        private void Tab1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            selectedTabIndex = 1;
                    
            if (currentTabIndex != selectedTabIndex)
            {
                AnimateTab((Border)sender, currentTabIndex, selectedTabIndex);
            }

            currentTabIndex = 1;

        }

        private void Tab2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            selectedTabIndex = 2;
            if (currentTabIndex != selectedTabIndex)
            {
                AnimateTab((Border)sender, currentTabIndex, selectedTabIndex);
            }
            currentTabIndex = 2;
        }

        private void Tab3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            selectedTabIndex = 3;
            if (currentTabIndex != selectedTabIndex)
            {
                AnimateTab((Border)sender, currentTabIndex, selectedTabIndex);
            }
            currentTabIndex = 3;
        }

        private void Tab4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            selectedTabIndex = 4;
            if (currentTabIndex != selectedTabIndex)
            {
                AnimateTab((Border)sender, currentTabIndex, selectedTabIndex);
            }
            currentTabIndex = 4;
        }

       


        #endregion


    }
}
