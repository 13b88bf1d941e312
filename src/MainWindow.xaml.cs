/*
 * Collects plugin settings from a WPF form, validates them and hands them to a background worker
 * that builds the plugin archive. A click on the generate button runs checkInput, which checks
 * each text box in turn and copies accepted values into the static fields of inputs; a field
 * holding the word NULL is stored as null so Package applies its default. buildPlugin then asks
 * for a zip path and starts the worker, whose DoWork reads inputs off the UI thread, constructs a
 * Package and returns the message from BuildPlugIn. RunWorkerCompleted restores the button and
 * progress bar and shows that message. While the worker runs, the same button acts as cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace WP_Auto_Links
{
    /// <summary>
    /// Static fields that carry the validated form values from checkInput on the UI thread to
    /// BuildPlugin_DoWork on the worker thread; a null string means the user typed NULL and Package
    /// should use its default.
    /// </summary>
    public struct inputs
    {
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
        /// <summary>
        /// Only assigned when an iframe position box is checked; otherwise it keeps its previous
        /// value, false before any run.
        /// </summary>
        public static bool frameScrolling;
        /// <summary>
        /// Holds one of BOTH, TOP, BOTTOM or NONE, as set at the end of checkInput.
        /// </summary>
        public static string framePosition;
        public static string frameBorder;
        /// <summary>
        /// File name without its folder, taken from SafeFileName, while saveLocation holds the full
        /// path of the same file.
        /// </summary>
        public static string fileName;

    }
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Worker declared as a window resource and fetched in the constructor, so every handler
        /// below uses that one instance.
        /// </summary>
        BackgroundWorker backgroundWorker;
        public MainWindow()
        {
            InitializeComponent();
            // FindResource returns the worker declared in XAML rather than a new one, so any
            // handlers attached there are the ones that run.
            backgroundWorker = (BackgroundWorker)this.FindResource("backgroundWorker");
            webBrowserMain.Navigate(new Uri("http://lornelor.com"));
            webBrowserTraining.Navigate(new Uri("http://lornelor.com/wpautolinks/video.php"));            
        }

        private void buildPlugin()
        {

                // Example: choosing C:\out\myplugin.zip stores fileName myplugin.zip and
                // saveLocation C:\out\myplugin.zip; a cancelled dialog leaves everything as it was
                // and starts no work.
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Zip File (.zip)|*.zip";

               if(saveFileDialog.ShowDialog() == true)
               {
                    // Changing the caption to Cancel makes the next click of the same button take
                    // the cancel branch in buttonGeneratePlugin_Click.
                    buttonGeneratePlugin.Content = "Cancel";
                    progressBarMain.IsIndeterminate = true;
                    inputs.fileName = saveFileDialog.SafeFileName;
                    inputs.saveLocation = saveFileDialog.FileName;
                    // The save path must be in inputs before this call, because DoWork reads it
                    // from there on another thread.
                    backgroundWorker.RunWorkerAsync();
                }
        }

        private void checkBoxIframe_Checked(object sender, RoutedEventArgs e)
        {
            // The four iframe boxes stay enabled while at least one of the top or bottom boxes is
            // checked, and are disabled only when both are unchecked.
            if(checkBoxIframeBottom.IsChecked == false && checkBoxIframeTop.IsChecked == false)
            {
                textBoxIframeBorder.IsEnabled = false;
                textBoxIframeHeight.IsEnabled = false;
                textBoxIframeUri.IsEnabled = false;
                textBoxIframeWidth.IsEnabled = false;
             }
            else
            {
                textBoxIframeBorder.IsEnabled = true;
                textBoxIframeHeight.IsEnabled = true;
                textBoxIframeUri.IsEnabled = true;
                textBoxIframeWidth.IsEnabled = true;
            }
        }
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Clears the yellow highlight that checkInput puts on a rejected field once the user
            // starts typing in it.
            tb.Background = SystemColors.WindowBrush;
        }

        //restricts input to numbers
        private void textBoxIframeHeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled drops the typed text, so only characters accepted by IsTextAllowed
            // reach the box.
            e.Handled = !IsTextAllowed(e.Text);
        }
        
        private void buttonGeneratePlugin_Click(object sender, RoutedEventArgs e)
        {
            // The caption doubles as the running flag: buildPlugin sets it to Cancel when work
            // starts and RunWorkerCompleted sets it back.
            if(buttonGeneratePlugin.Content == "Cancel")
            {
                // CancelAsync only raises a request; DoWork checks it at fixed points, and
                // RunWorkerCompleted resets the button afterwards.
                backgroundWorker.CancelAsync();
                return;
            }
            // Nothing is saved or started unless every field passes; checkInput has already shown
            // a message on failure.
            if (checkInput())
            {
                buildPlugin();
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with a URI string hands it to the shell, which opens the default
            // handler for that scheme.
            System.Diagnostics.Process.Start(((Hyperlink)sender).NavigateUri.ToString());
        }
       
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cancellation is polled only here and after the Package is constructed, so a request
            // made once BuildPlugIn has started doesn't stop the build.
            if(backgroundWorker.CancellationPending == true)
            {
                e.Cancel = true;
                return;
            }
             // saveLocation is passed twice, once as SaveLocation and once as the final path
             // argument.
             Package package = new Package(inputs.name, inputs.description, inputs.Uri, inputs.author, inputs.authorUri, inputs.saveLocation, 
                 inputs.linkText, inputs.linkUri, inputs.frameUri, inputs.frameHeight, inputs.frameWidth, inputs.frameScrolling, inputs.framePosition,
                 inputs.frameBorder, inputs.fileName, inputs.saveLocation);
             if (backgroundWorker.CancellationPending == true)
             {
                 e.Cancel = true;
                 return;
             }
             // BuildPlugIn returns a success or error message as a string; failures it catches
             // arrive here as a Result, not as e.Error.
             e.Result = package.BuildPlugIn();
        }

        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread, so the button and progress bar can be reset here whatever the
            // outcome.
            buttonGeneratePlugin.Content = "Generate Plugin";
            progressBarMain.IsIndeterminate = false;
            if(e.Cancelled)
            {
                MessageBox.Show("The task has been cancelled");
            }
           else if(e.Error != null)
           {
               // Only exceptions that escape DoWork reach this branch, for example one thrown
               // while creating the temp directory before BuildPlugIn's try block.
               MessageBox.Show("Error. Details: " + e.Error.ToString());
           }
           else
           {
                // Result is the string returned by BuildPlugIn, either the saved path or the
                // caught error message.
                MessageBox.Show(e.Result.ToString());
           }
        }
               
        private static bool IsTextAllowed(string text)
        {
            // Matches any run of characters other than digits, dot and hyphen: 300 and -3 pass, 3a
            // fails because of the a.
            Regex regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        //checks the text boxes and stores their values, NULL selects the default value
        private bool checkInput()
        {
            // Plugin name
            if (textBoxPluginName.Text.Trim() == "")
            {
                // Each failure highlights the field, switches to the tab holding it, explains and
                // stops; fields checked earlier in the same call keep their new values in inputs.
                textBoxPluginName.Background = System.Windows.Media.Brushes.Yellow;
                tabControlMain.SelectedIndex = 2;
                MessageBox.Show("Please enter a name for your plugin, or NULL to use the default. ex: WP No Escape", "Invalid Plugin Name", MessageBoxButton.OK);                
                return false;
            }
            else if (textBoxPluginName.Text.Trim().ToLower() == "null")
            {
                // NULL in any letter case becomes null here, which GetMainFile later replaces with
                // its default.
                inputs.name = null;
            }
            else
            {
                inputs.name = textBoxPluginName.Text.Trim();
            }

            // Plugin description
            if (textBoxPluginDescription.Text.Trim() == "")
            {
                textBoxPluginDescription.Background = System.Windows.Media.Brushes.Yellow;
                tabControlMain.SelectedIndex = 2;
                MessageBox.Show("Please enter a description of your plugin or NULL to use the default.", "Invalid Description", MessageBoxButton.OK);               
                return false;
            }
            else if (textBoxPluginDescription.Text.Trim().ToLower() == "null")
            {
                inputs.description = null;
            }
            else
            {
                inputs.description = textBoxPluginDescription.Text.Trim();
            }

            //plugin Uri
            if (!isValidURL(textBoxPluginURI.Text.Trim()))
            {
                // isValidURL also accepts NULL, so that word reaches the next branch; an empty box
                // fails the pattern and is rejected.
                textBoxPluginURI.Background = System.Windows.Media.Brushes.Yellow;
                tabControlMain.SelectedIndex = 2;
                MessageBox.Show("Please enter the plugin's URI or NULL to use the default. ex: http://yoursite.com/plugin", "Invalid Plugin URL", MessageBoxButton.OK);                
                return false;
            }
            else if (textBoxPluginURI.Text.Trim().ToLower() == "null")
            {
                inputs.Uri = null;
            }
            else
            {
                inputs.Uri = textBoxPluginURI.Text.Trim();
            }

            // Plugin author
            if (textBoxPluginAuthor.Text.Trim() == "")
            {
                textBoxPluginAuthor.Background = System.Windows.Media.Brushes.Yellow;
                tabControlMain.SelectedIndex = 2;
                MessageBox.Show("Please enter the author's name or NULL to use the default.", "Invalid Author", MessageBoxButton.OK);                
                return false;
            }
            else if (textBoxPluginAuthor.Text.Trim().ToLower() == "null")
            {
                inputs.author = null;
            }
            else
            {
                inputs.author = textBoxPluginAuthor.Text.Trim();
            }

            // Plugin author uri
            if (!isValidURL(textBoxAuthorURI.Text.Trim()))
            {
                textBoxAuthorURI.Background = System.Windows.Media.Brushes.Yellow;
                tabControlMain.SelectedIndex = 2;
                MessageBox.Show("Please enter the author's URI or NULL to use the default. ex: http://yoursite.com", "Invalid Plugin URL", MessageBoxButton.OK);               
                return false;
            }
            else if (textBoxAuthorURI.Text.Trim().ToLower() == "null")
            {
                inputs.authorUri = null;
            }
            else
            {
                inputs.authorUri = textBoxAuthorURI.Text.Trim();
            }

            //help link text
            if (textBoxHelpLinkText.Text.Trim() == "")
            {
                textBoxHelpLinkText.Background = System.Windows.Media.Brushes.Yellow;
                tabControlMain.SelectedIndex = 2;
                MessageBox.Show("Please enter the text you wish to display on the help link or NULL to use the default. ex: Click Here For Help", "Invalid Link Text", MessageBoxButton.OK);             
                return false;
            }
            else if (textBoxHelpLinkText.Text.Trim().ToLower() == "null")
            {
                inputs.linkText = null;
            }
            else
            {
                inputs.linkText = textBoxHelpLinkText.Text.Trim();
            }

            //help link uri
            if (!isValidURL(textBoxHelpLinkURI.Text.Trim()))
            {
                textBoxHelpLinkURI.Background = System.Windows.Media.Brushes.Yellow;
                tabControlMain.SelectedIndex = 2;
                MessageBox.Show("Please enter the help link's URI or NULL to use the default. ex: http://yoursite.com/helplink", "Invalid Help Link URI", MessageBoxButton.OK);                
                return false;
            }
            else if (textBoxHelpLinkURI.Text.Trim().ToLower() == "null")
            {
                inputs.linkUri = null;
            }
            else
            {
                inputs.linkUri = textBoxHelpLinkURI.Text.Trim();
            }
            //frame position
            if (checkBoxIframeBottom.IsChecked == true || checkBoxIframeTop.IsChecked == true)
            {
                if (checkBoxIframeTop.IsChecked == true && checkBoxIframeBottom.IsChecked == true)
                {
                    // Both boxes give BOTH, only top gives TOP, and the remaining case, only
                    // bottom, gives BOTTOM.
                    inputs.framePosition = "BOTH";
                }
                else if (checkBoxIframeTop.IsChecked == true)
                {
                    inputs.framePosition = "TOP";
                }
                else
                {
                    inputs.framePosition = "BOTTOM";
                }

                //frame scrolling
                if (radioButtonScrollingYes.IsChecked == true)
                {
                    // Any state of the yes button other than checked, including null, counts as no
                    // scrolling.
                    inputs.frameScrolling = true;
                }
                else
                {
                    inputs.frameScrolling = false;
                }

                //frame uri
                if (!isValidURL(textBoxIframeUri.Text.Trim()))
                {
                    textBoxIframeUri.Background = System.Windows.Media.Brushes.Yellow;
                    tabControlMain.SelectedIndex = 3;
                    MessageBox.Show("Please enter the iframe's URI or NULL to use the default. ex: http://yoursite.com", "Invalid Frame URI", MessageBoxButton.OK);                   
                    return false;
                }
                else if (textBoxIframeUri.Text.Trim().ToLower() == "null")
                {
                    inputs.frameUri = null;
                }
                else
                {
                    inputs.frameUri = textBoxIframeUri.Text.Trim();
                }

                //frame height
                if (textBoxIframeHeight.Text.Trim() == "")
                {
                    // Height, width and border are checked only for emptiness here; the text
                    // itself is passed on unchanged as a string.
                    textBoxIframeHeight.Background = System.Windows.Media.Brushes.Yellow;
                    tabControlMain.SelectedIndex = 3;
                    MessageBox.Show("Please enter the height of the iframe in pixels. ex: 300", "Invalid Frame Height", MessageBoxButton.OK);               
                    return false;
                }
                else if (textBoxIframeHeight.Text.Trim().ToLower() == "null")
                {
                    inputs.frameHeight = null;
                }
                else
                {
                    inputs.frameHeight = textBoxIframeHeight.Text.Trim();
                }

                //frame Width
                if (textBoxIframeWidth.Text.Trim() == "")
                {
                    textBoxIframeWidth.Background = System.Windows.Media.Brushes.Yellow;
                    tabControlMain.SelectedIndex = 3;
                    MessageBox.Show("Please enter the width of the iframe in pixels. ex: 300", "Invalid Frame Width", MessageBoxButton.OK);                    
                    return false;
                }
                else if (textBoxIframeWidth.Text.Trim().ToLower() == "null")
                {
                    inputs.frameWidth = null;
                }
                else
                {
                    inputs.frameWidth = textBoxIframeWidth.Text.Trim();
                }

                //Frame border
                if (textBoxIframeBorder.Text.Trim() == "")
                {
                    textBoxIframeBorder.Background = System.Windows.Media.Brushes.Yellow;
                    tabControlMain.SelectedIndex = 3;
                    MessageBox.Show("Please enter the border size of the iframe in pixels, 0 to have no border. ex: 3", "Invalid Frame Border", MessageBoxButton.OK);                    
                    return false;
                }
                else if (textBoxIframeBorder.Text.Trim().ToLower() == "null")
                {
                    inputs.frameBorder = null;
                }
                else
                {
                    inputs.frameBorder = textBoxIframeBorder.Text.Trim();
                }
            }
            else { inputs.framePosition = "NONE"; }

            // Reached only after every required field passed, so inputs now holds a complete set
            // for DoWork.
            return true;
        }


        private static bool isEmail(string inputEmail)
        {
            // Null and empty input return false before the pattern runs.
            if (inputEmail == null || inputEmail.Length == 0)
            {
                return false;
            }
            Regex emailRegex = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
            @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))" +
            @"([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
            return emailRegex.IsMatch(inputEmail);
        }

        private static bool isValidURL(string url)
        {
            string strRegex = @"^(http|https|ftp)\://[a-zA-Z0-9\-\.]+\.[a-zA-Z]{1,3}(:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\-\._\?\,\'/\\\+&amp;%\$ \=~])*[^\.\,\)\(\s]$";
            Regex re = new Regex(strRegex, RegexOptions.Compiled | RegexOptions.IgnoreCase);

            // The literal NULL in any case also counts as valid so the caller can map it to a
            // default; an empty string fails both tests.
            if (re.IsMatch(url) || url.Trim().ToLower() == "null")
                return true;
            return false;
        }

        private static bool isValidFilePath(string filePath)
        {
            // Only an existing directory counts as valid; a path to a file returns false.
            if (!Directory.Exists(filePath))
            {
                return false;
            }

            return true;
        }

        private static bool isValidFileName(string fileName)
        {
            // Builds a character class from every character the platform forbids in file names,
            // escaped so none of them acts as regex syntax.
            Regex regex = new Regex("[" + Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars())) + "]");
            // A name also fails if it contains a space: my plugin is rejected, my_plugin passes.
            if (regex.IsMatch(fileName) || fileName != fileName.Replace(" ", ""))
            {
                return false;
            }

            return true;
        }
                
    }
}
