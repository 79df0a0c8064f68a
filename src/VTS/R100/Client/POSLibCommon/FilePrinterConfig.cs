/*
 * Holds the path a file printer writes to and moves it to and from the printtofile XML element,
 * the same element FilePrinter's XML constructor reads.
 */
using System.Xml;
using Galsabex.Payments.VTS.R100.Common.Config;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
    /// <summary>
    /// Configuration data for file printers.
    /// </summary>
    public class FilePrinterConfig : PrinterConfig
    {
        public FilePrinterConfig()
        {
            PrintToFile = null;
        }

        public FilePrinterConfig(XmlNode configNode)
        {
            // If the node has no printtofile element the field stays null, skipping the setter's
            // default, and ToXml writes the field as it stands.
            FromXml(configNode);
        }

        /// <summary>
        /// Print to file.
        /// </summary>
        public string PrintToFile
        {
            get { return this.printToFile_; }
            // Null or empty input becomes C:\receipts.txt, so a default-constructed config always
            // holds that path.
            set { this.printToFile_ = string.IsNullOrEmpty(value) ? @"C:\receipts.txt" : value; }
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteElementString("printtofile", this.printToFile_);
        }

        public void FromXml(XmlNode node)
        {
            XmlNode printToFileNode = ConfigFileBase.FindNode(node, "printtofile");
            if (printToFileNode != null)
            {
                PrintToFile = printToFileNode.InnerText;
            }
        }

        #region private members

        private string printToFile_;

        #endregion
    }
}
