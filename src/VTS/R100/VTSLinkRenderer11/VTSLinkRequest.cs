/*
 * Builds and parses the XML request messages a point-of-sale side sends over the VTS link:
 * start-session, ping, print-receipt, cancel-dialog, and message and card-swipe dialog requests.
 * Each ToXml concatenates element strings and hands them to GenerateRequestWrapper, which wraps
 * them in a pipa-request element carrying the RequestID. Each FromXml reads those elements back
 * and then passes the node to the base FromXml; most of them turn any missing node or unparsable
 * value into InvalidVTSLinkMessageException. CreateResponse returns an empty response of the
 * matching kind with the same RequestID, so a reply can be paired with its request. Dialog
 * requests also convert to and from POSDialog objects: VTSLinkDialogRequest.CreateRequest picks
 * the request class from a table keyed by dialog type name, builds it by reflection and fills it
 * from the dialog, and shared static helpers render time spans as seconds and read and write the
 * optional beep element.
 */
using System;
using System.Collections;
using System.Text;
using Galsabex.Payments.Core.DeviceIndependent;
using System.Xml;
using System.Collections.Specialized;
using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
    /// <summary>
    /// VTSLinkRequest abstract class.
    /// </summary>
    public abstract class VTSLinkRequest : VTSLinkMessage
    {
        /// <summary>
        /// Each concrete request returns a new, empty response object of its paired type with
        /// RequestID copied over; the show-message and card-swipe requests both use
        /// VTSLinkDialogResponse.
        /// </summary>
        public abstract VTSLinkResponse CreateResponse();
        //example:
        //<pipa-request requestID='xxx-xxx-xxx-xxx-xxx-xxx-xxx'>
        //innerText goes here---
        //</pipa-request>
        public string GenerateRequestWrapper(string innerText)
        {
            // RequestID is inserted as-is between single quotes, and innerText is appended
            // unchanged. The ToXml methods here run their text fields through NormaliseXML before
            // calling this, and every ToXml in this file ends with this call.
            string requeststr = "<pipa-request requestID='" + this.RequestID + "'>";
            requeststr += innerText;
            requeststr += "</pipa-request>";
            return requeststr;
        }
    }

    /// <summary>
    /// See page VTS-11.
    /// </summary>
    public class VTSLinkStartSessionRequest : VTSLinkRequest
    {
        private string terminalName_ = "";//terminal: ie, "Port 3", "Kitchen PC", "Demo Terminal".
        private string posLabel_ = "";//name of the product.
        private string version_ = "3.1";//version of the Register-Merchant interface used by the Vending POS.
        /// <summary>
        /// Starts empty but non-null. The SessionArgs setter and the four-argument constructor can
        /// replace it with null, and ToXml then writes no session-arg elements.
        /// </summary>
        private NameValueCollection sessionArg_ = new NameValueCollection();//collection of additional arguments.

        /// <summary>
        /// Default constructor. Required for serialization.
        /// </summary>
        public VTSLinkStartSessionRequest() { }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="requestID"></param>
        /// <param name="terminalName"></param>
        /// <param name="posLabel"></param>
        public VTSLinkStartSessionRequest(string requestID, string terminalName, string posLabel)
        {
            this.RequestID = requestID;
            this.terminalName_ = terminalName;
            this.posLabel_ = posLabel;
        }

        /// <summary>
        /// The given collection becomes sessionArg_ itself rather than a copy, so changes the
        /// caller makes to it later show up in the next ToXml.
        /// </summary>
        public VTSLinkStartSessionRequest(string requestID, string terminalName, string posLabel, NameValueCollection sessionArg)
        {
            this.RequestID = requestID;
            this.terminalName_ = terminalName;
            this.posLabel_ = posLabel;
            this.sessionArg_ = sessionArg;
        }

        /// <summary>
        /// Collects only the direct children of node whose Name equals nameToMatch exactly
        /// (ordinal, case-sensitive string comparison), in document order. It returns an empty list
        /// when none match, which FromXml treats as no session arguments.
        /// </summary>
        private ArrayList SelectNodes(XmlNode node, string nameToMatch)
        {
            ArrayList selected = new ArrayList();
            foreach (XmlNode tmpNode in node.ChildNodes)
                if (tmpNode.Name == nameToMatch)
                    selected.Add(tmpNode);
            return selected;
        }

        public override void FromXml(System.Xml.XmlNode node)
        {
            try
            {
                // node is expected to hold the start-session element as its first child. The
                // indexer returns the first child element with that name, or null; a null fails on
                // InnerText and the catch turns that into InvalidVTSLinkMessageException, so
                // terminal-name and pos-label are required.
                XmlNode terminalNameNode = node.FirstChild["terminal-name"];
                terminalName_ = terminalNameNode.InnerText;

                XmlNode posLabelNode = node.FirstChild["pos-label"];
                posLabel_ = posLabelNode.InnerText;

                // The version element is optional: vtfs-version is preferred and version is the
                // fallback. When neither exists, version_ keeps what it held before, which for a
                // new object is the 3.1 default.
                XmlNode versionNode = node.FirstChild["vtfs-version"];
                if (versionNode == null)
                {
                    versionNode = node.FirstChild["version"];
                    if (versionNode != null) version_ = versionNode.InnerText;
                }
                else version_ = versionNode.InnerText;

                // Each session-arg must carry a name attribute; a missing one fails on .Value and
                // becomes a format error. A repeated name is added under the same key, because
                // NameValueCollection.Add appends rather than replaces.
                ArrayList sessionArgList = SelectNodes(node.FirstChild, "session-arg");
                string name, val;
                foreach (XmlNode sessionArgNode in sessionArgList)
                {
                    name = sessionArgNode.Attributes["name"].Value;
                    val = sessionArgNode.InnerText;
                    sessionArg_.Add(name, val);
                }
            }
            catch
            {
                // Every parse failure above ends in this one message; the original exception is
                // not attached.
                throw new InvalidVTSLinkMessageException("cannot read xml - format error.");
            }
            // Runs only after the fields parsed, and outside the try, so exceptions from the base
            // class reach the caller with their own type.
            base.FromXml(node);
        }

        /// <summary>
        /// Creates the xml representation of itself in string data type.
        /// </summary>
        public override string ToXml()
        {
            try
            {
                // Elements are written in a fixed order: type (always Standard), vtfs-version,
                // terminal-name, pos-label, then one session-arg per key. version_ is written
                // without NormaliseXML, unlike the text fields.
                string startsessionstr = "<start-session>";
                startsessionstr += "<type>Standard</type>";
                startsessionstr += "<vtfs-version>" + this.version_ + "</vtfs-version>";
                startsessionstr += "<terminal-name>" + NormaliseXML(this.terminalName_) + "</terminal-name>";
                startsessionstr += "<pos-label>" + NormaliseXML(this.posLabel_) + "</pos-label>";

                if (this.sessionArg_ != null)
                {
                    // Keys lists each distinct name once. For a key added twice, for example
                    // Add("lane", "1") then Add("lane", "2"), the indexer returns the joined value
                    // "1,2", so one session-arg element carries both values.
                    foreach (string key in this.sessionArg_.Keys)
                    {
                        // A null, empty or whitespace-only key stops serialisation. The exception
                        // thrown below is caught by the outer catch and replaced by the general
                        // format-error exception, so callers receive that message.
                        if (key != null && key.Trim() != "")
                        {
                            startsessionstr += "<session-arg name='" + NormaliseXML(key) + "'>";
                            startsessionstr += NormaliseXML(this.sessionArg_[key]) + "</session-arg>";
                        }
                        else
                        {
                            throw new InvalidVTSLinkMessageException("Incorrect session arguments.");
                        }
                    }
                }
                startsessionstr += "</start-session>";
                return this.GenerateRequestWrapper(startsessionstr);
            }
            catch
            {
                throw new InvalidVTSLinkMessageException("Cannot generate xml - format error.");
            }
        }

        /// <summary>
        /// Creates and returns an empty response with same requestID.
        /// </summary>
        /// <returns></returns>
        public override VTSLinkResponse CreateResponse()
        {
            VTSLinkStartSessionResponse response = new VTSLinkStartSessionResponse();
            response.RequestID = this.RequestID;
            return response;
        }
        /// <summary>
        /// Name of the terminal that this vending POS is running on. For example: "Port 3", "kitchen POS", "Demo Terminal".
        /// </summary>
        public string TerminalName
        {
            set { this.terminalName_ = value; }
            get { return this.terminalName_; }
        }

        /// <summary>
        /// There is no setter and the constructors never assign version_; only FromXml changes it,
        /// so a request built by a constructor and never parsed sends 3.1.
        /// </summary>
        public string Version
        {
            get { return this.version_; }
        }
        /// <summary>
        /// Name of the product that implements the VTSLink interface.
        /// </summary>
        public string POSLabel
        {
            set { this.posLabel_ = value; }
            get { return this.posLabel_; }
        }
        /// <summary>
        /// Collection of additional arguments.
        /// </summary>
        public NameValueCollection SessionArgs
        {
            set { this.sessionArg_ = value; }
            get { return this.sessionArg_; }
        }

    }


    /// <summary>
    /// VTSLinkPingRequest: ping message between pipa and the POS terminal.
    /// </summary>
    public class VTSLinkPingRequest : VTSLinkRequest
    {
        //timespan for how long register-merchant should wait for a response,
        //and how long the response should be cached by pipa. once Timespan runs out,
        //pipa responds with cached response from a prior request with same requestID.
        private TimeSpan lifetime_ = TimeSpan.MaxValue;

        /// <summary> 
        /// Default constructor. Needed for serialization. 
        /// </summary> 
        public VTSLinkPingRequest() { }
        /// <summary> 
        /// Constructor. 
        /// </summary> 
        /// <param name="lifetime"> lifetime of the request </param> 
        public VTSLinkPingRequest(TimeSpan lifetime)
        {
            // This constructor leaves RequestID unset. The requestID constructor instead leaves
            // lifetime_ at MaxValue, which means no lifetime element is sent.
            this.lifetime_ = lifetime;
        }

        public VTSLinkPingRequest(string requestID)
        {
            this.RequestID = requestID;
        }

        public override void FromXml(System.Xml.XmlNode node)
        {
            // This reads ping as a direct child of node rather than under node.FirstChild. There
            // is no try/catch here, so a lifetime that double.Parse rejects surfaces as
            // FormatException rather than InvalidVTSLinkMessageException.
            if (node["ping"] == null)
                throw new InvalidVTSLinkMessageException("cannot read xml - format error.");
            
            XmlNode pingnode = node["ping"];
            // lifetime is in seconds and may be fractional: 45 gives 45 seconds and 0.5 gives 500
            // milliseconds. Without the element the lifetime goes back to MaxValue, which
            // HasLifetime reports as absent, so parsing and then calling ToXml omits it again.
            XmlNode lifetimenode = pingnode["lifetime"];             
            if (lifetimenode != null)
                this.lifetime_ = TimeSpan.FromSeconds(double.Parse(lifetimenode.InnerText));
            else
                this.lifetime_ = TimeSpan.MaxValue;           
            
            base.FromXml(node);
        }
        /// <summary> 
        /// Creates the xml representation of this object. 
        /// </summary> 
        public override string ToXml()
        {
            string pingstring = "<ping>";
            
            // Zero, negative and near-MaxValue lifetimes are all left out, and a 30-second
            // lifetime becomes <lifetime>30</lifetime>. HasLifetime already excludes the top
            // second, so TimeSpanToSeconds takes its plain TotalSeconds branch here.
            if (this.HasLifetime)
            {
                string lifetime = VTSLinkDialogRequest.TimeSpanToSeconds(this.lifetime_);
                pingstring += string.Format("<lifetime>{0}</lifetime>", lifetime);
            }
            pingstring += "</ping>";
            return this.GenerateRequestWrapper(pingstring);
        }
        /// <summary>
        /// Creates and returns an empty response with same requestID.
        /// </summary>
        /// <returns></returns>
        public override VTSLinkResponse CreateResponse()
        {
            VTSLinkPingResponse response = new VTSLinkPingResponse();
            response.RequestID = this.RequestID;
            return response;
        }
        /// <summary>
        /// True only for a strictly positive lifetime below the last second of the TimeSpan range;
        /// the MaxValue default counts as no lifetime.
        /// </summary>
        public bool HasLifetime
        {
            get
            {
                return VTSLinkDialogRequest.HasNormalValue(this.lifetime_);
            }
        }

        public TimeSpan Lifetime
        {
            set
            {
                this.lifetime_ = value;
            }
            get { return this.lifetime_; }
        }

    }//VTSLinkPingRequest


    /// <summary> 
    /// VTSLinkPrintReceiptRequest: package which will tell the psu to print something on the receipt printer. 
    /// </summary> 
    public class VTSLinkPrintReceiptRequest : VTSLinkRequest
    {
        private string receiptData_ = "";//what to print out.
        /// <summary>
        /// Stays Unspecified unless it is set by the three-argument constructor, by the ReceiptType
        /// setter or by a receipt-type element read in FromXml.
        /// </summary>
        private ReceiptType receiptType_ = ReceiptType.Unspecified;
        public VTSLinkPrintReceiptRequest() { }

        public VTSLinkPrintReceiptRequest(string requestID, string receiptData)
        {
            this.RequestID = requestID;
            this.receiptData_ = receiptData;
        }

        public VTSLinkPrintReceiptRequest(string requestID, string receiptData, ReceiptType receiptType)
        {
            this.RequestID = requestID;
            this.receiptData_ = receiptData;
            this.receiptType_ = receiptType;
        }

        public override void FromXml(System.Xml.XmlNode node)
        {
            try
            {
                // print-receipt and receipt-data are required, and their absence ends in the
                // format exception. receipt-type is optional; when it is missing, receiptType_
                // keeps its current value rather than being reset.
                XmlNode printreceiptnode = node["print-receipt"];
                XmlNode receiptdatanode = printreceiptnode["receipt-data"];
                XmlNode receipttypenode = printreceiptnode["receipt-type"];
                this.receiptData_ = receiptdatanode.InnerText;
                // The text is mapped through the project's Enum.Parse helper with an extra true
                // argument, and any exception it throws is reported as the format error.
                if(receipttypenode != null)
                    this.receiptType_ = (ReceiptType)Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof(ReceiptType),receipttypenode.InnerText,true);
            }
            catch
            {
                throw new InvalidVTSLinkMessageException("cannot read Xml - format exception.");
            }
            base.FromXml(node);
        }

        public override string ToXml()
        {
            string printstring = "<print-receipt>";
            printstring += "<receipt-data>";
            // Only receiptData_ is passed through NormaliseXML. receipt-type is always written
            // using the enum's name, even when it is Unspecified.
            printstring += VTSLinkMessage.NormaliseXML(receiptData_);
            printstring += "</receipt-data>";
            printstring += string.Format("<receipt-type>{0}</receipt-type>",this.receiptType_);
            printstring += "</print-receipt>";
            return GenerateRequestWrapper(printstring);
        }
        /// <summary>
        /// Creates and returns an empty response with same requestID.
        /// </summary>
        /// <returns></returns>
        public override VTSLinkResponse CreateResponse()
        {
            VTSLinkPrintReceiptResponse response = new VTSLinkPrintReceiptResponse();
            response.RequestID = this.RequestID;
            return response;
        }
        public string ReceiptData
        {
            set { this.receiptData_ = value; }
            get { return this.receiptData_; }
        }
        public ReceiptType ReceiptType
        {
            set { this.receiptType_ = value; }
            get { return this.receiptType_; }
        }
    }

    /// <summary>
    /// VTSLinkCancelDialogRequest is the header for cancel requests.
    /// </summary>
    public class VTSLinkCancelDialogRequest : VTSLinkRequest
    {
        public VTSLinkCancelDialogRequest() { }

        public VTSLinkCancelDialogRequest(string requestID) { this.RequestID = requestID; }

        /// <summary>
        /// Cancel requests carry no fields of their own, so reading one only delegates to the base
        /// class and the body element is not checked.
        /// </summary>
        public override void FromXml(XmlNode node)
        {
            base.FromXml(node);
        }

        public override string ToXml()
        {
            // The empty element is the whole body; for example, RequestID 12 gives <pipa-request
            // requestID='12'><cancel-dialog/></pipa-request>.
            string cancellationString = "<cancel-dialog/>";
            return this.GenerateRequestWrapper(cancellationString);
        }
        /// <summary>
        /// Creates and returns an empty response with same requestID.
        /// </summary>
        /// <returns></returns>
        public override VTSLinkResponse CreateResponse()
        {
            VTSLinkCancelDialogResponse response = new VTSLinkCancelDialogResponse();
            response.RequestID = this.RequestID;
            return response;
        }
    }


    //////////////////////////////////////////////////////////////////////////
    // Dialogs
    //////////////////////////////////////////////////////////////////////////
    public abstract class VTSLinkDialogRequest : VTSLinkRequest
    {
        #region CreateRequest
        /// <summary>
        /// Maps POSDialog.DialogType strings to the request class that renders that dialog. The
        /// static constructor fills it once, and CreateRequest only reads it.
        /// </summary>
        private static Hashtable dialogTypes_;
        public abstract POSDialog CreateDialog();
        public abstract void FromDialog(POSDialog dialog);
        public static VTSLinkDialogRequest CreateRequest(POSDialog dialog)
        {
            // Hashtable returns null for an unregistered DialogType, and the GetConstructor call
            // below then throws NullReferenceException.
            Type type = dialogTypes_[dialog.DialogType] as Type;

            Type[] args = new Type[] { };
            // An empty Type array selects the public parameterless constructor, which is why the
            // dialog request classes here keep a public default constructor; Invoke(null) calls it
            // with no arguments.
            System.Reflection.ConstructorInfo ci = type.GetConstructor(args);
            VTSLinkDialogRequest request = ci.Invoke(null) as VTSLinkDialogRequest;
            // A fresh ID from NextRequestID is assigned first, and then FromDialog copies the
            // dialog's own fields into the new request.
            request.RequestID = VTSLinkRequest.NextRequestID;
            request.FromDialog(dialog);
            return request;
        }
        static VTSLinkDialogRequest()
        {
            // Each dialog type name can appear once: Hashtable.Add throws on a duplicate key. An
            // exception in a static constructor makes later use of the type throw
            // TypeInitializationException.
            dialogTypes_ = new Hashtable();
            dialogTypes_.Add("POSCardSwipeDialog", typeof(VTSLinkCardSwipeDialogRequest));
            dialogTypes_.Add("POSMessageDialog", typeof(VTSLinkShowMessageDialogRequest));
            dialogTypes_.Add("POSListDialog", typeof(VTSLinkListDialogRequest));
            dialogTypes_.Add("POSTableDialog", typeof(VTSLinkTableDialogRequest));
            dialogTypes_.Add("POSInputDialog", typeof(VTSLinkInputDialogRequest));
        }
        #endregion CreateRequest

        // When converting a TimeSpan to a "seconds" string, there is a special exception at the "Max" time span:
        // any span within one second of TimeSpan.MaxValue is rendered as TimeSpan.MaxValue less one second.
        public static bool HasNormalValue(TimeSpan span)
        {
            // For example, TimeSpan.FromSeconds(10) is normal, while TimeSpan.Zero, any negative
            // span and TimeSpan.MaxValue are not. The upper limit matches the clamp in
            // TimeSpanToSeconds, so a normal value is printed from its own TotalSeconds.
            return (span.Ticks > 0 && span.Ticks <= TimeSpan.MaxValue.Ticks - TimeSpan.TicksPerSecond);
        }
        public static string TimeSpanToSeconds(TimeSpan span)
        {            
            // null means no value should be written. AddBeepInfoToXml uses this to drop the
            // initial-wait or interval element, so a zero wait is sent by leaving the element out.
            if (span.Ticks <= 0)
                return null;
            
            // Spans in the top second of the range are clamped to MaxValue less one second before
            // printing, so MaxValue itself renders as that clamped number of seconds. Output uses
            // double.ToString with no format or culture argument.
            if (span.Ticks > TimeSpan.MaxValue.Ticks - TimeSpan.TicksPerSecond)
            {
                TimeSpan maxLessASecond = TimeSpan.FromTicks(TimeSpan.MaxValue.Ticks - TimeSpan.TicksPerSecond);
                return maxLessASecond.TotalSeconds.ToString();
            }
            else
            {
                return span.TotalSeconds.ToString();
            }
        }
        /// <summary>
        /// xmlString is passed by ref so the caller's variable receives the longer string. Nothing
        /// is appended when beepInfo is null or NumBeeps is zero or less, and the null check on
        /// xmlString only runs when there is beep info to add.
        /// </summary>
        public static void AddBeepInfoToXml(ref string xmlString, BeepInfo beepInfo)
        {
            if (beepInfo != null)
            {
                if (null == xmlString)
                    throw new ArgumentNullException("xmlString");

                if (beepInfo.NumBeeps > 0)
                {
                    StringBuilder xml = new StringBuilder("<beep>");

                    // Worked example: NumBeeps 3, InitialWait zero and BeepInterval 2 seconds give
                    // <beep><count>3</count><interval>2</interval></beep>. The wait is dropped
                    // because TimeSpanToSeconds returns null for it, while count is always
                    // written.
                    string time = TimeSpanToSeconds(beepInfo.InitialWait);
                    if (null != time)
                    {
                        xml.Append("<initial-wait>");
                        xml.Append(time);
                        xml.Append("</initial-wait>");
                    }

                    xml.Append("<count>");
                    xml.Append(beepInfo.NumBeeps);
                    xml.Append("</count>");

                    time = TimeSpanToSeconds(beepInfo.BeepInterval);
                    if (null != time)
                    {
                        xml.Append("<interval>");
                        xml.Append(time);
                        xml.Append("</interval>");
                    }

                    xml.Append("</beep>");
                    xmlString = String.Concat(xmlString, xml.ToString());
                }
            }
        }
        /// <summary>
        /// This reverses AddBeepInfoToXml. A missing beep node returns null, and callers then keep
        /// their existing BeepInfo. In a present node, count is required because its absence throws
        /// on InnerText, while initial-wait and interval are optional seconds values left at
        /// BeepInfo's defaults.
        /// </summary>
        public static BeepInfo BeepInfoFromXml(XmlNode beepNode)
        {
            BeepInfo beep = null;

            if (null != beepNode)
            {
                beep = new BeepInfo();
                if (null != beepNode["initial-wait"])
                {
                    beep.InitialWait = TimeSpan.FromSeconds(double.Parse(beepNode["initial-wait"].InnerText));
                }

                beep.NumBeeps = int.Parse(beepNode["count"].InnerText);

                if (null != beepNode["interval"])
                {
                    beep.BeepInterval = TimeSpan.FromSeconds(double.Parse(beepNode["interval"].InnerText));
                }
            }

            return beep;
        }
    }


    /// <summary>
    /// VTSLinkShowMessageDialogRequest is a VTSLinkRequest.
    /// </summary>
    public class VTSLinkShowMessageDialogRequest : VTSLinkDialogRequest
    {
        /// <summary>
        /// Defaults are no activity indicator, a zero timeout, an empty title, a new PromptInfo, no
        /// buttons, no icon and a new BeepInfo. ToXml writes that BeepInfo only if its NumBeeps is
        /// above zero.
        /// </summary>
        private bool activityIndicator_;
        private TimeSpan timeOut_;
        private String title_ = "";
        private PromptInfo promptInfo_ = new PromptInfo();
        private ArrayList buttonInfo_ = new ArrayList();
        private IconType icon_ = IconType.None;
        private BeepInfo beepInfo_ = new BeepInfo();

        /// <summary>
        /// Default constructor. Required for serialization.
        /// </summary>
        public VTSLinkShowMessageDialogRequest() { }

        public VTSLinkShowMessageDialogRequest(String requestID, String dialogTitle, PromptInfo prompt, TimeSpan timeOut)
        {
            this.RequestID = requestID;
            this.title_ = dialogTitle;
            this.promptInfo_ = prompt;
            this.timeOut_ = timeOut;
        }
        
        /// <summary>
        /// Null buttons are dropped, so this method never puts a null entry into the list that
        /// ToXml and CreateDialog walk.
        /// </summary>
        public void AppendButton(ButtonInfo button)
        {
            if(button != null)
                buttonInfo_.Add(button);
        }

        public override void FromXml(XmlNode node)
        {
            try
            {
                // The dialog element must be the first child of node. title, prompt with its text,
                // align and type, buttons and timeout are required, while summary-text, icon,
                // show-activity-indicator and beep are optional; any missing required node or
                // unparsable value ends in the catch below.
                XmlNode showmessagedialogNode = node.FirstChild;
                title_ = showmessagedialogNode["title"].InnerText;

                XmlNode showmessagepromptNode = showmessagedialogNode["prompt"];
                string prompttext = showmessagepromptNode["text"].InnerText;
                string summarytext = null;
                if (showmessagepromptNode["summary-text"] != null)
                {
                    summarytext = showmessagepromptNode["summary-text"].InnerText;
                }
                TextAlignment align = AlignText.GetAlignmentEnum(showmessagepromptNode["align"].InnerText);
                string type = showmessagepromptNode["type"].InnerText;
                PromptInfo prompt = new PromptInfo(prompttext, summarytext, align, type);
                promptInfo_ = prompt;
                
                XmlNode buttonsNode = showmessagedialogNode["buttons"];

                // Buttons read here are added to the existing buttonInfo_ list, so entries already
                // present stay ahead of them. Each button child needs both a label and a code.
                if (buttonsNode.ChildNodes.Count > 0)
                {
                    string buttontext, buttoncode;
                    foreach (XmlNode buttonNode in buttonsNode.ChildNodes)
                    {
                        buttontext = buttonNode["label"].InnerText;
                        buttoncode = buttonNode["code"].InnerText;
                        buttonInfo_.Add(new ButtonInfo(buttontext, buttoncode));
                    }
                }

                IconType icon;
                if (showmessagedialogNode["icon"] != null)
                {
                    // The icon text is mapped through the project's Enum.Parse helper. When the
                    // element is absent, icon_ stays as it was, which is IconType.None for a new
                    // object.
                    icon = (IconType)Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof(IconType), showmessagedialogNode["icon"].InnerText);
                    icon_ = icon;
                }

                if (showmessagedialogNode["show-activity-indicator"] != null)
                {
                    // Boolean.Parse accepts True or False in any letter case, which matches the
                    // True that ToXml writes.
                    activityIndicator_ = Boolean.Parse(showmessagedialogNode["show-activity-indicator"].InnerText);
                }

                BeepInfo beep = VTSLinkDialogRequest.BeepInfoFromXml(showmessagedialogNode["beep"]);
                if (beep != null) beepInfo_ = beep;

                //timeout
                string timeoutInnerText = showmessagedialogNode["timeout"].InnerText;
                // timeout is read as seconds in a double; for example, 90 gives a 90-second
                // timeout.
                timeOut_ = TimeSpan.FromSeconds(double.Parse(timeoutInnerText));
            }
            catch
            {
                throw new InvalidVTSLinkMessageException("Cannot read from xml - format error.");
            }

            // Base parsing runs after all dialog fields are read, outside the try, so its
            // exceptions keep their own type.
            base.FromXml(node);
        }

        public override string ToXml()
        {
            // Writes title, prompt (text, summary-text, align, type), buttons, optional icon,
            // optional show-activity-indicator, optional beep and timeout, in that order.
            // summary-text is always written, even though FromXml treats it as optional.
            string showMessageDialogXmlStr = "<show-message-dialog>";
            showMessageDialogXmlStr += "<title>" + VTSLinkMessage.NormaliseXML(this.title_) + "</title>";
            showMessageDialogXmlStr += "<prompt><text>" + VTSLinkMessage.NormaliseXML(this.promptInfo_.PromptText) + "</text>";
            showMessageDialogXmlStr += "<summary-text>" + VTSLinkMessage.NormaliseXML(this.promptInfo_.SummaryText) + "</summary-text>";
            showMessageDialogXmlStr += "<align>" + AlignText.GetAlignmentText(this.promptInfo_.Alignment) + "</align>";
            showMessageDialogXmlStr += "<type>" + VTSLinkMessage.NormaliseXML(this.promptInfo_.Type) + "</type></prompt>";
            //buttons.
            showMessageDialogXmlStr += "<buttons>";
            // The buttons element is written even when the list is empty or the Buttons setter
            // left it null.
            if (this.buttonInfo_ != null)
            {
                foreach (ButtonInfo buttoninfo in this.buttonInfo_)
                {
                    showMessageDialogXmlStr += "<button><label>" + VTSLinkMessage.NormaliseXML(buttoninfo.Label) + "</label>";
                    showMessageDialogXmlStr += "<code>" + VTSLinkMessage.NormaliseXML(buttoninfo.Code) + "</code></button>";
                }
            }
            showMessageDialogXmlStr += "</buttons>";
            //Issue-SPLUS-1: Pipa will get unknown value error if DialogIcon.None. therefore Don't add icon node if the value is none.
            if (this.icon_.ToString() != "None")
            {
                showMessageDialogXmlStr += "<icon>" + this.icon_.ToString() + "</icon>";
            }

            //Indicator.
            if (activityIndicator_)
            {
                // Written only when the indicator is true, so its text is always True. A false
                // indicator is shown by leaving the element out, which FromXml reads as false on a
                // new object.
                showMessageDialogXmlStr += "<show-activity-indicator>" + this.activityIndicator_ + 
                    "</show-activity-indicator>";
            }

            // Appends after the indicator and before timeout. No beep element is added when
            // beepInfo_ is null or has no beeps.
            VTSLinkDialogRequest.AddBeepInfoToXml(ref showMessageDialogXmlStr, beepInfo_);

            //timeout
            showMessageDialogXmlStr += "<timeout>" + this.timeOut_.TotalSeconds + "</timeout></show-message-dialog>";
            
            //generate request wrapper.
            return this.GenerateRequestWrapper(showMessageDialogXmlStr);
        }

        /// <summary>
        /// Creates and returns an empty response with same requestID.
        /// </summary>
        /// <returns></returns>
        public override VTSLinkResponse CreateResponse()
        {
            VTSLinkDialogResponse response = new VTSLinkDialogResponse();
            response.RequestID = this.RequestID;
            return response;
        }

        public override POSDialog CreateDialog()
        {
            // Builds the POS-side message dialog from the stored fields and then adds the buttons
            // one by one through AddButton. Icon and indicator are set afterwards because they are
            // not among the constructor's arguments.
            POSMessageDialog message = new POSMessageDialog(this.title_, this.promptInfo_, this.beepInfo_, this.timeOut_);

            foreach (ButtonInfo button in this.buttonInfo_)
                message.AddButton(button);

            message.IconType = this.icon_;
            message.UseProgressIndicator = this.activityIndicator_;
            
            return message;
        }

        public override void FromDialog(POSDialog dialog)
        {
            try
            {
                // A dialog of another type fails the cast, and the InvalidCastException is
                // replaced with InvalidVTSLinkMessageException. buttonInfo_ takes the dialog's
                // Buttons list in place of its own list instead of merging with it.
                POSMessageDialog message = (POSMessageDialog)dialog;
                title_ = message.Title;
                promptInfo_ = message.Prompt;
                timeOut_ = message.Timeout;
                beepInfo_ = message.BeepInfo;
                buttonInfo_ = message.Buttons;
                icon_ = message.IconType;
                activityIndicator_ = message.UseProgressIndicator;
            }
            catch
            {
                throw new InvalidVTSLinkMessageException("Incorrect POSDialog format.");
            }
        }

        public string DialogTitle
        {
            set { this.title_ = value; }
            get { return this.title_; }
        }
        public PromptInfo Prompt
        {
            set { this.promptInfo_ = value; }
            get { return this.promptInfo_; }
        }
        public ArrayList Buttons
        {
            set { this.buttonInfo_ = value; }
            get { return this.buttonInfo_; }
        }
        public IconType Icon
        {
            set { this.icon_ = value; }
            get { return this.icon_; }
        }

        /// <summary>
        /// Whether to show an activity indicator (show-activity-indicator in xml). 
        /// </summary>
        public bool ActivityIndicator
        {
            set { this.activityIndicator_ = value; }
            get { return this.activityIndicator_; }
        }
        public BeepInfo Beep
        {
            set { this.beepInfo_ = value; }
            get { return this.beepInfo_; }
        }
        /// <summary>
        /// Only TotalSeconds reaches the XML, so the timeout travels as a number of seconds in a
        /// double.
        /// </summary>
        public TimeSpan TimeOut
        {
            set { this.timeOut_ = value; }
            get { return this.timeOut_; }
        }
    }//VTSLinkShowMessageDialogRequest class.

    
    /// <summary>
    /// Credit, debit or loyalty card swipe dialog. This dialog is used whenever the cashless-payment application must read a card.
    /// </summary>
    public class VTSLinkCardSwipeDialogRequest : VTSLinkDialogRequest
    {
        /// <summary>
        /// title_ has no default here, unlike in the message dialog, so a request made with the
        /// default constructor and never filled has a null title.
        /// </summary>
        private string title_;
        private TimeSpan timeOut_;
        private bool allowManPAN_;
        private PromptInfo promptInfo_ = new PromptInfo();
        private BeepInfo beepInfo_ = new BeepInfo();

        /// <summary>
        /// Default constructor. Required for serialization.
        /// </summary>
        public VTSLinkCardSwipeDialogRequest(){}

        public VTSLinkCardSwipeDialogRequest(string requestID, string dialogTitle, PromptInfo promptInfo, bool manualPANEntry,TimeSpan timeOut)
        {
            this.RequestID = requestID;
            this.title_ = dialogTitle;
            this.promptInfo_ = promptInfo;
            this.allowManPAN_ = manualPANEntry;
            this.timeOut_ = timeOut;
        }

        /// <summary>
        /// Same as the five-argument constructor, but it also replaces the default BeepInfo. A null
        /// beep is accepted, and ToXml then writes no beep element.
        /// </summary>
        public VTSLinkCardSwipeDialogRequest(string requestID, string dialogTitle, PromptInfo promptInfo, bool manualPANEntry,
            BeepInfo beep, TimeSpan timeOut)
        {
            this.RequestID = requestID;
            this.title_ = dialogTitle;
            this.promptInfo_ = promptInfo;
            this.allowManPAN_ = manualPANEntry;
            this.beepInfo_ = beep;
            this.timeOut_ = timeOut;
        }
        
        public override void FromXml(System.Xml.XmlNode node)
        {
            try
            {
                // The card-swipe element must be the first child. allow-man-PAN is required and
                // must parse as a boolean, beep is optional, and timeout is seconds.
                XmlNode cardSwipeDialogNode = node.FirstChild;
                title_ = cardSwipeDialogNode["title"].InnerText;

                XmlNode promptNode = cardSwipeDialogNode["prompt"];
                string prompttext = promptNode["text"].InnerText;
                string summarytext = null;
                if (promptNode["summary-text"] != null)
                {
                    summarytext = promptNode["summary-text"].InnerText;
                }
                TextAlignment align = AlignText.GetAlignmentEnum(promptNode["align"].InnerText);
                string type = promptNode["type"].InnerText;
                PromptInfo prompt = new PromptInfo(prompttext, summarytext, align, type);
                promptInfo_ = prompt;

                allowManPAN_ = Boolean.Parse(cardSwipeDialogNode["allow-man-PAN"].InnerText);

                BeepInfo beep = VTSLinkDialogRequest.BeepInfoFromXml(cardSwipeDialogNode["beep"]);
                if (beep != null) beepInfo_ = beep;

                //timeout
                string timeoutInnerText = cardSwipeDialogNode["timeout"].InnerText;
                timeOut_ = TimeSpan.FromSeconds(double.Parse(timeoutInnerText));
            }
            catch
            {
                throw new InvalidVTSLinkMessageException("Cannot read from xml - format error.");
            }

            base.FromXml(node);
        }
        public override string ToXml()
        {
            string cardswipedialog = "<card-swipe-dialog>" +
                "<title>" + NormaliseXML(this.title_) + "</title>";
            cardswipedialog += "<prompt><text>" + NormaliseXML(this.promptInfo_.PromptText) + "</text>";
            cardswipedialog += "<summary-text>" + NormaliseXML(this.promptInfo_.SummaryText) + "</summary-text>";
            cardswipedialog += "<align>" + AlignText.GetAlignmentText(this.promptInfo_.Alignment) + "</align>";
            cardswipedialog += "<type>" + NormaliseXML(this.promptInfo_.Type) + "</type></prompt>";
            // A bool concatenates as True or False, which FromXml reads back with Boolean.Parse.
            cardswipedialog += "<allow-man-PAN>" + this.allowManPAN_ + "</allow-man-PAN>";

            VTSLinkDialogRequest.AddBeepInfoToXml(ref cardswipedialog, beepInfo_);

            cardswipedialog += "<timeout>" + this.timeOut_.TotalSeconds + "</timeout>";
            cardswipedialog += "</card-swipe-dialog>";
           
            return this.GenerateRequestWrapper(cardswipedialog);
        }

        /// <summary>
        /// Creates and returns an empty response with same requestID.
        /// </summary>
        /// <returns></returns>
        public override VTSLinkResponse CreateResponse()
        {
            VTSLinkDialogResponse response = new VTSLinkDialogResponse();
            response.RequestID = this.RequestID;
            return response;
        }

        #region ToDialog
        /// <summary>
        /// Passes the stored title, prompt, beep info, timeout and manual-PAN flag straight to the
        /// POSCardSwipeDialog constructor, with no buttons or icon involved.
        /// </summary>
        public override POSDialog CreateDialog()
        {
            POSCardSwipeDialog cardswipe = new POSCardSwipeDialog(this.title_, this.promptInfo_, this.beepInfo_, 
                this.timeOut_, this.allowManPAN_);
            return cardswipe;
        }
        /// <summary>
        /// A dialog that is not a POSCardSwipeDialog fails the cast and becomes
        /// InvalidVTSLinkMessageException. RequestID is left unchanged.
        /// </summary>
        public override void FromDialog(POSDialog dialog)
        {
            try
            {
                POSCardSwipeDialog cardswipe = (POSCardSwipeDialog)dialog;
                title_ = cardswipe.Title;
                promptInfo_ = cardswipe.Prompt;
                timeOut_ = cardswipe.Timeout;
                beepInfo_ = cardswipe.BeepInfo;
                allowManPAN_ = cardswipe.AllowManualPAN;
            }
            catch
            {
                throw new InvalidVTSLinkMessageException("Incorrect POSDialog format.");
            }
        }
        #endregion        
        public string DialogTitle
        {
            set { this.title_ = value; }
            get { return this.title_; }
        }
        public PromptInfo Prompt
        {
            set { this.promptInfo_ = value; }
            get { return this.promptInfo_; }
        }
        public BeepInfo Beep
        {
            set { this.beepInfo_ = value; }
            get { return this.beepInfo_; }
        }
        public TimeSpan TimeOut
        {
            set { this.timeOut_ = value; }
            get { return this.timeOut_; }
        }
        public bool ManualPANEntry
        {
            set { this.allowManPAN_ = value; }
            get { return this.allowManPAN_; }
        }
    }
}//namespace
