/*
 * Implements IPrinter by writing printed text to a file. A constructor fixes the file path from a
 * config object, an XML node or the client config folder. Acquire opens a writer on that path,
 * Print and CutPaper write through it, and Release or Dispose closes it. The writer exists only
 * between a successful Acquire and the next Release, Dispose or failed write, so callers must
 * Acquire before printing and again after any failure.
 */
using System;
using System.IO;
using System.Xml;
using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.VTS.R100.Common.Config;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
    public class FilePrinter : IPrinter
    {
        public FilePrinter(FilePrinterConfig config)
            : this()
        {
            if (config == null)
            {
                throw new ArgumentException("File printer configuration parameters were not supplied.", "config");
            }
            // The path is taken as the config holds it; a config built from XML without a
            // printtofile element leaves it null.
            fileName_ = config.PrintToFile;
        }

        public FilePrinter(XmlNode rootNode) : this()
        {
            if (rootNode != null)
            {
                try
                {
                    if (rootNode["printtofile"] != null)
                    {
                        fileName_ = rootNode["printtofile"].InnerText;
                    }
                    else
                    {
                        throw new ArgumentException(string.Format("File printer setting '{0}' is missing", "printtofile"));
                    }
                }
                catch
                {
                    // This entry is also logged for the missing-setting exception thrown just
                    // above, and the caught exception is rethrown unchanged.
                    logger_.LogError("Error reading file printer configuration.");
                    throw;
                }
            }
            else
            {
                throw new ArgumentNullException("rootNode");
            }
        }

        public FilePrinter(string applicationName, string configFilePrefixName)
            : this()
        {
            // Example: prefix "till" gives "till.print.txt" in the client config folder, while a
            // null prefix gives plain "print.txt", since string.Format writes null as empty.
            fileName_ = Path.Combine(
                ConfigFileBase.GetClientsConfigPath(applicationName),
                string.Format("{0}{1}print.txt",
                    configFilePrefixName, configFilePrefixName == null ? string.Empty : "."));
        }

        private FilePrinter()
        {
            // The logger field is static, so all instances share it and each construction replaces
            // it.
            logger_ = new SimpleLogger();
        }


        #region IPrinter methods

        public bool Acquire()
        {
            try
            {
                // Check if the directory exists, as File.CreateText() will throw an exception otherwise
                string dir = Path.GetDirectoryName(Path.GetFullPath(fileName_));

                    // A missing directory returns false without logging anything.
                    if (Directory.Exists(dir))
                    {

                        // Earlier output is kept by appending; a new file is created only when
                        // none exists.
                        sw_ = File.Exists(fileName_) ?
                            File.AppendText(fileName_) : File.CreateText(fileName_);
                        return true;
                    }
            }
            catch (Exception exc)
            {
                logger_.LogError("Failed to acquire printer device - {0}", exc.Message);
                this.Release();
            }
            return false;
        }

        public void Release()
        {
            if (sw_ != null)
            {
                sw_.Close();
                sw_ = null;
            }
        }

        public bool Print(string text)
        {
            bool result = false;

            try
            {
                // Without an acquired writer the text is dropped and false is returned.
                if (sw_ != null)
                {
                    // Convert all 'solitary' \n
                    text = text.Replace("\n", "\r\n");
                    sw_.Write(text);

                    result = true;
                }
            }
            catch
            {
                // A failed write closes the writer, so later Print calls return false until
                // Acquire succeeds again.
                this.Release();
                result = false;
            }

            return result;
        }

        public void CutPaper()
        {
            try
            {
                // Without an acquired writer this throws on the null field, which the catch
                // absorbs, so nothing is written.
                sw_.WriteLine();
                sw_.WriteLine("******************************");
            }
            catch
            {
                this.Release();
            }
        }
        #endregion

        #region IDisposable methods
        /// <summary>
        /// Does the same as Release, so it may follow Release or a failed write.
        /// </summary>
        public void Dispose()
        {
            if (sw_ != null)
            {
                sw_.Close();
                sw_ = null;
            }
        }
        #endregion

        #region private members

        private StreamWriter sw_ = null;
        private readonly string fileName_;

        #endregion

        private static SimpleLogger logger_;
    }
}
