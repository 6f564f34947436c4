/*
 * Defines plain data records for products, content library items, coaches and forum discussions,
 * plus the console entry point. Main parses the command line with Arguments, stops with a usage
 * message unless a non-empty target value was given, opens a randomly named log file in the
 * working directory, and hands that writer and the target URL to an Importer before calling
 * PerformImport.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace ImportHub2007Content
{
    public struct Product
    {
        public string Title;

        public Product(string title)
        {
            Title = title; 
        }
    }

    public struct ContentLibraryItem
    {
        public string FileName;
        public string Title;
        public string Abstract;
        public string Product;
        public bool AppearsInRotator;
        public string ScreenCaptureImage;
        public bool IsVideoContent;
        public bool IsFeaturedContent;
        public string Difficulty;
    }

    public class Coach
    {
        public string DomainUserName;
        public string Title;
        public string ContactMethod;
        public string PictureUrl;
        public string Products;
        public string Features;
        public string Group;
        public string Availability;
    }

    public struct ForumDiscussionItem
    {
        public string ID;
        public string Title;
        public string Body;
        public string TrimmedBody;
        public string Product;
        public string Author;
        public string Editor;
        public string ThreadIndex;
        /// <summary>
        /// Nested items of the same type, so a discussion and its replies form a tree; like any
        /// struct field it stays null until assigned.
        /// </summary>
        public List<ForumDiscussionItem> Replies;
    }


    class Program
    {
        // Parameters:
        // -target: <required> URL to the target Hub2010 site 

        private static void DisplayUsage()
        {
            System.Console.WriteLine("ImportHub2007Content - performs migration of key content from an existing 2007 Productivity Hub site collection to an existing 2010 Productivity Hub site.\r\n");
            System.Console.WriteLine("Required Parameter:");
            System.Console.WriteLine("\t-target [hub2010Url] ");
            System.Console.WriteLine();
            System.Console.WriteLine("Example:");
            System.Console.WriteLine(@"ImportHub2007Content -target http://farm2/sites/productivityHub");
            System.Console.WriteLine();
        }

        static void Main(string[] args)
        {
            Arguments arguments = new Arguments(args);

            // The StringDictionary behind the indexer returns null for a missing key and matches
            // keys case-insensitively, so "-Target x" also works, while "-target" with no value or
            // "-target=" leads to the usage message.
            if (string.IsNullOrEmpty(arguments["target"]) )
            {
                System.Console.WriteLine("Error: A required parameter is missing");
                DisplayUsage();
                return;
            }

            // create a debug log file
            string filename = "ImportHub_" + Path.GetRandomFileName().Replace('.', 'a') + ".log";
            // GetRandomFileName gives a name such as "abcdefgh.xyz", so after the dot becomes 'a'
            // the log is ImportHub_abcdefghaxyz.log.
            StreamWriter sw = File.CreateText(filename);

            // The importer receives the log writer, and TargetUrl is set before PerformImport is
            // called.
            Importer importer = new Importer(sw);
            importer.TargetUrl = arguments["target"];
            importer.PerformImport();
        }


    }
}
