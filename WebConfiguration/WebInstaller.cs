/*
 * Performs custom setup steps when the web application is installed. Install reads the IIS site,
 * virtual directory, install folder and database settings from the installer context and checks
 * that they are present. It then confirms that the IIS metabase can be reached, launches
 * aspnet_regiis for the application path, and writes two SQL Server connection strings and the
 * matching database names into the application's web.config. Finally it copies the aspnet_client
 * folder one level up and starts a bundled MSI. Every database parameter is checked before any IIS
 * or config change is made.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.IO;
using System.DirectoryServices;
using System.Configuration;
using System.Web.Configuration;

namespace WebConfiguration
{
	/// <summary>
    /// This class is used for custom setup actions.
    /// </summary>
    [RunInstaller(true)]
    public class WebInstaller : Installer
    {
        // ODBC dsn stuff
        [DllImport("ODBCCP32.dll")]
        private static extern bool SQLConfigDataSource(IntPtr parent, int request, string driver, string attributes);
        private const Int32 vbAPINull = 0; // Null pointer
        private const Int16 ODBC_ADD_DSN = 1; // Add data source
        private const Int16 ODBC_CONFIG_DSN = 2; // Configure (edit) data source
        private const Int16 ODBC_REMOVE_DSN = 3; // Remove data source

        /// <summary>
        /// Names under which ConfigureDatabase stores the main and archive connection strings in
        /// web.config.
        /// </summary>
        private const string DATABASE_CONNECTION_KEY = "ConnectionString";
        private const string DATABASE_CONNECTION_KEY_ARCHIVE = "ConnectionString1";

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is only set by InitializeComponent, so it is disposed only
            // on an explicit Dispose and only if it was created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
		#endregion

        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Constructor
		/// </summary>
        public WebInstaller() : base()
        {
			// This call is required by the Designer.
			InitializeComponent();
        }

		/// <summary>
		/// Invoke a custom install action.
		/// </summary>
        public override void Install(IDictionary stateSaver)
        {
            // Call parent
            base.Install(stateSaver);

            // Get various properties from the context
            string targetSite = Context.Parameters["targetsite"];
            // InstallContext.Parameters is a case-insensitive StringDictionary, so the later
            // "TargetDir" lookups read the same value as "targetdir" here.
            string targetVDir = Context.Parameters["targetvdir"];
            string targetDirectory = Context.Parameters["targetdir"];

            // Verify web site stuff
            if (targetSite == null)
                throw new InstallException("IIS Site Name Not Specified!");
            if ( targetSite.StartsWith( "/LM/" ) )
                targetSite = targetSite.Substring(4);

            // Double check if IIS is installed
            if (!DetermineIfIISIsInstalled())
            {
                throw new Exception("IIS Is Not Installed");
            }

            // Get Database properties
            string ServerName = Context.Parameters["filePath1"];
            // The filePath1 to filePath4 parameters carry the SQL server, database name, user name
            // and password, in that order.
            string dbName = Context.Parameters["filePath2"];
            string dbNameArchive = string.Empty;
            string dbUserName = Context.Parameters["filePath3"];
            string dbPwd = Context.Parameters["filePath4"];

            if (ServerName == null)
            { throw new Exception("Server Name String is null"); }
            if (dbName == null)
            { throw new Exception("Database Name String is null"); }

            // The archive database name is derived from the main one, so "Sales" becomes
            // "Sales_Archive".
            dbNameArchive = dbName + "_Archive";
            if (dbUserName == null)
            { throw new Exception("User Name String is null"); }
            if (dbPwd == null)
            { throw new Exception("Password String is null"); }

            // Register Script Maps
            RegisterScriptMaps(targetSite, targetVDir);

			String siteName = targetSite;
            if (siteName == null)
                throw new Exception("Site name is null");
			
			String appPath = Context.Parameters["targetvdir"];
			if (appPath==null)
				throw new Exception("Virtual Dir is null");
			
			
            // Configure website/database
            ConfigureDatabase(siteName, appPath, ServerName, targetDirectory, dbName, dbNameArchive, dbUserName, dbPwd);

            // Copy directory to a location where it does not exist
            this.CopyDirectory(Context.Parameters["TargetDir"] + "aspnet_client", Path.Combine(Path.GetDirectoryName(Context.Parameters["TargetDir"].TrimEnd('\\')), "aspnet_client"), true);

            // Process.Start does not wait, so Install returns while this MSI may still be running.
            Process.Start(Context.Parameters["TargetDir"] + "ASPAJAXExtSetup.msi");
            
        }

        private void RegisterScriptMaps(string targetSite, string targetVDir)
        {
            try
            {
                // With SystemRoot set to C:\Windows, the tool path resolves to
                // C:\Windows\Microsoft.NET\Framework\v2.0.50727\aspnet_regiis.exe.
                String netDirectory = System.Environment.GetEnvironmentVariable("SystemRoot");
                ProcessStartInfo oPSI = new ProcessStartInfo();
                oPSI.FileName = Path.Combine(netDirectory, @"Microsoft.NET\Framework\v2.0.50727\aspnet_regiis.exe");
                oPSI.Arguments = string.Format("-s {0}/ROOT/{1}", targetSite, targetVDir);
                oPSI.CreateNoWindow = true;
                oPSI.UseShellExecute = false;


                // The process is not awaited, so it can still be running while ConfigureDatabase
                // edits web.config. Any failure to start it is swallowed, and the install carries
                // on.
                Process.Start(oPSI);

            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Determine if IIS is installed on the machine
        /// </summary>
        private bool DetermineIfIISIsInstalled()
        {
            try
            {
                // This probes the root of site 1 on the local machine, not the target site.
                // Binding through NativeObject throws if the metabase cannot be reached, and the
                // catch turns that into false.
                DirectoryEntry oDirEntry = new DirectoryEntry("IIS://LocalHost/W3SVC/1/Root");
                if (oDirEntry.NativeObject == null)
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Configure Web Site and its database....
		/// </summary>
        private void ConfigureDatabase(
            string targetSite, 
            string targetVDir, 
            string ServerName, 
            string targetDirectory, 
            string dbName, 
            string dbNameArchive,
            string dbUserName, 
            string dbPwd)
        {
            try
            {
                // The ServerComment property of the site's metabase entry is its description,
                // which OpenWebConfiguration accepts as the site argument. If the property is
                // missing, the ToString call throws.
                DirectoryEntry oDirEntry = new DirectoryEntry("IIS://LocalHost/" + targetSite);
                string siteDescr = oDirEntry.Properties["ServerComment"].Value.ToString();

                // targetVDir "MyApp" opens the web.config at "/MyApp" of that site.
                System.Configuration.Configuration config = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("/" + targetVDir, siteDescr);
                ConnectionStringSettings connObj = new ConnectionStringSettings();

                connObj.Name = DATABASE_CONNECTION_KEY;
                // Both strings carry the same server, user and password and differ only in the
                // initial catalog. The value stored is whatever Cryptography.Encrypt returns, not
                // the plain text.
                connObj.ConnectionString = Cryptography.Encrypt("User Id=" + dbUserName + ";Data Source=" + ServerName.Replace(@"\", @"\")  + ";persist security info=True;initial catalog=" + dbName + ";password=" + dbPwd + ";Max Pool Size=1000;Connect Timeout=30;");
                connObj.ProviderName = "System.Data.SqlClient";

                ConnectionStringSettings connObjArchive = new ConnectionStringSettings();

                connObjArchive.Name = DATABASE_CONNECTION_KEY_ARCHIVE;
                connObjArchive.ConnectionString = Cryptography.Encrypt("User Id=" + dbUserName + ";Data Source=" + ServerName.Replace(@"\", @"\") + ";persist security info=True;initial catalog=" + dbNameArchive + ";password=" + dbPwd + ";Max Pool Size=1000;Connect Timeout=30;");
                connObjArchive.ProviderName = "System.Data.SqlClient";

                // Clearing first means the saved collection holds just these two entries, whatever
                // it held before.
                config.ConnectionStrings.ConnectionStrings.Clear();
                config.ConnectionStrings.ConnectionStrings.Add(connObj);
                config.ConnectionStrings.ConnectionStrings.Add(connObjArchive);
                
                // The connection strings are saved before appSettings is touched. If the
                // appSettings update throws, the new connection strings stay on disk.
                config.Save();

                AppSettingsSection sec = (AppSettingsSection)config.GetSection("appSettings");
                // An indexer lookup for a key missing from appSettings returns null, so a
                // web.config without DatabaseName or DatabaseName_Archive throws here. The rethrow
                // at the end passes that to the caller.
                if (sec != null)
                {
                    // update web.config with the database names
                    sec.Settings["DatabaseName"].Value = dbName;
                    sec.Settings["DatabaseName_Archive"].Value = dbNameArchive;
                    config.Save();
                }
            }
            catch (Exception )
            {
                // The rethrow keeps the original stack trace, so any failure above aborts Install.
                throw;
            }
        }

        private void encryptConnString()
        {
        }


        /// <summary>
        /// Recursively copies a directory and its contents.
        /// </summary>
        private void CopyDirectory(string sourcePath, string destPath, bool overwrite)
        {
            // Install passes TargetDir plus "aspnet_client" as the source. With TargetDir
            // "C:\Sites\MyApp\", the destination is built by trimming the trailing backslash,
            // taking the parent and appending the name, which gives "C:\Sites\aspnet_client". If
            // the source folder is missing, nothing is copied and no error is raised.
            DirectoryInfo source = new DirectoryInfo(sourcePath);
            DirectoryInfo destination = new DirectoryInfo(destPath);

            if (source.Exists)
            {
                if (!destination.Exists)
                {
                    destination.Create();
                }

                // copy file
                foreach (FileInfo file in source.GetFiles())
                {
                    // With overwrite true, existing files are replaced. Otherwise files already
                    // present at the destination are left as they are and only new ones are
                    // copied.
                    if (overwrite)
                    {
                        file.CopyTo(Path.Combine(destination.FullName, file.Name), true);
                    }
                    else
                    {
                        if (!File.Exists(Path.Combine(destination.FullName, file.Name)))
                        {
                            file.CopyTo(Path.Combine(destination.FullName, file.Name), false);
                        }
                    }
                   
                }

                // copy folders
                foreach (DirectoryInfo directory in source.GetDirectories())
                {
                    // Each subfolder is copied depth-first with the same overwrite choice, and its
                    // destination folder is created on entry if it does not exist.
                    CopyDirectory(directory.FullName, Path.Combine(destination.FullName, directory.Name), overwrite);
                }
            }
        }

    }
}
