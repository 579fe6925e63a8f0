/*
 * Collects, moves and checks SharePoint page lists from the command line. Main picks an action
 * from the first argument. A scan walks the local farm's web applications, site collections, webs
 * and lists and saves their URLs as a small XML document. Import and export send these page lists
 * to the collection service, or fetch them from it, through a remoting proxy, using a numeric farm
 * ID. Diagnostics fetch one page with the current Windows credentials and print the headers and
 * body. Every action reports its results and failures on the console rather than through a return
 * value.
 */
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using SPWebApplication = Microsoft.SharePoint.Administration.SPWebApplication;

namespace PageUtil
{
    class PageUtil
    {
        /// <summary>
        /// Entry point. Only args[0] picks the action, and each handler checks the rest of the
        /// array itself. Any exception a handler throws is caught here and printed as one message,
        /// so the process does not crash. This covers a bad farm number, a repeated option, an
        /// unreachable service or an HTTP error.
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                showUsing();
                return;
            }

            // Help flags are checked before the try block, since they touch neither SharePoint nor
            // the service.
            if (args[0].CompareTo("-h") == 0 || args[0].CompareTo("-?") == 0 || args[0].CompareTo("/h") == 0 || args[0].CompareTo("/?") == 0)
            {
                showUsing();
                return;
            }

            try
            {
                if (args[0].CompareTo("-s") == 0)
                {
                    doScanPages(args);
                }
                else if (args[0].CompareTo("-i") == 0)
                {
                    doImportPages(args);
                }
                else if (args[0].CompareTo("-e") == 0)
                {
                    doExportPages(args);
                }
                else if (args[0].CompareTo("-d") == 0)
                {
                    doDiagnostics(args);
                }
                else if (args[0].CompareTo("-m") == 0)
                {
                    doGenerateMetricReference(args);
                }
                else
                {
                    showUsing();
                }

            }
            catch(Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Shows the using text for this utility
        /// </summary>
        private static void showUsing()
        {
            // The text is built as one string and written in a single call. The XML sample shows
            // the same layout that startDocument and addPage produce and that doImportPages reads
            // back.
            Console.WriteLine(new StringBuilder().Append("Usage: PageUtil [options]\n").Append("\n").Append("Where options include:\n").Append("\t-h, -? print this usage information.\n").Append("\n").Append("\t-s Scan the current local farm for pages and save the pages found to\n").Append("\t\tthe file indicated by the -o parameter.\n").Append("\n").Append("\t-i <inputFile> Pull the list of pages from inputFile and add them to the\n").Append("\t\tsystem using the farm ID specified by the -f parameter.\n").Append("\t\tThe format of the file must follow that specified in the -o parameter.\n").Append("\n").Append("\t-e Export the current list of pages found in the farm given by -f.\n").Append("\t\tResults are saved in the file specified by the -o parameter.\n").Append("\n").Append("\t-d Diagnostics mode.  Some times it can be helpful to use this program\n").Append("\t\tto diagnose certain issues with page loading that the collection service\n").Append("\t\truns into.  Support will instruct you as to how to use this mode.  General\n").Append("\t\toptions are either -l for page load, or -c for compnent analysis, followed\n").Append("\t\tby the page URL that you are trying to work with.\n").Append("\n").Append("\t-m Generate Metric Reference.  This will call the collection server and\n").Append("\t\task it to produce a formatted list of all of the WMI counters that we use\n").Append("\t\twhen we gather performance information for SharePoint servers.\n").Append("\t\t\tInclude the -h option if you want the output formatted as HTML.\n").Append("\n").Append("\t-o <outputFile> This is the file name where any output from either -s or\n").Append("\t\t-e actions will be saved.  The format will look like this:\n").Append("\t\t\t<PageUtil>\n").Append("\t\t\t\t<Page title=\"Page Title\" url=\"http://yourmachine/page.html\"/>\n").Append("\t\t\t\t<Page title=\"Page Title\" url=\"http://yourmachine/page.html\"/>\n").Append("\t\t\t\t<Page title=\"Page Title\" url=\"http://yourmachine/page.html\"/>\n").Append("\t\t\t</PageUtil>\n").Append("\n").Append("\t-f <ID> This is the farm ID that is used during -i, -e operations.\n").Append("\n").Append("Only one of -s, -i, -e, -d, -m must be the first argument specified, followed by\n").Append("the supporting options that it requires.\n").ToString());
        }
        
        /// <summary>
        /// Create an XML document for holding pages found during search
        /// or pages to be imported into the server.  This is just a simple
        /// document that has the title and URL of each page.
        /// 
        /// Here is the schema:
        /// <PageUtil>
        ///     <Page title="Page Title" url="http://yourmachine/page.html"/>
        /// </PageUtil>
        /// </summary>
        /// <returns></returns>
        private static XmlDocument startDocument()
        {
            // Gives an empty document whose root is PageUtil. addPage depends on that root, so it
            // must be created before any page is added.
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("PageUtil");
            doc.AppendChild(root);
            return doc;
        }

        /// <summary>
        /// Appends a Page element with title and url attributes under the document root. It throws
        /// if the document has no root, which is why callers always start from startDocument.
        /// </summary>
        private static void addPage(XmlDocument doc, string title, string url)
        {
            XmlElement pagee = doc.CreateElement("Page");
            doc.DocumentElement.AppendChild(pagee);
            pagee.SetAttribute("title", title);
            pagee.SetAttribute("url", url);
        }

        /// <summary>
        /// Scans the farm and saves the result. It accepts only the exact form "-s -o file", so any
        /// extra argument is rejected. The file name is taken from args[2] directly rather than
        /// through parseArgs.
        /// </summary>
        private static void doScanPages(string[] args)
        {
            if (args.Length != 3)
            {
                showUsing();
                Console.WriteLine("Missing -o argument to ScanPages");
                return;
            }
            else if (args[1].CompareTo("-o") != 0)
            {
                showUsing();
                Console.WriteLine("Missing -o argument to ScanPages");
                return;
            }

            XmlDocument doc = startDocument();
            // Each web application appears only once here, because GetWebApplications removes
            // duplicates. Site collections are therefore not scanned twice through a second
            // content database.
            foreach (SPWebApplication webApplication in GetWebApplications())
            {
                foreach (SPSite site in webApplication.Sites)
                {
                    /* add the root of the site to the list too */
                    addPage(doc, site.Url, site.Url);
                    // The root web is released by the using block, and the site is closed and
                    // disposed after its webs are walked. This keeps SharePoint objects from
                    // piling up during a farm-wide scan.
                    using (SPWeb rootWeb = site.RootWeb)
                    {
                        // Passes the site collection URL down as the base for resolving relative
                        // list URLs at every depth.
                        recurseWebs(rootWeb, site.Url, doc); 
                    }

                    site.Close();
                    site.Dispose();
                }
            }

            // The file is written only after the whole farm is walked. An exception during
            // enumeration leaves no output file, although errors inside recurseWebs are printed
            // and skipped.
            doc.Save(args[2]);
            Console.WriteLine("Saved results to file: " + args[2]);
        }

        /* recursively find all of the webs, and add in pages for 
         * all of the child lists, custom pages, and virtual folders 
         * too. */
        private static void recurseWebs(SPWeb parent, string siteURL, XmlDocument doc)
        {
            /* add the child webs */
            try
            {
                // Adds one Page entry for each list, pointing at the list's default view. The web
                // itself is not added, except for the site root, which the caller adds.
                foreach (SPList list in parent.Lists)
                {
                    /* looks like the web builder is popluating absolute
                     * urls now, so if the url starts with http, we will just
                     * use it.
                     */
                    if (list.DefaultViewUrl.StartsWith("http://") || list.DefaultViewUrl.StartsWith("https://"))
                    {
                        addPage(doc, list.Title, list.DefaultViewUrl);
                    }
                    else
                    {
                        addPage(doc, list.Title, new Uri(new Uri(siteURL), list.DefaultViewUrl).ToString());
                    }
                }
            }
            catch (Exception e)
            {
                // List and child-web enumeration are in separate try blocks. If reading the lists
                // fails, the child webs of the same parent are still walked.
                Console.WriteLine("Error accessing lists of web {0}:\n\t{1}", parent.Url, e.Message);
            }

            /* recurse child webs */
            try
            {
                // Depth-first walk. Each child web is closed and disposed after its own subtree is
                // done, so only the webs on the current path stay open.
                foreach (SPWeb child in parent.Webs)
                {
                    recurseWebs(child, siteURL, doc);

                    child.Close();
                    child.Dispose();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error accessing children of web {0}:\n\t{1}", parent.Url, e.Message);
            }
        }

        /// <summary>
        /// Finds web applications through the database path: farm servers, then their database
        /// service instances, then content databases, then the web application that owns each
        /// database. Applications with no content database on any listed server are not returned.
        /// </summary>
        private static List<SPWebApplication> GetWebApplications()
        {
            List<SPWebApplication> results = new List<SPWebApplication>();

            // Stops with an explanatory exception on a machine that is not part of a farm, before
            // SPFarm.Local is read.
            if (!SPFarm.Joined)
            {
                throw new Exception("Local server is not joined to the SharePoint farm.");
            }

            SPFarm local = SPFarm.Local;

            if (local == null)
            {
                throw new Exception("Could not access the local SharePoint farm.  SPFarm.Local is null");
            }

            foreach (SPServer server in local.Servers)
            {
                foreach (SPServiceInstance instance in server.ServiceInstances)
                {
                    if (instance is SPDatabaseServiceInstance)
                    {
                        foreach (SPDatabase db in ((SPDatabaseServiceInstance)instance).Databases)
                        {
                            if (db is SPContentDatabase)
                            {
                                SPWebApplication webApp = ((SPContentDatabase)db).WebApplication;
                                bool alreadyInList = false;

                                /* since a single web application may have multiple content DBs, lets make
                                 * sure that we don't place duplicates of the web apps in the list.
                                 */
                                foreach (SPWebApplication existing in results)
                                {
                                    // Compares by Id rather than by reference. The same web
                                    // application reached through two content databases may be two
                                    // different objects with the same Id, and should appear only
                                    // once.
                                    if (existing.Id.CompareTo(webApp.Id) == 0)
                                    {
                                        alreadyInList = true;
                                    }
                                }
                                
                                if (!alreadyInList)
                                {
                                    results.Add(webApp);
                                }
                            }
                        }
                    }
                }
            }

            return results;
        }

        private static ServiceEngineRemoteControl2 getRemoteControl()
        {
            string remotingUri = string.Format("tcp://{0}:{1}/{2}", "localhost", 5292, typeof(ServiceEngineRemoteControl2).Name);

            return (ServiceEngineRemoteControl2)Activator.GetObject(typeof(ServiceEngineRemoteControl2), remotingUri);
        }

        /// <summary>
        /// Reads a PageUtil XML file and registers each Page with the service. The whole argument
        /// array goes to parseArgs, so the leading "-i" is itself parsed as the input option, and
        /// "-i pages.xml -f 3" gives input=pages.xml and farm=3.
        /// </summary>
        private static void doImportPages(string[] args)
        {
            Dictionary<string, string> options = parseArgs(args);

            if (!options.ContainsKey("input"))
            {
                showUsing();
                Console.WriteLine("Missing -i inputFile to ImportPages");
                return;
            }

            if (!options.ContainsKey("farm"))
            {
                showUsing();
                Console.WriteLine("Missing -f ID to ImportPages");
                return;
            }

            // int.Parse throws on a non-numeric farm ID, and Main then prints the error. This
            // happens before the input file is opened.
            int farmID = int.Parse(options["farm"]);

            XmlDocument doc = new XmlDocument();

            Console.WriteLine("Loading document from file: " + options["input"]);
            doc.Load(options["input"]);

            XmlElement root = doc.DocumentElement;

            // Only the root name is checked. Child elements other than Page are ignored, and a
            // Page with no url or title attribute passes empty strings.
            if (root.Name.CompareTo("PageUtil") != 0)
            {
                throw new Exception("Invalid input document.  Root element should be PageUtil");
            }

            /* we need to get all of the child pages, and tell the collection service
             * to add them to the farm. */
            ServiceEngineRemoteControl2 remoteControl = getRemoteControl();
            List<XmlElement> pages = XmlHelpers.FindChildrenWithName(root, "Page");
            int added = 0;

            foreach (XmlElement page in pages)
            {
                try
                {
                    // Each page is added on its own. A failure is printed and that page is not
                    // counted, and the loop goes on, so the final count shows only the successes.
                    remoteControl.AddPage(farmID, page.GetAttribute("url"), page.GetAttribute("title"), true, true, true, true, false, 2, 2, (List<int>)null);
                    added++;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error adding page ({0}): {1}", page.GetAttribute("url"), ex.Message);
                }
            }

            Console.WriteLine("Imported {0} pages into server.", added);
        }

        /// <summary>
        /// Saves the pages the service holds for one farm, using the same layout that the scan
        /// writes and the import reads. "-e" is not a parseArgs option and is skipped, so only -o
        /// and -f matter.
        /// </summary>
        private static void doExportPages(string[] args)
        {
            Dictionary<string, string> options = parseArgs(args);

            if (!options.ContainsKey("output"))
            {
                showUsing();
                Console.WriteLine("Missing -o outputFile to ExportPages");
                return;
            }

            if (!options.ContainsKey("farm"))
            {
                showUsing();
                Console.WriteLine("Missing -f ID to ExportPages");
                return;
            }

            int farmID = int.Parse(options["farm"]);

            XmlDocument doc = startDocument();

            // The proxy is created and used in one call. If the service cannot be reached, nothing
            // is saved and Main reports the error.
            List<SPMonitoredPage> pages = getRemoteControl().GetPagesForFarm(farmID);

            foreach (SPMonitoredPage page in pages)
            {
                addPage(doc, page.PageTitle, page.PageURL);
            }

            doc.Save(options["output"]);
            Console.WriteLine("Saved results to file: " + options["output"]);
        }

        /// <summary>
        /// HTML output is chosen only when the arguments are exactly "-m -h". Any other second
        /// argument, or any extra argument, gives plain output without an error.
        /// </summary>
        private static void doGenerateMetricReference(string[] args)
        {
            bool isHTML = false;

            if (args.Length == 2 && args[1].CompareTo("-h") == 0)
            {
                isHTML = true;
            }

            Console.WriteLine(getRemoteControl().GenerateMetricReference(isHTML));
        }

        /// <summary>
        /// "-d" itself is skipped by parseArgs. If both -l and -c are given, only the load
        /// diagnostic runs, because it is tested first.
        /// </summary>
        private static void doDiagnostics(string[] args)
        {
            Dictionary<string, string> options = parseArgs(args);

            if (options.ContainsKey("load"))
            {
                doLoadDiagnostics(options["load"]);
            }
            else if (options.ContainsKey("component"))
            {
                doComponentDiagnostics(options["component"]);
            }
            else
            {
                showUsing();
                Console.WriteLine("Missing -l or -c option to -d diagnostics.");
            }
        }

        private static void doLoadDiagnostics(string pageURL)
        {
            Console.WriteLine("Running Page Load Diagnostics for URL: " + pageURL);
            LoadURL(pageURL);
        }

        private static void doComponentDiagnostics(string pageURL)
        {
            Console.WriteLine("Running Component Analysis Diagnostics for URL: " + pageURL);
            LoadURLComponentAnalysis(pageURL);
        }
    

        /// <summary>
        /// Sends one GET with the process's default Windows credentials and prints the request
        /// headers, the response headers, the byte count and the body. The request headers are
        /// listed before GetResponse sends the request. An error status or a network failure throws
        /// out of GetResponse, and Main reports it.
        /// </summary>
        public static void LoadURL(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            NetworkCredential cred = CredentialCache.DefaultNetworkCredentials;
            request.Credentials = cred;

            Console.WriteLine("============= Request Headers ======================");
            foreach(string key in request.Headers.Keys)
            {
                Console.WriteLine(key + " = " + request.Headers.Get(key));
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                Console.WriteLine("============= Response Headers ======================");

                foreach (string key in response.Headers.Keys)
                {
                    Console.WriteLine(key + " = " + response.Headers.Get(key));
                }

                byte[] buffer = new byte[8192];

                using (Stream respStream = response.GetResponseStream())
                {
                    List<byte> content = new List<byte>();
                    int read = 0;

                    // Read returns 0 only at end of stream. Each chunk of up to 8192 bytes is
                    // copied byte by byte into the list, so the whole body is held in memory
                    // before it is decoded.
                    while ((read = respStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        for (int idx = 0; idx < read; idx++)
                        {
                            content.Add(buffer[idx]);
                        }
                    }

                    response.Close();

                    Console.WriteLine("============= Response Read ======================");
                    Console.WriteLine("Bytes Received: " + content.Count);
                    Console.WriteLine("============= Response Content ===================");
                    // The body is always decoded as UTF-8, whatever charset the response declares.
                    Console.WriteLine(Encoding.UTF8.GetString(content.ToArray()));
                }
            }
        }

        /// <summary>
        /// Works like LoadURL, but first adds a fixed query parameter to the URL and then tries to
        /// show the body as indented XML.
        /// </summary>
        public static void LoadURLComponentAnalysis(string url)
        {
            if (url.Contains("?"))
            {
                url += "&ideraspdmact=true";
            }
            else
            {
                url += "?ideraspdmact=true";
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            NetworkCredential cred = CredentialCache.DefaultNetworkCredentials;
            request.Credentials = cred;

            Console.WriteLine("============= Request Headers ======================");
            foreach (string key in request.Headers.Keys)
            {
                Console.WriteLine(key + " = " + request.Headers.Get(key));
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                Console.WriteLine("============= Response Headers ======================");

                foreach (string key in response.Headers.Keys)
                {
                    Console.WriteLine(key + " = " + response.Headers.Get(key));
                }

                byte[] buffer = new byte[8192];

                using (Stream respStream = response.GetResponseStream())
                {
                    List<byte> content = new List<byte>();
                    int read = 0;

                    while ((read = respStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        for (int idx = 0; idx < read; idx++)
                        {
                            content.Add(buffer[idx]);
                        }
                    }

                    response.Close();

                    Console.WriteLine("============= Response Read ======================");
                    Console.WriteLine("Bytes Received: " + content.Count);
                    Console.WriteLine("============= Response Raw Content ===================");
                    Console.WriteLine(Encoding.UTF8.GetString(content.ToArray()));
                    // The raw body is printed first, so it stays visible even when the XML parse
                    // below fails.
                    Console.WriteLine("============= Response XML Content ===================");

                    /* the response stream is an XML document that has the results of the
                     * component analysis. */
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        MemoryStream mem = new MemoryStream(content.ToArray());
                        // The document is parsed from the original bytes rather than the decoded
                        // string, which lets the XML reader detect the encoding itself.
                        doc.Load(mem);

                        StringBuilder sb = new StringBuilder();
                        XmlWriterSettings settings = new XmlWriterSettings();
                        settings.Indent = true;
                        XmlWriter writer = XmlWriter.Create(sb, settings);
                        doc.WriteTo(writer);
                        // Flush pushes the buffered output into the StringBuilder before it is
                        // read. Without it the printed XML could be incomplete.
                        writer.Flush();

                        Console.WriteLine(sb.ToString());
                    }
                    catch (Exception ex)
                    {
                        // Parse errors are only reported here. The method finishes normally,
                        // because the raw content has already been printed.
                        Console.WriteLine("Error parsing XML:\n" + ex.Message);
                    }
                }
            }
        }


        /// <summary>
        /// This method parses the options from the arguments into a 
        /// dictionary for easy retrieval by the code.  The options we are expecting are
        /// the following:
        ///     output - the filename where we will write results to (-o)
        ///     inut - the filename from which we will be reading results from (-i)
        ///     farm - the ID of the farm we are going to play with (-f)
        ///     load - the URL to load as part of a page load scan (-l)
        ///     component - the URL to load as part of a page component analysis (-c)
        /// 
        /// The -m doesn't have any arguments.
        /// 
        /// It throws an exception when we found invalid arguments.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private static Dictionary<string, string> parseArgs(string[] args)
        {
            // Options are matched exactly and are case-sensitive. Unknown arguments, including the
            // action flags -s, -e, -d and -m, have no case and are skipped without an error.
            Dictionary<string, string> results = new Dictionary<string, string>();

            for (int idx = 0; idx < args.Length; idx++)
            {
                // Shows whether a value follows the current option, so reading args[idx + 1] never
                // goes past the end of the array.
                bool hasNext = (idx + 1 < args.Length);

                switch (args[idx])
                {
                    case "-o": /* output file */
                        // A value that is missing, or that starts with "-", is rejected. For
                        // example "-f -3" throws instead of storing a negative farm ID.
                        if (!hasNext || args[idx + 1].StartsWith("-"))
                        {
                            throw new Exception("Invalid option for -o argument");
                        }
                        // Dictionary.Add throws if the same option appears twice, such as "-o a -o
                        // b", and Main reports that error. The idx++ then skips the value so it is
                        // not read as an option.
                        results.Add("output", args[idx + 1]);
                        idx++;
                        break;
                    // "-i" also works as the import action flag. When it is in args[0], the next
                    // argument becomes the input file.
                    case "-i":
                        if (!hasNext || args[idx + 1].StartsWith("-"))
                        {
                            throw new Exception("Invalid option for -i argument");
                        }
                        results.Add("input", args[idx + 1]);
                        idx++;
                        break;
                    case "-f":
                        if (!hasNext || args[idx + 1].StartsWith("-"))
                        {
                            throw new Exception("Invalid option for -f argument");
                        }
                        results.Add("farm", args[idx + 1]);
                        idx++;
                        break;
                    case "-l":
                        if (!hasNext || args[idx + 1].StartsWith("-"))
                        {
                            throw new Exception("Invalid option for -l argument");
                        }
                        results.Add("load", args[idx + 1]);
                        idx++;
                        break;
                    case "-c":
                        if (!hasNext || args[idx + 1].StartsWith("-"))
                        {
                            throw new Exception("Invalid option for -c argument");
                        }
                        results.Add("component", args[idx + 1]);
                        idx++;
                        break;
                }
            }

            return results;
        }
    }
}
