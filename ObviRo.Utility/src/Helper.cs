/*
 * Connects a SharePoint page to a Diagnostic Manager collection service and identifies the current
 * user to it. ConnectToCollectionService reads the service host and port from properties of the
 * site collection's root web and builds a CollectionServiceProxy. It then optionally checks
 * versions through AreClientAndServerCompatible, then checks the scheduler state, user access and
 * whether the farm is known through GetSPFarmID. Every service call passes the user name from
 * GetCurrentUserName, which Encrypt turns into Base64 TripleDES output keyed by the local farm's
 * Id. All of this reads SPContext.Current and so needs a SharePoint request context.
 */
using System;
using System.Text;
using System.Data;
using Melretro.SharePoint.DiagnosticManager.CoreWeb;
using System.Web;
using System.Resources;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.DirectoryServices.ActiveDirectory;
using Microsoft.SharePoint.Administration.Claims;
using Brabefen.DiagnosticManager;

namespace ObviRo.Utility
{
    public class Helper
    {

        public static bool ConnectToCollectionService(out string displaytitle, out string displayDescription)
        {
            // Returns true only when the service reports STARTED and the access and farm checks
            // pass. Otherwise it returns false, with displayDescription saying why. displaytitle
            // is set only on paths that reach the end of the method, so early returns leave it
            // empty.
            bool connected = false;
            string colSrv = string.Empty;
            displaytitle = string.Empty;
            displayDescription = string.Empty;
            int colSrvPort = 0;

            CollectionServiceProxy collectionService = null;
            SPWeb webCurrent = SPContext.Current.Site.RootWeb;

            try
            {

                // An absent server key leaves colSrv empty and an absent port leaves colSrvPort at
                // 0.
                if (webCurrent.Properties.ContainsKey("ideraspdm_cs_server"))
                {
                    colSrv = webCurrent.AllProperties["ideraspdm_cs_server"].ToString();
                }


                if (webCurrent.Properties["ideraspdm_cs_port"] != null )
                {
                    // A port value that is not an integer makes Convert.ToInt32 throw, which lands
                    // in the outer catch.
                    colSrvPort = Convert.ToInt32(webCurrent.AllProperties["ideraspdm_cs_port"].ToString());
                }

                // Encrypted once and reused for every service call below.
                string sCurrentUser = GetUserAccountEncrypted();

                collectionService = new CollectionServiceProxy(colSrv, colSrvPort);

                if (!ObviRo.Utility.Properties.Settings.Default.SkipVersionChecking)
                {
                    System.Version diagnosticManagerVersion = DiagnosticManagerWeb.GetDiagnosticManagerVersion();

                    // get the version of the collection service
                    System.Version serverVersion = new System.Version("0.0.0.0");
                    string currentasmversion = "";
                    string dbversion = "";
                    string errorString = "";
                    // The assembly version string returned here is what
                    // AreClientAndServerCompatible compares with the local version.
                    collectionService.CSWeb.GetManagementServiceInfo(out currentasmversion, out dbversion, sCurrentUser);
                    if (!AreClientAndServerCompatible(currentasmversion, dbversion, colSrv, out errorString))
                    {
                        displayDescription = errorString;
                        return false;
                    }
                }

                // bDone is cleared before the switch and never set back, so the loop body runs
                // once. The returns inside it are the exits on failure.
                bool bDone = true;

                while (bDone)
                {
                    string startupdetails = "";
                    string startuperror = "";
                 
                    int state = collectionService.CSWeb.GetSchedulerState(out startupdetails, out startuperror, sCurrentUser);

                    string strErrMsg = "";

                    bDone = false;


                    // Only STARTED leaves strErrMsg empty with connected true. SUSPENDED sets
                    // connected but also sets a message, so the check below still returns false.
                    // The four initializing states set only displayDescription, so they pass that
                    // check and go on to the access check with connected still false.
                    switch (state)
                    {

                        case Scheduler.STATUS_STARTED:
                            {

                                connected = true;

                            } break;

                        case Scheduler.STATUS_SUSPENDED:
                            {
                                connected = true;
                                displayDescription = strErrMsg = "The Collection Service on {0} is suspended. Connections are not possible until execution resumes.";

                            } break;


                        case Scheduler.STATUS_NOTSTARTED:
                            {
                                // This case sets only strErrMsg. displayDescription receives the
                                // message after formatting below.
                                strErrMsg = "The Collection Service on {0} experienced a problem during startup that left it unable to execute properly. " +
                                               "After the issue is addressed, you will need to restart the Collection Service.  A connection to this Collection Service can not be established at this time.";

                            } break;


                        case Scheduler.STATUS_CHECKING_PREREQS:
                        case Scheduler.STATUS_CHECKING_DBCONNECTION:
                        case Scheduler.STATUS_CHECKING_DBDATA:
                        case Scheduler.STATUS_CHECKING_DBTABLES:
                            {
                                displayDescription = string.Format("The Collection Service on {0} is in the process of initializing. " +
                                                                      "A connection can not be established until initialization finishes.\r\n\r\n", colSrv);

                            } break;

                        case Scheduler.STATUS_STOPPING:
                            {
                                displayDescription = strErrMsg = "The Collection Service on {0} is in the process of shutting down. Connections are no longer possible at this time.";

                            } break;

                        case Scheduler.STATUS_STOPPED:
                            {
                                displayDescription = strErrMsg = "The  Collection Service on {0} has been stopped. Connections are no longer possible at this time.";

                            } break;

                        case Scheduler.STATUS_STARTUPERROR_BADInstanceConnection:
                            {
                                displayDescription = strErrMsg = "The Collection Service on {0} was unable to connect to the SQL Server instance hosting the Brabefen Diagnostic Manager Repository. A connection to this Collection Service can not be established at this time. ";

                            } break;


                        case Scheduler.STATUS_STARTUPERROR_TABLECREATEFAILED:
                        case Scheduler.STATUS_STARTUPERROR_DATAINITFAILED:
                            {
                                displayDescription = strErrMsg = "The Collection Service on {0} was unable to connect and/or initialize the Brabefen Diagnostic Manager Repository database. A connection to this Collection Service can not be established at this time. ";

                            } break;

                        default:
                            {
                                displayDescription = strErrMsg = "The Collection Service on {0} is in an unknown state. Connections are not possible at this time. ";

                            } break;
                    }

                    // Messages keep their {0} placeholder until here. The startup error is
                    // appended first and colSrv is then substituted, for example "The Collection
                    // Service on SRV01 has been stopped...". Braces inside startuperror make
                    // string.Format throw, and the outer catch turns that into the generic
                    // connection message.
                    if (strErrMsg != "")
                    {
                        if (!string.IsNullOrEmpty(startuperror))
                        {
                            strErrMsg = strErrMsg + "\r\n\r\nError: " + startuperror;
                        }

                        strErrMsg = string.Format(strErrMsg, colSrv);
                        displayDescription = strErrMsg;

                        //refer back to caller

                        return false;
                    }


                    // Any exception from the access check or from GetSPFarmID, including the one
                    // raised for a farm ID of 0 or less, is reported with its message, and the
                    // method returns false.
                    try
                    {

                        collectionService.CSWeb.CheckUserAccess(sCurrentUser);

                        // GetSPFarmID builds its own proxy from the root web properties rather
                        // than reusing collectionService.
                        int spFarmID = GetSPFarmID();

                        if (spFarmID <= 0)
                        {
                            throw new Exception("The Diagnostic Manager Collection Service is not monitoring this SharePoint farm.");
                        }

                    }
                    catch (Exception ex)
                    {

                        //no access to current SharePoint farm.
                        displayDescription = string.Format("Unable to connect to the Collection Service on {0}.\r\n\r\n{1}", colSrv, ex.Message);

                        return false;
                        
                    }
                }

            }
            catch (Exception ex)
            {
                // Reached for failures outside the inner try, such as a bad port value or an
                // exception from a service call. The text quotes the port from Globals, not
                // colSrvPort, and connected stays false.
                displayDescription =
                        string.Format("Unable to connect to the Collection Service. Make sure that you have specified the computer correctly, that the Collection Service is installed and running on the computer and that your firewall is configured to allow communications on port {0}. This feature requires Diagnostic Manager 3.0 or higher.\r\n\r\nError: {1}", Globals.collectionServicePort, ex.Message);

            }


            // The title depends only on whether a server name was configured. With one, the
            // failure title is set even when connected is true. Without one, the welcome text also
            // replaces any description set above.
            if (!string.IsNullOrEmpty(colSrv.Trim()))
            {
                displaytitle = string.Format("Unable to connect to the Collection Service on {0}", colSrv);
            }
            else
            {
                displaytitle = "Welcome to Diagnostic Manager!";
                displayDescription = @"To get started, you must configure the dashboard to connect to an existing installation of the product. Click below to go to the configuration page to specify the location of your DM Collection Service.";
            }


            return connected;

        }



        static string GetUpn(SPUser spUser)
        {

            // Split the full domain\username into two pieces
            string[] pieces = spUser.LoginName.Split('\\');

            // Use the domain name (if needed)
            Domain CurrentDomain = Domain.GetCurrentDomain();

            // assemble and return the UPN.
            return pieces[1] + "@" + CurrentDomain.Name;
        }

        public static string GetCurrentUserName()
        {


            // The SHAREPOINT\system comparison below is case-sensitive.
            string sCurrentUser = SPContext.Current.Web.CurrentUser.LoginName;

            //the claims-based authentication is talking to the managment service as anonymous or SHAREPOINT\system.  
            //Sending this information to the management service will result in a permissions error anyway because SHAREPOINT\system is not in the SPFarm table of the underlying databse.
            //Try to use the identity object for non-NTLM authentication types. Fallback on the user id supplied.
            if (sCurrentUser.Equals(@"SHAREPOINT\system"))
            {
                string sUserIdentifier = HttpContext.Current.User.Identity.Name;
                // For non-NTLM logins the identity name is replaced by the encoded claim, so the
                // lookups below use the claims form of the user.
                if (HttpContext.Current.User.Identity.AuthenticationType.ToUpper() != "NTLM")
                {
                    sUserIdentifier = SPClaimProviderManager.Local.GetUserIdentifierEncodedClaim(HttpContext.Current.User.Identity);
                }
                // Site users are tried first, then the web application's policies. An exception
                // from either lookup moves on to the next one, and failing both raises
                // SPException.
                try
                {
                    sCurrentUser = SPContext.Current.Web.SiteUsers[sUserIdentifier].LoginName;
                }
                catch
                {
                    try
                    {
                        sCurrentUser = SPContext.Current.Site.WebApplication.Policies[sUserIdentifier].UserName;
                    }
                    catch
                    {
                        throw new SPException("The user is not part of the Site Collection users or the Web Application policies.");
                    }
                }            
            }

            return sCurrentUser;
        }

        public static string GetUserAccountEncrypted()
        {
            // The farm Id GUID string is the key, which Encrypt hashes with MD5 into a 16-byte
            // TripleDES key. ECB mode uses no IV, so a given user and farm always produce the same
            // string.
            string salt = Microsoft.SharePoint.Administration.SPFarm.Local.Id.ToString();
            string sCurrentUser = Helper.Encrypt(GetCurrentUserName(), true, salt);

            return sCurrentUser;
        }



        public static bool AreClientAndServerCompatible(string serverAssemblyVersionStr, string databaseVersionStr, string collectionService, out string errorString)
        {
            System.Version diagnosticManagerVersion = DiagnosticManagerWeb.GetDiagnosticManagerVersion();

            // get the version of the collection service
            System.Version serverVersion = new System.Version("0.0.0.0");

            errorString = "";

            try
            {
                serverVersion = new System.Version(serverAssemblyVersionStr);
            }
            catch { } // whoa, this thing doesn't exist right now, definitely out of date.

            if (!ObviRo.Utility.Properties.Settings.Default.SkipVersionChecking)
            {
                if (diagnosticManagerVersion.Major != serverVersion.Major ||
                    diagnosticManagerVersion.Minor != serverVersion.Minor)
                {
                    errorString = Helper.GetIncompatabilityErrorString(collectionService, serverAssemblyVersionStr);
                    return false;
                }
            }
            return true;
        }

        public static string GetIncompatabilityErrorString(string collectionService, string serverVersion)
        {
            return string.Format("Unable to connect to the Collection Service on {0}. The Management Console is from a different release than the Collection Service. Both programs must run at the same version in order to use them together.\r\n\r\nCollection Service version: {1}\r\nManagement Console version: {2}"
                                          , collectionService
                                          , serverVersion
                                          , DiagnosticManagerWeb.GetDiagnosticManagerVersionAsString());
        }





        /// <summary>
        /// Returns the SPFarmID column of the first row the service returns for this farm's GUID,
        /// or 0 when the first table has no rows. ConnectToCollectionService treats 0 or less as a
        /// farm that is not monitored.
        /// </summary>
        public static int GetSPFarmID()
        {

            CollectionServiceProxy cs = GetCollectionServiceProxy();
            Guid spFarmID = Microsoft.SharePoint.Administration.SPFarm.Local.Id;
            string sCurrentUser = Helper.GetUserAccountEncrypted();

            DataSet fdat = cs.CSWeb.GetFarmBySPID(spFarmID.ToString(), sCurrentUser);
            int retFarmID = 0;

            //if the user is not part of SPPermission table, the sp farm will still show up in the table.
            if (fdat.Tables[0].Rows.Count > 0)
            {
                retFarmID = Convert.ToInt32(fdat.Tables[0].Rows[0]["SPFarmID"]);
            }

            return retFarmID;

        }

        /// <summary>
        /// Unlike ConnectToCollectionService, this reads the properties without checking for them,
        /// so a missing server or port key makes ToString throw NullReferenceException. A port that
        /// does not parse leaves colServicePort at 0.
        /// </summary>
        public static CollectionServiceProxy GetCollectionServiceProxy()
        {
            SPWeb webCurrent = SPContext.Current.Site.RootWeb;

            int colServicePort = 0;
            string ideracsServer = webCurrent.Properties["ideraspdm_cs_server"].ToString();
            int.TryParse(webCurrent.Properties["ideraspdm_cs_port"].ToString(), out colServicePort);

            CollectionServiceProxy cs = new CollectionServiceProxy(ideracsServer, colServicePort);

            return cs;
        }

        /// <summary>
        /// Encodes the text as UTF-8, encrypts it with TripleDES in ECB mode with PKCS7 padding and
        /// returns Base64. With useHashing, the key is the 16-byte MD5 digest of the key string.
        /// Without it, the raw UTF-8 bytes are used and must be 16 or 24 bytes long, or setting
        /// tdes.Key throws. Padding rounds up to 8-byte blocks, so an 11-byte name becomes 16 bytes
        /// and 24 Base64 characters.
        /// </summary>
        public static string Encrypt(string toEncrypt, bool useHashing, string key)
        {
            byte[] keyArray;
            byte[] toEncryptArray = System.Text.UTF8Encoding.UTF8.GetBytes(toEncrypt);

            if (useHashing)
            {
                System.Security.Cryptography.MD5CryptoServiceProvider hashmd5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
                hashmd5.Clear();
            }
            else
                keyArray = System.Text.UTF8Encoding.UTF8.GetBytes(key);

            System.Security.Cryptography.TripleDESCryptoServiceProvider tdes = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = System.Security.Cryptography.CipherMode.ECB;
            tdes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

            System.Security.Cryptography.ICryptoTransform cTransform = tdes.CreateEncryptor();
            byte[] resultArray =
              cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            return  Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// Prefixes url with the site collection path unless that path is the root "/". For
        /// example, "/sites/hr" and "/Pages/a.aspx" give "/sites/hr/Pages/a.aspx". No slash is
        /// inserted, so url should start with one.
        /// </summary>
        public static string getRelativePath(string siteCollection, string url)
        {
            if (siteCollection != "/")
            {
                url = string.Format("{0}{1}", siteCollection, url);
            }
            return url;
        }
    }
}
