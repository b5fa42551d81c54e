namespace IBM.Ws.Caching.Utils
{
    using System;
    using System.IO;

    /// <summary>
    /// Provides access to the environment variables that are set when install configure debugging
    /// </summary>
    internal static class BreadCrumb
    {
        private const string INSTALLDIR = "InstallDir";
        private const string LOGDIR = "LogDir";
        private const string CONFIGDIR = "ConfigDir";
        private const string BREADCRUMBPATH = @"\system32\drivers\etc\IBM.Veltanor.Caching_v8600.txt";

        /// <summary>
        /// The installation directory of the XS.Net client, as set in the "Install/Configure libraries for ObjectGrid debug environment" program
        /// </summary>
        static public string InstallDir
        {
            get;
            private set;
        }

        /// <summary>
        /// The directory to which logs will be written, as set in the "Install/Configure libraries for ObjectGrid debug environment" program
        /// </summary>
        static public string LogDir
        {
            get;
            private set;
        }

        /// <summary>
        /// The directory from which configuration files are read, as set in the "Install/Configure libraries for ObjectGrid debug environment" program
        /// </summary>
        static public string ConfigDir
        {
            get;
            private set;
        }

        static BreadCrumb() {

            // The marker file lives under the Windows directory; if WinDir is unset the path
            // becomes just the relative suffix.
            string winDir = Environment.GetEnvironmentVariable("WinDir");
            winDir += BREADCRUMBPATH;

            try
            {
                string[] lines = System.IO.File.ReadAllLines(winDir);
                foreach (string l in lines)
                {
                    string temp = l.Trim();
                    // Lines need exactly one '='; a value containing another '=' is skipped. Names
                    // match case-sensitively, and later duplicates overwrite earlier ones.
                    string[] splits = temp.Split('=');
                    if (splits.Length == 2)
                    {
                        string var = splits[0];
                        string val = splits[1];
                        switch (var)
                        {
                            case INSTALLDIR:
                                InstallDir = val;
                                break;
                            case LOGDIR:
                                LogDir = val;
                                break;
                            case CONFIGDIR:
                                ConfigDir = val;
                                break;
                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing or unreadable file leaves all three properties null rather than
                // failing type initialization.
                return;
            }
            catch (System.Exception)
            {
                return;
            }
        }
    }
}
