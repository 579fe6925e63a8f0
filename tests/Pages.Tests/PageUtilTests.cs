/*
 * Runs PageUtil.exe in a temp folder through PageUtilRun and checks its console output and output
 * files. The checks cover the usage text, the -s scan of the example farm file and the errors from
 * missing or malformed options. Runs that need a farm pass the example farm.xml; the rest pass
 * null, so DM_SHAREPOINT_FARM is absent from the child's environment.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Pages.Tests
{
    public class PageUtilTests
    {
        private static readonly string ExampleFarm = Path.Combine(PageUtilRun.ExampleDir, "farm.xml");

        [Theory]
        [InlineData("")]
        [InlineData("-h")]
        [InlineData("-?")]
        [InlineData("/h")]
        [InlineData("/?")]
        [InlineData("-unknown")]
        public void NoArgumentsHelpFormsAndUnknownOptionPrintUsage(string arg)
        {
            using (var run = new PageUtilRun())
            {
                // An empty string adds only a trailing space to the command line, so that case
                // runs PageUtil with no arguments.
                string output = run.Run(null, arg);
                Assert.StartsWith("Usage: PageUtil [options]", output);
                Assert.Contains("Only one of -s, -i, -e, -d, -m must be the first argument specified", output);
            }
        }

        [Fact]
        public void ScanListsEverySiteAndListOfTheFarmOnce()
        {
            using (var run = new PageUtilRun())
            {
                string output = run.Run(ExampleFarm, "-s", "-o", "scan.xml");
                Assert.Contains("Saved results to file: scan.xml", output);

                var doc = new XmlDocument();
                doc.Load(run.PathOf("scan.xml"));
                Assert.Equal("PageUtil", doc.DocumentElement.Name);
                var pages = doc.DocumentElement.ChildNodes.Cast<XmlElement>().Select(p => p.GetAttribute("title") + "|" + p.GetAttribute("url")).ToList();
                // Assert.Equal on the sequence checks order as well as content. Each site appears
                // as an entry whose title is its own URL, followed by its lists, and no entry
                // repeats.
                Assert.Equal(new[]
                {
                    "http://localhost:8093|http://localhost:8093",
                    "Pages|http://localhost:8093/Default.aspx",
                    "http://intranet.contoso.local|http://intranet.contoso.local",
                    "Documents|http://intranet.contoso.local/Shared Documents/Forms/AllItems.aspx",
                    "Announcements|http://intranet.contoso.local/Lists/Announcements/AllItems.aspx",
                    "Policies|http://intranet.contoso.local/hr/Policies/Forms/AllItems.aspx",
                    "Forms|http://intranet.contoso.local/hr/benefits/Forms/AllItems.aspx",
                    "http://intranet.contoso.local/sites/it|http://intranet.contoso.local/sites/it",
                    "Tasks|http://intranet.contoso.local/sites/it/Lists/Tasks/AllItems.aspx",
                    "http://projects.contoso.local|http://projects.contoso.local",
                    "Calendar|http://projects.contoso.local/Lists/Calendar/calendar.aspx",
                }, pages);
            }
        }

        [Fact]
        public void ScanWithoutFarmEndsInNotJoinedErrorAndWritesNothing()
        {
            using (var run = new PageUtilRun())
            {
                // The farm path names a file that does not exist, so PageUtil finds no farm; the
                // output must be that one error line, and scan.xml must not be created.
                string output = run.Run(run.PathOf("no-such-farm.xml"), "-s", "-o", "scan.xml");
                Assert.Equal("Error: Local server is not joined to the SharePoint farm.", output.Trim());
                Assert.False(File.Exists(run.PathOf("scan.xml")));
            }
        }

        [Theory]
        [InlineData("-s", "Missing -o argument to ScanPages")]
        [InlineData("-s -x out.xml", "Missing -o argument to ScanPages")]
        [InlineData("-d", "Missing -l or -c option to -d diagnostics.")]
        public void MissingOptionPrintsUsageAndTheMissingLine(string args, string missing)
        {
            using (var run = new PageUtilRun())
            {
                // Run joins its arguments with spaces, so an args string such as -s -x out.xml
                // reaches PageUtil as three separate arguments.
                string output = run.Run(ExampleFarm, args);
                Assert.StartsWith("Usage: PageUtil [options]", output);
                // The usage text comes first and the line naming the missing option comes last;
                // for example, -s without -o ends with Missing -o argument to ScanPages even when
                // an unknown -x is also given.
                Assert.EndsWith(missing, output.Trim());
            }
        }

        [Theory]
        [InlineData("-e -o -f 1", "Error: Invalid option for -o argument")]
        [InlineData("-i", "Error: Invalid option for -i argument")]
        [InlineData("-d -l", "Error: Invalid option for -l argument")]
        [InlineData("-e -f 1 -f 2 -o out.xml", "Error: An item with the same key has already been added")]
        public void OptionWithoutValueOrGivenTwiceEndsInError(string args, string error)
        {
            using (var run = new PageUtilRun())
                Assert.StartsWith(error, run.Run(null, args).Trim());
        }
    }
}
