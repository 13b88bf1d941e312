/*
 * Builds a zipped plugin: it copies a template folder from the user's application data into the
 * temp directory, writes a generated PHP main file into the copy, zips the folder to the chosen
 * path and then deletes the copy. Settings live in static fields that the constructor writes and
 * GetMainFile reads, replacing any null with a default, so a Package must be constructed before
 * BuildPlugIn runs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using Ionic.Zip;

namespace WP_Auto_Links
{
    class Package
    {
        /// <summary>
        /// Path.GetTempPath returns a path ending in a separator, so a folder name can be appended
        /// directly.
        /// </summary>
        private string tempFilePath = Path.GetTempPath();
        /// <summary>
        /// Source tree copied into every build; its contents are what surround the generated PHP
        /// file in the zip.
        /// </summary>
        public static DirectoryInfo templateDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\LorneLor\\WpAutoLinks\\tempDir");
        public static string name;
        public static string description;
        public static string Uri;
        public static string author;
        public static string authorUri;
        public static string saveLocation;
        public static string linkText;
        public static string linkUri;
        public static string frameUri;
        public static string frameHeight;
        public static string frameWidth;
        public static bool frameScrolling;
        /// <summary>
        /// The yes or no text written into the PHP file, derived from frameScrolling in the
        /// constructor.
        /// </summary>
        public static string scrolling;
        public static string framePosition;
        public static string frameBorder;
        public static string fileName;
        public static string saveFilePath;

        //constructor
        public Package(string Name, string Description, string URI, string Author, string AuthorUri, string SaveLocation, 
                            string LinkText, string LinkUri, string FrameUri, string FrameHeight, string FrameWidth, bool FrameScrolling,
                                string FramePosition, string FrameBorder, string FileName, string saveFlPath)
        {
            linkText = LinkText;
            linkUri = LinkUri;
            frameHeight = FrameHeight;
            frameWidth = FrameWidth;
            frameUri = FrameUri;
            frameBorder = FrameBorder;
            frameScrolling = FrameScrolling;
            if(frameScrolling)
            {
                scrolling = "yes";
            }
            else
            {
                scrolling = "no";

            }
            framePosition = FramePosition;
            name = Name;
            Uri = URI;
            description = Description;
            author = Author;
            authorUri = AuthorUri;
            saveFilePath = saveFlPath;
            // Removes .zip anywhere in the name and trims it: myplugin.zip becomes myplugin, which
            // names both the temp folder and the PHP file.
            fileName = FileName.Replace(".zip", "").Trim();
        }

        /// <summary>
        /// A write failure reaches BuildPlugIn, which reports it instead of zipping the plugin
        /// without its PHP file.
        /// </summary>
        private void BuildMainFile(string filePath, string fileName)
        {
            string mainFile = GetMainFile();

            // FileMode.Create overwrites an existing file; with filePath C:\Temp\myplugin\ and
            // fileName myplugin the file is C:\Temp\myplugin\myplugin.php.
            FileStream fileStream = new FileStream(filePath + fileName + ".php", FileMode.Create);
            StreamWriter streamWriter = new StreamWriter(fileStream);

            streamWriter.Write(mainFile);
            streamWriter.Flush();
            streamWriter.Close();
            fileStream.Close();
        }

        //escapes a value for use inside a single quoted PHP string
        private static string EscapePhp(string value)
        {
            // Backslashes are doubled before quotes are escaped, so the backslash added before a
            // quote isn't doubled again: O'Brien becomes O\'Brien.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        private string GetMainFile()
        {
            //variable defaults
            if (name == null) { name = "WP Auto Links"; }
            // Defaults are written back into the static fields, so later reads in this process see
            // the default instead of null.
            if (Uri == null) { Uri = "http://lornelor.com/wpautolinks"; }
            if (description == null) { description = "Automatically Creates Links For Keywords On Your Site"; }
            if (author == null) { author = "LorneLor"; }
            if (authorUri == null) { authorUri = "http://lornelor.com"; }
            if (linkUri == null) { linkUri = "http://lornelor.com"; }
            if (linkText == null) { linkText = "Help..."; }
            if (framePosition == null) { framePosition = "NONE"; }
            if (frameHeight == null) { frameHeight = "0"; }
            if (frameWidth == null) { frameWidth = "0"; }
            if (frameUri == null) { frameUri = "http://lornelor.com"; }
            if (frameBorder == null) { frameBorder = "0"; }
            if (scrolling == null) { scrolling = "no"; }


            //end variable defaults


            string mainFile;
            // Emits a WordPress plugin header comment, then define calls holding the settings,
            // then loads core/plb.core.php only when class plb2_core doesn't exist yet, so the
            // class isn't declared twice.
            mainFile= @"<?php " +
"\n" + "/* " +
"\n" + @"Plugin Name: "+ name +
" \n" + @"Plugin URI: " + Uri +
"  \n" + @"Description: "+ description +
"  \n" + @"Author: "+ author +
"  \n" + @"Version: 1.0.0 " +
"\n" + @" Author URI: " + authorUri +
"  \n" + @"*/ " +
"define('PLB2_NAME','"+ EscapePhp(name) + @"'); " +
"\n" + @"define('PLB2_HELP_URL', '"+ EscapePhp(linkUri) +@"');  " +
"\n" + @"define('PLB2_HELP_ANCHOR', '"+ EscapePhp(linkText) +@"');  " +
"\n" + @"define('PLB2_IFRAME_POSTION', '"+ framePosition +@"');  " +
"\n" + @"define('PLB2_IFRAME_HEIGHT', '"+ frameHeight +@"');  " +
"\n" + @"define('PLB2_IFRAME_WIDTH', '"+ frameWidth +@"');  " +
"\n" + @"define('PLB2_IFRAME_URL', '"+ EscapePhp(frameUri) +@"');  " +
"\n" + @"define('PLB2_IFRAME_FRAMEBORDER', '"+ frameBorder +@"');  " +
"\n" + @"define('PLB2_IFRAME_SCROLLING', '"+ scrolling +@"');  " +
"\n" + @"If(!class_exists('plb2_core')): " +
"\n" + @"    require_once('core/plb.core.php'); " + 
"\n" + @"    $plb2 = new plb2_core(); " +
"\n" + @"    $plb2->init(); " +
"\n" + "endif;\t " +
"\n" + @"?>";

            return mainFile;
        }
        private string BuildDirectory(string filePath, string dirName)
        {
            // Creates the folder and copies the whole template into it before any generated file
            // is added.
            DirectoryInfo targetDirectory = Directory.CreateDirectory(filePath + "\\" + dirName);

            CopyAll(templateDir, targetDirectory);

            // The returned path ends in a separator, so BuildMainFile can append the file name
            // directly.
            return filePath + dirName + "\\";
        }
        private void DeleteDirectory(string filepath, string dirname)
        {
            // Deletes the folder at filepath and everything under it.
            Directory.Delete(filepath, true);
        }

        private void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            // Check if the target directory exists, if not, create it.
            if (Directory.Exists(target.FullName) == false)
            {
                Directory.CreateDirectory(target.FullName);
            }

            // Copy each file into it's new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                // The overwrite flag lets a file already present from an earlier build be replaced
                // instead of throwing.
                fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                // Recursion mirrors nested folders at any depth; CreateSubdirectory succeeds even
                // when the folder already exists.
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }
        private void BuildZipFile(string directoryPath, string savePath)
        {
            using (ZipFile zip = new ZipFile())
            {
                // The disposing block releases the archive once Save has written it to savePath.
                zip.AddDirectory(directoryPath);
                zip.Save(savePath);
            }
        }

        public string BuildPlugIn()
        {
            // The folder must exist and hold the template before the PHP file is written into it.
            string filePath = BuildDirectory(tempFilePath, fileName);

            try
            {
                BuildMainFile(filePath, fileName);
                BuildZipFile(filePath, saveFilePath);
                // Deletion runs only after the zip has been saved, because the archive is read
                // from this folder.
                DeleteDirectory(filePath, fileName);
            }
            catch (System.Exception e)
            {
                // Any failure while writing, zipping or deleting is returned as text rather than
                // thrown, so the caller shows it as a normal result.
                return "An error has occured: " + e.Message;
            }

            return "Plugin " + name + " has been saved to:\n" + saveFilePath;
        }
    }
}
