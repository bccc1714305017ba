/*
 * Main window of a link checker. Start normalizes the entered domain, resolves it by DNS and then
 * launches four background tasks that share one cancellation token. A crawler collects links, a
 * transfer loop moves them into ListOfWebsiteToCheck, a checker takes them one at a time and
 * builds a result (from ResultCache or from URLResultGenerator lookups) that it inserts at the top
 * of the grid, and a stats loop refreshes the labels. Stop cancels the token. The export buttons
 * write grid rows to CSV files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;

namespace Outbound_Link_Checker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        public bool KillSwitch;

        /// <summary>
        /// Queue of crawled links waiting to be checked. The transfer task appends to it, the
        /// checker reads its first entry and removes it only after the result is stored, and every
        /// access under lock("ListOfWebsiteToCheck") is kept apart from the others.
        /// </summary>
        public List<WebsiteDetails> ListOfWebsiteToCheck = new List<WebsiteDetails>();
        public HashSet<string> HashOfWebsitesReturned = new HashSet<string>();
        /// <summary>
        /// Results already checked in this run; when a later link has the same URL, the checker
        /// reuses a copy of the cached result instead of repeating the lookups.
        /// </summary>
        public List<ResultObjectForURL> ResultCache = new List<ResultObjectForURL>();

        /// <summary>
        /// Only the checker task increments it, once per stored result, so the first row of a run
        /// gets ID 1 and the newest row has the highest ID.
        /// </summary>
        public volatile int IdCounter = 0;

        /// <summary>
        /// Its token is given to all four tasks of a run, and Start replaces it on each run.
        /// </summary>
        public CancellationTokenSource tokenSource = new CancellationTokenSource();

        /// <summary>
        /// CheckForInternetConnection polls this flag before it runs its check.
        /// </summary>
        public static bool LoadedMainWindow = false;

        /// <summary>
        /// Set by the transfer task when the crawler finishes or fails. The checker loop ends only
        /// once this is true and the queue is empty.
        /// </summary>
        public bool EndOfScrape = false;

        public MainWindow()
        {
            InitializeComponent();

            // Returns at once, because the check runs on a pool thread that first waits for
            // LoadedMainWindow.
            CheckForInternetConnection();

            IntroWindow Intro = new IntroWindow();

            Intro.IntroBrowser.Navigate("https://DalmeVia.example/free-software/intro-page");
            Intro.Show();

            // The main window stays hidden while the intro window is shown.
            Application.Current.MainWindow.Hide();
        }

        /// <summary>
        /// Polls once a second until LoadedMainWindow is true, then downloads one page. A non-empty
        /// or empty response returns without a message. Any exception shows an error dialog on the
        /// main window.
        /// </summary>
        public void CheckForInternetConnection()
        {
            Task.Run(() =>
            {

                // Wait for main window to have loaded before checking for internet and showing errors
                do
                {
                    Thread.Sleep(1000);
                }
                while (LoadedMainWindow == false);

                try
                {
                    using (var client = new WebClient())
                    {
                        if (client.DownloadString("http://www.bing.com").Length > 0)
                        {
                            return;
                        }
                    }
                }
                catch (WebException)
                {
                    // The dialog has to be created on the UI thread, hence Dispatcher.Invoke.
                    // ShowMessageAsync is not awaited, so the pool thread ends once the dialog is
                    // started.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var mainWindow = Application.Current.MainWindow as MetroWindow;
                        mainWindow.MetroDialogOptions.ColorScheme = MetroDialogColorScheme.Accented;
                        mainWindow.ShowMessageAsync("error", "Internet connection must be present");
                    });
                }
                catch (Exception)
                {
                    // Every other exception type gets the same message as a WebException.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var mainWindow = Application.Current.MainWindow as MetroWindow;
                        mainWindow.MetroDialogOptions.ColorScheme = MetroDialogColorScheme.Accented;
                        mainWindow.ShowMessageAsync("error", "Internet connection must be present");
                    });
                }
            });
        }

        private void OutBoundDomainClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The hyperlink's DataContext is the grid row's result object. A bad cast or a
                // failed launch is ignored.
                var context = (ResultObjectForURL)((Hyperlink)e.OriginalSource).DataContext;
                System.Diagnostics.Process.Start("http://" + context.URL);
            }
            catch { }
        }

        private void SourcePageClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var context = (ResultObjectForURL)((Hyperlink)e.OriginalSource).DataContext;
                Uri sourcePageUri;
                // Only an absolute http or https source page is opened; any other value makes the
                // click do nothing.
                if (Uri.TryCreate(context.SourcePage, UriKind.Absolute, out sourcePageUri)
                    && (sourcePageUri.Scheme == Uri.UriSchemeHttp || sourcePageUri.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start(sourcePageUri.AbsoluteUri);
                }
            }
            catch { }
        }

        private void exitThis(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void showSettings(object sender, RoutedEventArgs e)
        {
            Settings SettingsWindow = new Settings(this);
        }

        private void visitWebPage(object sender, RoutedEventArgs e)
        {
            Process.Start("http://" + Outbound_Link_Checker.Properties.Settings.Default.WebsiteAddress);
        }

        private void showAbout(object sender, RoutedEventArgs e)
        {
            // Opens modally, centered over the main window.
            Window displayAbout = new AboutWindow();
            displayAbout.Owner = Application.Current.MainWindow;
            displayAbout.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            displayAbout.ShowDialog();
        }

        /// <summary>
        /// Start handler. It resets the run state, turns the text box into a bare host name, checks
        /// that the name resolves, and then starts the crawler, transfer, checker and stats tasks.
        /// Each Task.Run receives the new token, so a task whose token is already cancelled before
        /// it is scheduled never runs.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            Logger.AddToActivityLog("Starting....");

            // Reset so the new checker keeps waiting for the new crawl instead of ending on the
            // previous run's flag.
            EndOfScrape = false;

            StartButton.IsEnabled = false;
            StopButton.IsEnabled = true;
            IdCounter = 0;
            // New collections replace the old ones. Tasks of a stopped run read these fields
            // through this, so they would reach the new collections; that is why they check
            // cancellation before they write.
            ListOfWebsiteToCheck = new List<WebsiteDetails>();
            HashOfWebsitesReturned = new HashSet<string>();
            ResultCache = new List<ResultObjectForURL>();
            // The previous run is cancelled so its stats task stops writing the labels, and a
            // fresh token source is needed because a cancelled one stays cancelled.
            tokenSource.Cancel();
            tokenSource = new CancellationTokenSource();
            CancellationToken ct = tokenSource.Token;
            activityLog.Clear();
            // These locals are captured by the checker and stats lambdas of this run only, so an
            // earlier run's tasks cannot change the new counts. Both are written and read only
            // inside Dispatcher.Invoke on the UI thread.
            int BadWebsites = 0;
            int WebsitesCheckedCounter = 0;

            // Lets check if the IP resolves and we can continue
            string IPAddressOfWebsite;

            if (websiteTextBox.Text.ToLower().Contains("https://") || websiteTextBox.Text.ToLower().Contains("http://"))
            {
                websiteTextBox.Text = websiteTextBox.Text.ToLower().Replace("http://", "");
                websiteTextBox.Text = websiteTextBox.Text.ToLower().Replace("https://", "");
            }

            websiteTextBox.Text = websiteTextBox.Text.ToLower().TrimEnd('/');

            try
            {
                // The first resolved address is kept and later passed to IsItLiveOrDead. An empty
                // address array makes [0] throw, which the catch below handles like a DNS failure.
                IPAddressOfWebsite = Dns.GetHostAddresses(websiteTextBox.Text)[0].ToString();
                Logger.AddToActivityLog(websiteTextBox.Text + " seems like a valid domain....");
            }
            catch (Exception)
            {
                List<string> Errors = new List<string>();
                Errors.Add("Can't convert your domain to an IP address");
                // Blocks until the error dialog is closed, then restores the buttons so the user
                // can retry.
                ErrorMessageDisplayer EMD = new ErrorMessageDisplayer(this, Errors);
                StartButton.IsEnabled = true;
                StopButton.IsEnabled = false;
                return;
            }

            // Crawl the website for URLS - max level crawl this one is internal only
            WebsiteCrawler WC = new WebsiteCrawler();
            // Set before the crawler task starts, because the crawler reads the domain from here.
            WC.WebsiteDomain = websiteTextBox.Text;
            // This task just populates the result cache with websites
            Task.Run(() =>
            {
                WC.PopulateWithWebsites(ct);
            }, tokenSource.Token);

            // This task passes the internalURLs to the listOfWebsitesToCheckList
            Task.Run(() =>
            {
                // Clear DataGrid
                ClearDataGrid();

                // The grid is cleared from this task, through the dispatcher, at the start of each
                // run's transfer loop.
                Logger.AddToActivityLog("Starting crawl of website....");

                // Keep going until the scrappe stops!
                while (true)
                {
                    // Transfers once a second, so newly crawled links reach the queue in batches.
                    Thread.Sleep(1000);

                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    // Make sure we don't go searching for stuff if there's nothing to find. If it's stopped we want to get out!
                    if (WC.NoMoreWebsitesToReturn || WC.ErrorHasOccured)
                    {
                        if (WC.NoMoreWebsitesToReturn)
                        {
                            Logger.AddToActivityLog("Finished crawling website.");
                        }

                        if (WC.ErrorHasOccured)
                        {
                            Logger.AddToActivityLog("Error crawling website. Internal crawl task stopped.");
                        }

                        // Lets the checker stop once it has drained the queue. Without this flag,
                        // its loop would keep polling an empty queue until Stop.
                        EndOfScrape = true;
                        break;
                    }

                    // Locks on string literals. Interned literals make every
                    // lock("WebsiteCrawler") in the process share one monitor, so the crawler's
                    // adds take part here, and lock("ListOfWebsiteToCheck") keeps these adds apart
                    // from the checker's take and remove.
                    lock ("WebsiteCrawler")
                    lock ("ListOfWebsiteToCheck")
                    {
                        foreach (WebsiteDetails site in WC.ListOfWebsites)
                        {
                            // Appended in crawl order, and the checker always takes the first
                            // entry, so links are checked oldest first.
                            ListOfWebsiteToCheck.Add(site);
                        }

                        WC.ListOfWebsites.Clear();
                    }
                }

                // A stopped run logs nothing here, so the log of any later run stays clean.
                if (!ct.IsCancellationRequested)
                {
                    Logger.AddToActivityLog("Crawled all internal pages we can find.");
                }
            }, tokenSource.Token);


            // This is the cool bit that does all the work
            Task.Run(() =>
            {
                // One generator serves the whole run. For each uncached URL, FetchHTML is called
                // first, and the checks without arguments that follow are made on this same
                // instance.
                URLResultGenerator ResultGenerator = new URLResultGenerator();
                // The do-while runs at least once. It exits on cancellation, or once EndOfScrape
                // is true and the queue is empty. The one-second sleep per pass limits the checker
                // to about one link per second plus lookup time.
                do
                {
                    Thread.Sleep(1000);
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    WebsiteDetails currentWebsite;

                    // Count is read without the lock. Only this task removes entries, so a
                    // non-zero count still means there is a first entry to take inside the lock.
                    if (ListOfWebsiteToCheck.Count > 0)
                    {

                        bool DoWeHaveItAlready = false;

                        // Lets keep this order otherwise it can stack errors
                        lock ("ListOfWebsiteToCheck")
                        {
                            currentWebsite = ListOfWebsiteToCheck.First();
                        }

                        if (ct.IsCancellationRequested)
                        {
                            break;
                        }

                        ResultObjectForURL ResultObjectForURL = new ResultObjectForURL();

                        // A linear scan over every cached result. If several cached entries share
                        // the URL, the last match is the one used.
                        foreach (ResultObjectForURL ROBJ in ResultCache)
                        {
                            // Check if we already have it in the cache
                            if (ROBJ.URL == currentWebsite.URL)
                            {
                                // Make a shallow copy
                                ResultObjectForURL = ROBJ.ShallowCopy();

                                // Copy has copied the source page over rather than the original sourcepage so we need to update it here
                                ResultObjectForURL.SourcePage = currentWebsite.SourcePage;
                                DoWeHaveItAlready = true;
                            }
                        }

                        if (DoWeHaveItAlready)
                        {
                            Logger.AddToActivityLog("Loading " + currentWebsite.URL + " from cache....");

                            // Check anchor text of this link for spammy text but don't save to cache
                            Logger.AddToActivityLog("Busting anchor cache for " + currentWebsite.SourcePage + " outbound anchors....");

                            // The anchor check is repeated for cached links because the anchor
                            // texts come from the current linking page. It can only add an Alert;
                            // it never clears the OverallStatus that was copied from the cache.
                            ResultObjectForURL.SpammyAnchor = ResultGenerator.CheckForSpammyAnchors(currentWebsite.AnchorTextList);

                            // Any value that contains "Yes" marks the link red and raises an
                            // Alert. Exactly "No" marks it green. Any other value leaves the
                            // colour unset.
                            if (ResultObjectForURL.SpammyAnchor.Contains("Yes"))
                            {
                                ResultObjectForURL.SpammyAnchorColour = "Red";
                                ResultObjectForURL.OverallStatus = "Alert";
                            }

                            if (ResultObjectForURL.SpammyAnchor == "No")
                            {
                                ResultObjectForURL.SpammyAnchorColour = "Green";
                            }
                        }
                        else
                        {
                            Logger.AddToActivityLog("Checking " + currentWebsite.URL + "....");

                            // Download the HTML of the website and extract the data we need
                            ResultGenerator.FetchHTML(currentWebsite.URL);

                            // Populate the Source Page
                            ResultObjectForURL.SourcePage = currentWebsite.SourcePage;


                            ResultObjectForURL.SpammyAnchor = ResultGenerator.CheckForSpammyAnchors(currentWebsite.AnchorTextList);

                            if (ResultObjectForURL.SpammyAnchor.Contains("Yes"))
                            {
                                ResultObjectForURL.SpammyAnchorColour = "Red";
                                ResultObjectForURL.OverallStatus = "Alert";
                            }

                            if (ResultObjectForURL.SpammyAnchor == "No")
                            {
                                ResultObjectForURL.SpammyAnchorColour = "Green";
                            }

                            // Get OBL Count
                            int IntOBL = ResultGenerator.GetOBLCount(currentWebsite);
                            // Example with OBLBadLevel 50: a count of 73 gives "73", a red colour
                            // and an Alert, while a count of 12 gives "12" with no colour.
                            ResultObjectForURL.OBL = IntOBL.ToString();

                            if (IntOBL >= Outbound_Link_Checker.Properties.Settings.Default.OBLBadLevel)
                            {
                                ResultObjectForURL.OBLColour = "Red";
                                ResultObjectForURL.OverallStatus = "Alert";
                            }

                            // -1 is checked after the threshold. "Unknown" therefore replaces the
                            // text and colour, but not an Alert that was already set by a
                            // threshold at or below -1.
                            if (IntOBL == -1)
                            {
                                ResultObjectForURL.OBLColour = "Black";
                                ResultObjectForURL.OBL = "Unknown";
                            }


                            // Is foreign
                            ResultObjectForURL.Foreign = ResultGenerator.Foreign();

                            // A foreign result raises an Alert only when the ForeignIsBad setting
                            // is on. "Unknown" is shown in black whatever that setting is.
                            if (Outbound_Link_Checker.Properties.Settings.Default.ForeignIsBad && ResultObjectForURL.Foreign == "Yes")
                            {
                                ResultObjectForURL.ForeignColour = "Red";
                                ResultObjectForURL.OverallStatus = "Alert";
                            }

                            if (ResultObjectForURL.Foreign == "Unknown")
                            {
                                ResultObjectForURL.ForeignColour = "Black";
                            }

                            // Cancellation is checked between the lookups so that Stop takes
                            // effect before the next slow call. Each break leaves the loop without
                            // storing the result.
                            if (ct.IsCancellationRequested)
                            {
                                break;
                            }

                            // Is adult
                            ResultObjectForURL.Adult = ResultGenerator.IsItAdult();

                            // As with foreign results, an adult result raises an Alert only when
                            // AdultIsBad is on.
                            if (Outbound_Link_Checker.Properties.Settings.Default.AdultIsBad && ResultObjectForURL.Adult == "Yes")
                            {
                                ResultObjectForURL.AdultColour = "Red";
                                ResultObjectForURL.OverallStatus = "Alert";
                            }

                            if (ct.IsCancellationRequested)
                            {
                                break;
                            }

                            // Is Dead
                            ResultObjectForURL.LiveOrDead = ResultGenerator.IsItLiveOrDead(IPAddressOfWebsite);

                            if (ResultObjectForURL.LiveOrDead == "Dead")
                            {
                                ResultObjectForURL.DeadOrLiveColour = "Red";
                                ResultObjectForURL.OverallStatus = "Alert";
                            }

                            if (ct.IsCancellationRequested)
                            {
                                break;
                            }

                            // Is malware
                            ResultObjectForURL.Malware = ResultGenerator.IsItMalware();

                            if (ResultObjectForURL.Malware == "Yes")
                            {
                                ResultObjectForURL.OverallStatus = "Alert";
                                ResultObjectForURL.MalwareColour = "Red";
                            }


                            // Google Cloaking
                            if (ct.IsCancellationRequested)
                            {
                                break;
                            }

                            // Is cloaking
                            ResultObjectForURL.Cloaking = ResultGenerator.IsItCloaking();

                            // A cloaking result of "Yes" always raises an Alert, whatever the
                            // settings; "Unknown" is shown in black.
                            if (ResultObjectForURL.Cloaking == "Yes")
                            {
                                ResultObjectForURL.OverallStatus = "Alert";
                                ResultObjectForURL.CloakingColour = "Red";
                            }

                            if (ResultObjectForURL.Cloaking == "Unknown")
                            {
                                ResultObjectForURL.CloakingColour = "Black";
                            }


                            // What's the page about?
                            // The niche column is left unset when the lookup reports an error.
                            PageNicheObject PNO = ResultGenerator.GetNicheOfPage();

                            if (!PNO.WasThereaErrorChecking)
                            {
                                ResultObjectForURL.PageNiche = PNO.PageNiche;
                            }

                            // The URL is set last on fresh results. On the cache path, the URL is
                            // the one carried by the cached entry.
                            ResultObjectForURL.URL = currentWebsite.URL;
                        }

                        // A run stopped during the lookups above stores nothing, as Start may
                        // already have handed its fields to a new run.
                        if (ct.IsCancellationRequested)
                        {
                            break;
                        }

                        // Incremented before the row is inserted, so the first result of a run
                        // gets ID 1.
                        IdCounter++;
                        ResultObjectForURL.IDofResult = IdCounter;

                        // Invoke is synchronous, so the row and the counters are updated before
                        // this task goes on to the cache and the queue. Inserting at index 0 keeps
                        // the newest result at the top.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            eventsDataGrid.Items.Insert(0, ResultObjectForURL);
                            eventsDataGrid.Items.Refresh();

                            if (ResultObjectForURL.OverallStatus == "Alert")
                            {
                                BadWebsites++;
                            }

                            WebsitesCheckedCounter++;
                        });

                        // Cached only after a full, uncancelled check, so a stopped run adds no
                        // partial result.
                        ResultCache.Add(ResultObjectForURL);

                        lock ("ListOfWebsiteToCheck")
                        {
                            // Removed only after the result is stored, so a link that is stopped
                            // mid-check is never dropped from the queue of a still-running run.
                            ListOfWebsiteToCheck.Remove(currentWebsite);
                        }
                    }
                } while (EndOfScrape == false || ListOfWebsiteToCheck.Count != 0);

                // Runs whether the loop ended normally or through a break.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // A stopped run leaves the buttons to Stop and to any run started after it.
                    if (!ct.IsCancellationRequested)
                    {
                        StartButton.IsEnabled = true;
                        StopButton.IsEnabled = false;
                    }
                });

                if (!ct.IsCancellationRequested)
                {
                    Logger.AddToActivityLog("Checked all websites! COMPLETE.");
                }
            }, tokenSource.Token);


            // Stats loop. Every 100 ms it reads the crawler's counters on this thread and then
            // updates all labels in a single dispatcher call. Its clock starts when this task
            // begins.
            Task.Run(() =>
            {
                DateTime WhenStarted = DateTime.UtcNow;

                while (true)
                {
                    // This loop is the data updater
                    Thread.Sleep(100);

                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    // Read here rather than inside the dispatcher call, so the UI thread only
                    // formats values that have already been read.
                    int InternalUrlsWeveFound = WC.internalURLs.Count;
                    int InternalUrlsWeveCrawled = WC.InternalCrawlCounter;


                    Application.Current.Dispatcher.Invoke(() =>
                    {

                        WebsitesChecked.Content = "Websites checked: " + WebsitesCheckedCounter;
                        PossibleBadWebsitesFound.Content = "Possible bad websites found: " + BadWebsites;
                        InternalURLSWeFound.Content = "Internal URLs We've Found: " + InternalUrlsWeveFound.ToString();
                        InternalURLSWeveCrawled.Content = "Internal URLs We've Crawled: " + InternalUrlsWeveCrawled.ToString();
                        // Reset to No on every tick and switched to Yes below when the crawler
                        // reports an error, so the label follows the crawler's current state.
                        InternalErrorCrawling.Content = "Stopped internal crawl due to errors: No";

                        lock ("ListOfWebsiteToCheck")
                        {
                            // Counted under the same lock that guards the queue's adds and
                            // removes.
                            ExternalWebsitesToCheckLabel.Content = "External link to check: " + ListOfWebsiteToCheck.Count();
                        }

                        if (WC.ErrorHasOccured)
                        {
                            InternalErrorCrawling.Content = "Stopped internal crawl due to errors: Yes";
                        }



                        // Runtime clock
                        var now = DateTime.UtcNow;
                        // UTC is used so that local clock changes such as daylight saving do not
                        // change the measured duration.
                        TimeSpan runTime = now - WhenStarted;

                        // The whole hours are shown, so a run of 25 hours displays as 25; single
                        // digits are zero-padded, for example 5 minutes becomes 05.
                        string Hours = ((int)runTime.TotalHours).ToString();
                        string Minutes = runTime.Minutes.ToString();
                        string Seconds = runTime.Seconds.ToString();

                        if (Hours.Length == 1)
                        {
                            Hours = "0" + Hours;
                        }

                        if (Minutes.Length == 1)
                        {
                            Minutes = "0" + Minutes;
                        }

                        if (Seconds.Length == 1)
                        {
                            Seconds = "0" + Seconds;
                        }

                        // Example: 3725 seconds is 1 hour, 2 minutes and 5 seconds, which is shown
                        // as "01:02:05".
                        RunDurationLabel.Content = string.Format("Run duration: {0}:{1}:{2}", Hours, Minutes, Seconds);

                    });
                }
            }, tokenSource.Token);
        }


        /// <summary>
        /// Can be called from any thread, since the grid is changed through the dispatcher.
        /// </summary>
        private void ClearDataGrid()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                eventsDataGrid.Items.Clear();
            });
        }

        /// <summary>
        /// Can be called from any thread, since the bar is set through the dispatcher.
        /// </summary>
        private void UpdateProgressBar(int Progress)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                BingProgressBar.Value = Progress;
            });
        }

        /// <summary>
        /// Stop handler. It re-enables Start at once, while the tasks notice the cancellation at
        /// their next check, which can take up to a second or the length of a lookup. This is why a
        /// new Start cancels the token again and why the tasks check cancellation before they
        /// write.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            StartButton.IsEnabled = true;
            StopButton.IsEnabled = false;

            Logger.AddToActivityLog("Stopping....");

            tokenSource.Cancel();
        }

        /// <summary>
        /// Exports every grid row, newest first, as CSV. An empty grid shows an error dialog
        /// instead of a save dialog. Header names are quoted, while row values are written as they
        /// are, separated by commas.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            if (eventsDataGrid.Items.Count == 0)
            {
                List<string> Errors = new List<string>();
                Errors.Add("There are no results to export");
                ErrorMessageDisplayer EMD = new ErrorMessageDisplayer(this, Errors);
                return;
            }

            // Convert data grid to a CSV and save it
            string CompiledString = "\"ID\",\"URL\",\"OBL\",\"Adult\",\"Malware\",\"Foreign\",\"Live Or Dead\",\"Spammy Anchor\",\"Google Cloaking\"" + Environment.NewLine;

            foreach (ResultObjectForURL item in eventsDataGrid.Items)
            {
                CompiledString = CompiledString + item.IDofResult + "," + item.URL + "," + item.OBL + "," + item.Adult + "," + item.Malware + "," + item.Foreign + "," + item.LiveOrDead + "," + item.SpammyAnchor + "," + item.Cloaking + Environment.NewLine;
            }

            // File Saver
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = "Results";
            saveFileDialog.DefaultExt = ".csv";
            saveFileDialog.Filter = "Comma Separated Values (.csv)|*.csv";

            // Cancelling the save dialog writes nothing. A failed write is reported in an error
            // dialog with the exception message.
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    File.WriteAllText(saveFileDialog.FileName, CompiledString);
                }
                catch (Exception ex)
                {
                    List<string> Errors = new List<string>();
                    Errors.Add("Can't save the export: " + ex.Message);
                    ErrorMessageDisplayer EMD = new ErrorMessageDisplayer(this, Errors);
                }
            }
        }

        /// <summary>
        /// Exports only rows whose OverallStatus is "Alert". The whole text is built before the
        /// save dialog opens, so a grid without alerts shows an error dialog and never asks for a
        /// file name.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            string CompiledString = "\"ID\",\"URL\",\"OBL\",\"Adult\",\"Malware\",\"Foreign\",\"Live Or Dead\",\"Spammy Anchor\",\"Google Cloaking\"" + Environment.NewLine;
            int ResultsToGenerate = 0;

            foreach (ResultObjectForURL item in eventsDataGrid.Items)
            {
                // Only export alerts
                if (item.OverallStatus == "Alert")
                {
                    CompiledString = CompiledString + item.IDofResult + "," + item.URL + "," + item.OBL + "," + item.Adult + "," + item.Malware + "," + item.Foreign + "," + item.LiveOrDead + "," + item.SpammyAnchor + "," + item.Cloaking + Environment.NewLine;
                    ResultsToGenerate++;
                }
            }

            if (ResultsToGenerate == 0)
            {
                List<string> Errors = new List<string>();
                Errors.Add("There are no bad results to export");
                ErrorMessageDisplayer EMD = new ErrorMessageDisplayer(this, Errors);
                return;
            }

            // File Saver
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = "Results";
            saveFileDialog.DefaultExt = ".csv";
            saveFileDialog.Filter = "Comma Separated Values (.csv)|*.csv";

            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    File.WriteAllText(saveFileDialog.FileName, CompiledString);
                }
                catch (Exception ex)
                {
                    List<string> Errors = new List<string>();
                    Errors.Add("Can't save the export: " + ex.Message);
                    ErrorMessageDisplayer EMD = new ErrorMessageDisplayer(this, Errors);
                }
            }
        }

        private void CopyURL(object sender, RoutedEventArgs e)
        {
            // CurrentItem is used because the selection is always cleared. It is null when no row
            // is current, and then nothing is copied.
            ResultObjectForURL SelectedCell = eventsDataGrid.CurrentItem as ResultObjectForURL;

            if (SelectedCell != null)
            {
                Clipboard.SetText(SelectedCell.URL);
            }
        }

        private void eventsDataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void eventsDataGrid_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void eventsDataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void eventsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing every selection stops rows from staying highlighted; CopyURL takes the
            // clicked row from CurrentItem, which this leaves set.
            eventsDataGrid.UnselectAllCells();
        }

        private void showSubmitBug(object sender, RoutedEventArgs e)
        {
            SubmitBug SubmitBugWindow = new SubmitBug(this);
        }
    }
}
