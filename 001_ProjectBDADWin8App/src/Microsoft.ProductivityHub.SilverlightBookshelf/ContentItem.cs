/*
 * Holds one library entry's display data: title, abstract, links, product, difficulty and rating.
 * Entries sort by title, so a list of them can be ordered with List.Sort. Entries are filled field
 * by field after the parameterless constructor. Most string fields start with placeholder text,
 * which shows wherever a source leaves them unset.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Microsoft.ProductivityHub.SilverlightBookshelf
{
    public class ContentItem : IComparable<ContentItem>
    {
        private string _title = "Default Title";
        private string _docUrl = "";
        private string _abstract = "Default Abstract";
        private string _iconUrl = "";
        private BitmapImage _icon = null;
        /// <summary>
        /// Fraction of a full rating in the range 0..1 when it is set from a 0–5 star average; it
        /// stays 0.5 until assigned.
        /// </summary>
        private double _ratingValue = 0.5d;
        private string _docId = "";
        private string _product = "DefaultProduct";
        private string _difficulty = "DefaultDifficulty";
        private int _numberOfRatings = 0;

        public ContentItem()
        {
        }

        public ContentItem(string title, string docAbstract)
        {
            this.Title = title;
            this.Abstract = docAbstract;
        }

        /// <summary>
        /// Uses culture-aware string comparison of the titles; this is what orders the favorites
        /// list when it is sorted.
        /// </summary>
        public int CompareTo(ContentItem item)
        {
            return this.Title.CompareTo(item.Title);
        }

        public string DocUrl
        {
            get { return this._docUrl; }
            set { this._docUrl = value; }
        }

        public string IconUrl
        {
            get { return _iconUrl; }
            set {_iconUrl = value;}
        }

        public BitmapImage Icon
        {
            // The image is built from IconUrl on first read and then cached, so changing IconUrl
            // later does not change it; the URL is parsed as a relative URI.
            get 
            {
                if (_icon == null)
                {
                    _icon = new BitmapImage(new Uri(this.IconUrl, UriKind.Relative));
                }
                return _icon; 
            }
        }

        public double RatingValue
        {
            // Values above 1 are taken as a five-star score and divided by 5, while values up to 1
            // are treated as already scaled: 4 becomes 0.8, 0.8 stays 0.8, and exactly 1 stays 1.
            set 
            {
                if (value > 1)
                {
                    _ratingValue = value / 5;
                }
                else
                {
                    _ratingValue = value;
                }
            }
            get { return _ratingValue; }
        }

        public string DocId
        {
            get { return _docId; }
            set { _docId = value; }
        }

        public string Product
        {
            get { return _product; }
            set { _product = value; }
        }

        public string Difficulty
        {
            get { return _difficulty; }
            set { _difficulty = value; }
        }

        public int NumberOfRatings
        {
            get { return _numberOfRatings; }
            set { _numberOfRatings = value; }
        }

        public string NumberOfRatingsString
        {
            // Uses the singular only for exactly one: 1 gives "(1 rating)" and 0 gives "(0
            // ratings)".
            get 
            {
                if (_numberOfRatings == 1)
                {
                    return "(" + _numberOfRatings + " rating)";
                }
                else
                {
                    return "(" + _numberOfRatings + " ratings)";
                }
            }
        }

        public string Abstract
        {
            get { return this._abstract; }
            set { this._abstract = value; }
        }

        public string Title
        {
            get { return this._title; }
            set { this._title = value; }
        }
    }
}
