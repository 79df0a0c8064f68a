using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;

namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
	/// <summary>
	/// This concrete class of VTSLinkRequest is used for displaying input dialogs on the POS client.
	/// </summary>
	public class VTSLinkInputDialogRequest : VTSLinkDialogRequest
	{
		private string title_;
		private TimeSpan timeOut_;
		private POSTypes.PromptInfo promptInfo_ = new POSTypes.PromptInfo();
		private POSTypes.BeepInfo beepInfo_ = new POSTypes.BeepInfo();
		private ArrayList fields_ = new ArrayList();

		/// <summary>
		/// Primary class constructor
		/// </summary>
		public VTSLinkInputDialogRequest()
			:base()
		{

		}
		/// <summary>
		/// Secondary class constructor
		/// </summary>
		public VTSLinkInputDialogRequest(string requestID, string dialogTitle, POSTypes.PromptInfo promptInfo, TimeSpan timeOut)
			:base()
		{
			this.RequestID = requestID;
			title_ = dialogTitle;
			promptInfo_ = promptInfo;
			timeOut_ = timeOut;
		}
		/// <summary>
		/// Tertiary class constructor
		/// </summary>
		public VTSLinkInputDialogRequest(string requestID, string dialogTitle, POSTypes.PromptInfo promptInfo, POSTypes.BeepInfo beep, TimeSpan timeOut)
			:base()
		{
			this.RequestID = requestID;
			title_ = dialogTitle;
			promptInfo_ = promptInfo;
			timeOut_ = timeOut;
			beepInfo_ = beep;
		}
		/// <summary>
		/// Append an input field to the dialog request.
		/// </summary>
		public void AppendField(POSTypes.InputField field)
		{
			if(field != null)
			{
				fields_.Add(field);
			}
		}
		/// <summary>
		/// Uses an Xml fragment to populate this object.
		/// </summary>
		public override void FromXml(System.Xml.XmlNode node)
		{
			// Any failure while reading, such as a missing title, prompt, fields or timeout
			// element, or a number or enum name that will not parse, is reported as one
			// InvalidVTSLinkMessageException and the original exception is dropped.
			try
			{
				// The node passed in is the wrapper, and its first child is taken to be the
				// input-dialog element itself.
				XmlNode requestNode = node.FirstChild;

				this.title_ = requestNode["title"].InnerText;
				
				// prompt
				XmlNode promptNode = requestNode["prompt"];
				string promptText = promptNode["text"].InnerText;
				string summaryText = null;
				// Summary text is the only optional prompt element here; text, align and type must
				// be present or the read fails.
				if(promptNode["summary-text"]!=null)
				{
					summaryText = promptNode["summary-text"].InnerText;
				}
				POSTypes.TextAlignment alignment = POSTypes.AlignText.GetAlignmentEnum(promptNode["align"].InnerText);
				string promptType = promptNode["type"].InnerText;
				POSTypes.PromptInfo prompt = new POSTypes.PromptInfo(promptText, summaryText, alignment, promptType);
				promptInfo_ = prompt;

				// items
				XmlNode fieldsNode = requestNode["fields"];
				// Every child of the fields element is read as a field, so a comment or whitespace
				// node inside it makes the read fail.
				foreach (XmlNode fieldNode in fieldsNode.ChildNodes)
				{
					string label = fieldNode["label"].InnerText;

					string fieldType = fieldNode["type"].InnerText;
					POSTypes.InputFieldType fieldEnum = (POSTypes.InputFieldType) Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof(POSTypes.InputFieldType), fieldType);

					// Sizes must be plain integers; an empty minsize or maxsize element fails the
					// whole message.
					int minFieldLength = int.Parse(fieldNode["minsize"].InnerText);

					int maxFieldLength = int.Parse(fieldNode["maxsize"].InnerText);

					string defaultString = fieldNode["default"].InnerText;

					// Parsed fields are appended to any fields already held, so reading into a
					// used object keeps the earlier ones.
					fields_.Add(new POSTypes.InputField(label, fieldEnum, minFieldLength, maxFieldLength, defaultString));
				}

				// Beep
				POSTypes.BeepInfo beepInfo = VTSLinkDialogRequest.BeepInfoFromXml(requestNode["beep"]);
				// When no beep is supplied the beep set by a constructor or by default is kept.
				if(beepInfo != null)
				{
					this.beepInfo_ = beepInfo;
				}

				// time out
				string timeout = requestNode["timeout"].InnerText;
				// The timeout is given in seconds and may be fractional, so "2.5" becomes two and
				// a half seconds; parsing uses the current culture.
				timeOut_ = TimeSpan.FromSeconds(double.Parse(timeout));
			}
			catch
			{
				throw new InvalidVTSLinkMessageException("Cannot read from xml - format error.");
			}

			// The base class reads its own part of the wrapper only after the dialog content has
			// been read without error.
			base.FromXml(node);
		}
		/// <summary>
		/// Format request to XML.
		/// </summary>
		public override string ToXml()
		{
			// The empty-field exception below is caught by the handler at the end and comes out as
			// the general format error.
			try
			{
				
				// outer node
				string strOutput = "<input-dialog>";
				
				// title
				strOutput += "<title>" + VTSLinkMessage.NormaliseXML(title_) + "</title>";

				// prompt
				strOutput += "<prompt>";
				strOutput += "<text>" + VTSLinkMessage.NormaliseXML(promptInfo_.PromptText) + "</text>";
				// The summary text element is always written, even when the prompt has none.
				strOutput += "<summary-text>" + VTSLinkMessage.NormaliseXML(promptInfo_.SummaryText) + "</summary-text>";
				strOutput += "<align>" + POSTypes.AlignText.GetAlignmentText(promptInfo_.Alignment) + "</align>";
				strOutput += "<type>" + VTSLinkMessage.NormaliseXML(promptInfo_.Type) + "</type>";
				strOutput += "</prompt>";

				// items
				if(fields_.Count > 0)
				{
					strOutput += "<fields>";
					foreach(POSTypes.InputField field in fields_)
					{
						strOutput += "<field>";
						strOutput += "<label>" + VTSLinkMessage.NormaliseXML(field.Label) + "</label>";
						// The field type is written by its enum name, the same name that FromXml
						// parses back.
						strOutput += "<type>" + field.FieldType + "</type>";
						strOutput += "<minsize>" + field.MinFieldLength.ToString() + "</minsize>";
						strOutput += "<maxsize>" + field.MaxFieldLength.ToString() + "</maxsize>";
						strOutput += "<default>" + VTSLinkMessage.NormaliseXML(field.DefaultValue) + "</default>";
						strOutput += "</field>";
					}
					strOutput += "</fields>";
				}
				else
				{
					throw new InvalidVTSLinkMessageException("Cannot read xml - format error");
				}

				// beep
				VTSLinkDialogRequest.AddBeepInfoToXml(ref strOutput, beepInfo_);

				// timeout
				strOutput += "<timeout>" + timeOut_.TotalSeconds + "</timeout>";

				// outer node
				strOutput += "</input-dialog>";
				
				// package up and return
				return GenerateRequestWrapper(strOutput);
			}
			catch
			{
				throw new InvalidVTSLinkMessageException("Incorrect xml - format error.");
			}
		}
		/// <summary>
		/// Create the response to this request.
		/// </summary>
		/// <returns>Response object.</returns>
		public override VTSLinkResponse CreateResponse()
		{
			VTSLinkDialogResponse vtslinkresponse = new VTSLinkDialogResponse();
			vtslinkresponse.RequestID = this.RequestID;

			return vtslinkresponse;
		}
		/// <summary>
		/// Create a POSInputDialog object.
		/// </summary>
		/// <returns>The created dialog.</returns>
		public override POSTypes.POSDialog CreateDialog()
		{
			// Fields are copied one at a time into the new dialog, so a rejected field fails the
			// whole dialog.
			POSTypes.POSInputDialog inputDialog = new POSTypes.POSInputDialog(this.title_, this.promptInfo_, this.beepInfo_, this.timeOut_);
			try
			{
				foreach(POSTypes.InputField field in this.fields_)
				{
					inputDialog.AddField(field);
				}

				return inputDialog;
			}
			catch
			{
				throw new InvalidVTSLinkMessageException("Incorrect InputFields format.");
			}
		}
		/// <summary>
		/// Populate this request from a dialog.
		/// </summary>
		/// <param name="dialog">POSDialog object</param>
		public override void FromDialog(POSTypes.POSDialog dialog)
		{
			try
			{
				// A dialog of any other type makes the cast fail and is reported as a format
				// error.
				POSTypes.POSInputDialog inputDialog = (POSTypes.POSInputDialog) dialog;
				title_ = inputDialog.Title;
				promptInfo_ = inputDialog.Prompt;
				timeOut_ = inputDialog.Timeout;
				beepInfo_ = inputDialog.BeepInfo;
				// The field list is taken by reference, so later changes to the dialog's Fields
				// show up in this request.
				fields_ = inputDialog.Fields;

			}
			catch
			{
				throw new InvalidVTSLinkMessageException("Incorrect POSDialog format.");
			}
		}

		#region Class properties

		/// <summary> Gets the Dialog Title.</summary>
		public string DialogTitle
		{
			get { return title_; }
			set { title_ = value; }
		}

		/// <summary>Gets the PromptInfo. An object containing the prompt for the input dialog.</summary>
		public POSTypes.PromptInfo Prompt
		{
			get { return promptInfo_; }
			set { promptInfo_ = value; }
		}

		/// <summary> Gets the BeepInfo. An object containing the beep for the dialog.</summary>
		public POSTypes.BeepInfo Beep
		{
			get { return beepInfo_; }
			set { beepInfo_ = value; }
		}

		/// <summary> Gets the TimeOut. The amount of time this request will be rendered for.</summary>
		public TimeSpan TimeOut
		{
			get { return timeOut_; }
			set { timeOut_ = value; }
		}

		/// <summary>Gets the collection of input field objects.</summary>
		public ArrayList InputFields
		{
			get { return fields_; }
			set { fields_ = value; }
		}
		#endregion
	}

	/// <summary>
	/// A concrete class of VTSLinkRequest that creates a list selection dialog request.
	/// </summary>
	public class VTSLinkListDialogRequest : VTSLinkDialogRequest
	{
		private string title_;
		private TimeSpan timeOut_;
		private POSTypes.PromptInfo promptInfo_ = new POSTypes.PromptInfo();
		private POSTypes.BeepInfo beepInfo_ = new POSTypes.BeepInfo();
		private int defaultItem_ = 0;
		private ArrayList items_ = new ArrayList();

		/// <summary>
		/// Primary class constructor
		/// </summary>
		public VTSLinkListDialogRequest()
			:base()
		{

		}
		/// <summary>
		/// Secondary class constructor
		/// </summary>
		public VTSLinkListDialogRequest(string requestID, string dialogTitle, POSTypes.PromptInfo promptInfo, TimeSpan timeOut)
			:base()
		{
			this.RequestID = requestID;
			title_ = dialogTitle;
			promptInfo_ = promptInfo;
			timeOut_ = timeOut;

		}
		/// <summary>
		/// Append an item to the list.
		/// </summary>
		/// <param name="item">a string.</param>
		public void AppendItem(string item)
		{
			if(item != null)
			{
				items_.Add(item);
			}
		}
		/// <summary>
		/// Uses an Xml fragment to populate this object.
		/// </summary>
		public override void FromXml(System.Xml.XmlNode node)
		{
			try
			{
				// The first child of the wrapper is taken to be the list-dialog element.
				XmlNode requestNode = node.FirstChild;

				this.title_ = requestNode["title"].InnerText;
				
				// prompt
				XmlNode promptNode = requestNode["prompt"];
				string promptText = promptNode["text"].InnerText;
				string summaryText = null;
				if(promptNode["summary-text"]!=null)
				{
					summaryText = promptNode["summary-text"].InnerText;
				}
				POSTypes.TextAlignment alignment = POSTypes.AlignText.GetAlignmentEnum(promptNode["align"].InnerText);
				string promptType = promptNode["type"].InnerText;
				POSTypes.PromptInfo prompt = new POSTypes.PromptInfo(promptText, summaryText, alignment, promptType);
				promptInfo_ = prompt;

				// items
				XmlNode itemsNode = requestNode["items"];
				// Each child of the items element becomes one item, by its inner text.
				foreach (XmlNode itemNode in itemsNode.ChildNodes)
				{
					items_.Add(itemNode.InnerText);
				}

				// Default Item. Start with zero.
				if(requestNode["default-item"] != null)
				{
					defaultItem_ = int.Parse(requestNode["default-item"].InnerText);
				}

				// Beep
				POSTypes.BeepInfo beepInfo = VTSLinkDialogRequest.BeepInfoFromXml(requestNode["beep"]);
				if(beepInfo != null)
				{
					this.beepInfo_ = beepInfo;
				}

				// time out
				string timeout = requestNode["timeout"].InnerText;
				timeOut_ = TimeSpan.FromSeconds(double.Parse(timeout));
			}
			catch
			{
				throw new InvalidVTSLinkMessageException("Cannot read from xml - format error.");
			}

			base.FromXml(node);
		}
		/// <summary>
		/// Format request to XML.
		/// </summary>
		public override string ToXml()
		{
			// outer node
			string strOutput = "<list-dialog>";
				
			// title
			strOutput += "<title>" + VTSLinkMessage.NormaliseXML(title_) + "</title>";

			// prompt
			strOutput += "<prompt>";
			strOutput += "<text>" + VTSLinkMessage.NormaliseXML(promptInfo_.PromptText) + "</text>";
			strOutput += "<summary-text>" + VTSLinkMessage.NormaliseXML(promptInfo_.SummaryText) + "</summary-text>";
			strOutput += "<align>" + POSTypes.AlignText.GetAlignmentText(promptInfo_.Alignment) + "</align>";
			strOutput += "<type>" + VTSLinkMessage.NormaliseXML(promptInfo_.Type) + "</type>";
			strOutput += "</prompt>";

			// items
			if(items_.Count > 0)
			{
				strOutput += "<items>";

				foreach(string item in items_)
				{
					strOutput += "<item>" + VTSLinkMessage.NormaliseXML(item) + "</item>";
				}

				strOutput += "</items>";
			}
			else
			{
				throw new InvalidVTSLinkMessageException("cannot read xml - format error");
			}

			// default
			strOutput += "<default-item>" + defaultItem_.ToString() + "</default-item>";

			// beep
			VTSLinkDialogRequest.AddBeepInfoToXml(ref strOutput, beepInfo_);
	
			// timeout
			strOutput += "<timeout>" + timeOut_.TotalSeconds + "</timeout>";

			// outer node
			strOutput += "</list-dialog>";
				
			// package up and return
			return GenerateRequestWrapper(strOutput);
		}

		/// <summary>
		/// Create the response to this request.
		/// </summary>
		/// <returns>Response object.</returns>
		public override VTSLinkResponse CreateResponse()
		{
			VTSLinkDialogResponse vtslinkresponse = new VTSLinkDialogResponse();
			vtslinkresponse.RequestID = this.RequestID;

			return vtslinkresponse;
		}
		/// <summary>
		/// Create a POSListDialog object.
		/// </summary>
		/// <returns>The created dialog.</returns>
		public override POSTypes.POSDialog CreateDialog()
		{
			POSTypes.POSListDialog listDialog = new POSTypes.POSListDialog(this.title_, this.promptInfo_, this.beepInfo_, this.timeOut_);
			
			foreach(string item in this.items_)
			{
				listDialog.AddItem(item);
			}
			// The default index is set after all items are added.
			listDialog.DefaultIndex = this.defaultItem_;

			return listDialog;
		}
		/// <summary>
		/// Populate this request from a dialog.
		/// </summary>
		/// <param name="dialog">POSDialog object</param>
		public override void FromDialog(POSTypes.POSDialog dialog)
		{
			try
			{
				POSTypes.POSListDialog listDialog = (POSTypes.POSListDialog) dialog;
				this.title_ = listDialog.Title;
				this.promptInfo_ = listDialog.Prompt;
				this.timeOut_ = listDialog.Timeout;
				this.beepInfo_ = listDialog.BeepInfo;
				this.defaultItem_ = listDialog.DefaultIndex;
				// The items are taken by reference from the dialog, as with the other dialog
				// types.
				this.items_ = listDialog.Items;
			}
			catch
			{
				throw new InvalidVTSLinkMessageException("Incorrect POSDialog format.");
			}
		}

		#region Class properties

		/// <summary> Gets the Dialog Title.</summary>
		public string DialogTitle
		{
			get { return title_; }
			set { title_ = value; }
		}

		/// <summary>Gets the PromptInfo. An object containing the prompt for the input dialog.</summary>
		public POSTypes.PromptInfo Prompt
		{
			get { return promptInfo_; }
			set { promptInfo_ = value; }
		}

		/// <summary> Gets the BeepInfo. An object containing the beep for the dialog.</summary>
		public POSTypes.BeepInfo Beep
		{
			get { return beepInfo_; }
			set { beepInfo_ = value; }
		}

		/// <summary> Gets the TimeOut. The amount of time this request will be rendered for.</summary>
		public TimeSpan TimeOut
		{
			get { return timeOut_; }
			set { timeOut_ = value; }
		}

		/// <summary>Gets the collection of item strings.</summary>
		public ArrayList Items
		{
			get { return items_; }
		}

		/// <summary>
		/// The default index into the collection of strings.
		/// </summary>
		public int DefaultIndex
		{
			get { return defaultItem_; }
			set { defaultItem_ = value; }
		}
		#endregion
	}

	/// <summary>
	/// A class for displaying results in tabular format
	/// </summary>
	public class VTSLinkTableDialogRequest : VTSLinkDialogRequest
	{
		private string title_;
		private TimeSpan timeOut_;
		private POSTypes.IconType icon_;
		private POSTypes.PromptInfo promptInfo_ = new POSTypes.PromptInfo();
		private POSTypes.BeepInfo beepInfo_ = new POSTypes.BeepInfo();
		private ArrayList columns_ = new ArrayList();
		private ArrayList cells_ = new ArrayList();

		/// <summary>
		/// Primary class constructor
		/// </summary>
		public VTSLinkTableDialogRequest()
			:base()
		{

		}
		/// <summary>
		/// Secondary class constructor
		/// </summary>
		public VTSLinkTableDialogRequest(string requestID, string dialogTitle, POSTypes.PromptInfo promptInfo, TimeSpan timeOut)
			:base()
		{
			this.RequestID = requestID;
			title_ = dialogTitle;
			promptInfo_ = promptInfo;
			timeOut_ = timeOut;
		}

		/// <summary>
		/// Reads a table dialog. The icon, column alignment, the rows element and each cell's
		/// alignment and style are optional, but the columns element is required.
		/// </summary>
		public override void FromXml(System.Xml.XmlNode node)
		{
			try
			{
				XmlNode requestNode = node.FirstChild;

				this.title_ = requestNode["title"].InnerText;
				
				// prompt
				XmlNode promptNode = requestNode["prompt"];
				string promptText = promptNode["text"].InnerText;
				string summaryText = null;
				if(promptNode["summary-text"]!=null)
				{
					summaryText = promptNode["summary-text"].InnerText;
				}
				POSTypes.TextAlignment alignment = POSTypes.AlignText.GetAlignmentEnum(promptNode["align"].InnerText);
				string promptType = promptNode["type"].InnerText;
				POSTypes.PromptInfo prompt = new POSTypes.PromptInfo(promptText, summaryText, alignment, promptType);
				promptInfo_ = prompt;

				// Icon Type
				if(requestNode["icon"] != null)
				{
					POSTypes.IconType iconType = (POSTypes.IconType) Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof(POSTypes.IconType), requestNode["icon"].InnerText);
					this.icon_ = iconType;
				}

				// Columns
				XmlNode columnsNode = requestNode["columns"];
				// Columns are kept in document order, which is also the order the cells are
				// matched to them.
				foreach (XmlNode columnNode in columnsNode.ChildNodes)
				{
					POSTypes.TableHeaderInfo header = new POSTypes.TableHeaderInfo();
					header.Text = columnNode["text"].InnerText;
					if(columnNode["align"] != null)
					{
						POSTypes.TextAlignment align = POSTypes.AlignText.GetAlignmentEnum(columnNode["align"].InnerText);
						header.Alignment = align;
					}
					this.columns_.Add(header);
				}
				// Rows
				if(requestNode["rows"] != null)
				{
					XmlNode rowsNode = requestNode["rows"];
					if(rowsNode.ChildNodes.Count > 0)
					{
						// Each child of rows is one cell, not one row; cells are stored in a
						// single flat list.
						foreach (XmlNode rowNode in rowsNode.ChildNodes)
						{
							POSTypes.TableCellInfo cell = new POSTypes.TableCellInfo();
							string text = rowNode["text"].InnerText;
							if(rowNode["align"] != null)
							{
								POSTypes.TextAlignment rowAlign = POSTypes.AlignText.GetAlignmentEnum(rowNode["align"].InnerText);
								cell.Alignment = rowAlign;
							}
							if(rowNode["style"] != null)
							{
								string rowStyleText = rowNode["style"].InnerText;
								POSTypes.TableCellStyle rowStyle = (POSTypes.TableCellStyle) Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof(POSTypes.TableCellStyle), rowStyleText);
								cell.Style = rowStyle;
							}
							cell.Text = text;
							this.cells_.Add(cell);
						}
					}
				}
				// Beep
				POSTypes.BeepInfo beepInfo = VTSLinkDialogRequest.BeepInfoFromXml(requestNode["beep"]);
				if(beepInfo != null)
				{
					this.beepInfo_ = beepInfo;
				}

				// time out
				string timeout = requestNode["timeout"].InnerText;
				timeOut_ = TimeSpan.FromSeconds(double.Parse(timeout));
			}
			catch
			{
				throw new InvalidVTSLinkMessageException("Cannot read from xml - format error.");
			}

			base.FromXml(node);
		}
		/// <summary>
		/// Format request to XML.
		/// </summary>
		public override string ToXml()
		{
			try
			{
				// outer node
				string strOutput = "<table-dialog>";
				
				// title
				strOutput += "<title>" + VTSLinkMessage.NormaliseXML(title_) + "</title>";

				// prompt
				strOutput += "<prompt>";
				strOutput += "<text>" + VTSLinkMessage.NormaliseXML(promptInfo_.PromptText) + "</text>";
				strOutput += "<summary-text>" + VTSLinkMessage.NormaliseXML(promptInfo_.SummaryText) + "</summary-text>";
				strOutput += "<align>" + POSTypes.AlignText.GetAlignmentText(promptInfo_.Alignment) + "</align>";
				strOutput += "<type>" + VTSLinkMessage.NormaliseXML(promptInfo_.Type) + "</type>";
				strOutput += "</prompt>";
				
				// The icon is written only when it differs from None, so an unset icon leaves the
				// element out.
				if(this.icon_.ToString() != POSTypes.IconType.None.ToString())
				{
					strOutput += "<icon>" + this.icon_.ToString() + "</icon>";
				}

				// columns
				strOutput += "<columns>";
				if(columns_.Count > 0)
				{
					foreach(POSTypes.TableHeaderInfo header in this.columns_)
					{
						strOutput += "<column>";
						// A null header still writes an empty column element, which keeps the
						// column count right, but FromXml cannot read such a column back.
						if(header != null)
						{
							strOutput += "<text>" + VTSLinkMessage.NormaliseXML(header.Text) + "</text>";
							strOutput += "<align>" + POSTypes.AlignText.GetAlignmentText(header.Alignment) + "</align>";
						}
						strOutput += "</column>";
					}
				}
				strOutput += "</columns>";

				// rows
				strOutput += "<rows>";
				if(cells_.Count > 0)
				{
					foreach(POSTypes.TableCellInfo cell in this.cells_)
					{
						strOutput += "<cell>";
						strOutput += "<text>" + VTSLinkMessage.NormaliseXML(cell.Text) + "</text>";
						strOutput += "<align>" + POSTypes.AlignText.GetAlignmentText(cell.Alignment) + "</align>";
						// Each cell's style is always written by its enum name, the same name
						// FromXml parses back.
						strOutput += "<style>" + cell.Style.ToString() + "</style>";
						strOutput += "</cell>";
					}
				}
				// Empty columns and rows elements are still written, so a table with no cells does
				// not fail.
				strOutput += "</rows>";

				// beep
				VTSLinkDialogRequest.AddBeepInfoToXml(ref strOutput, beepInfo_);
	
				// timeout
				strOutput += "<timeout>" + timeOut_.TotalSeconds + "</timeout>";

				// outer node
				strOutput += "</table-dialog>";
				
				// package up and return
				return GenerateRequestWrapper(strOutput);
			}
			catch
			{
				throw new InvalidVTSLinkMessageException("Cannot read xml - format error.");
			}
		}
		/// <summary>
		/// Append a cell to the display.
		/// </summary>
		/// <param name="cell">an object.</param>
		public void AppendCell(POSTypes.TableCellInfo cell)
		{
			if(cell != null)
			{
				cells_.Add(cell);
			}
		}
		/// <summary>
		/// Append a header to the display.
		/// </summary>
		/// <param name="header">an object.</param>
		public void AppendHeader(POSTypes.TableHeaderInfo header)
		{
			if(header != null)
			{
				columns_.Add(header);
			}
		}
		/// <summary>
		/// Create the response to this request.
		/// </summary>
		/// <returns>Response object.</returns>
		public override VTSLinkResponse CreateResponse()
		{
			VTSLinkDialogResponse vtslinkresponse = new VTSLinkDialogResponse();
			vtslinkresponse.RequestID = this.RequestID;

			return vtslinkresponse;
		}
		/// <summary>
		/// Create a POSTableDialog object.
		/// </summary>
		/// <returns>The created dialog.</returns>
		public override POSTypes.POSDialog CreateDialog()
		{
			try
			{
				POSTypes.POSTableDialog tableDialog = new POSTypes.POSTableDialog(this.title_, this.promptInfo_, this.beepInfo_, this.timeOut_);
				tableDialog.IconType = icon_;
				foreach(POSTypes.TableHeaderInfo header in this.columns_)
				{
					tableDialog.AddHeader(header);
				}
				foreach(POSTypes.TableCellInfo cell in this.cells_)
				{
					tableDialog.AddCell(cell);
				}

				return tableDialog;
			}
			catch
			{
				throw new InvalidVTSLinkMessageException("Incorrect request format.");
			}
		}
		/// <summary>
		/// Populate this request from a dialog.
		/// </summary>
		/// <param name="dialog">POSDialog object</param>
		public override void FromDialog(POSTypes.POSDialog dialog)
		{
			try
			{
				POSTypes.POSTableDialog tableDialog = (POSTypes.POSTableDialog) dialog;
				this.title_ = tableDialog.Title;
				this.promptInfo_ = tableDialog.Prompt;
				this.timeOut_ = tableDialog.Timeout;
				this.beepInfo_ = tableDialog.BeepInfo;
				this.icon_ = tableDialog.IconType;
				this.columns_ = tableDialog.Headers;
				this.cells_ = tableDialog.Cells;
			}
			catch
			{
				throw new InvalidVTSLinkMessageException("Incorrect POSDialog format.");
			}
		}

		#region Class properties

		/// <summary> Gets the Dialog Title.</summary>
		public string DialogTitle
		{
			get { return title_; }
			set { title_ = value; }
		}

		/// <summary>
		/// Gets or sets the prompt.
		/// </summary>
		public POSTypes.PromptInfo Prompt
		{
			get { return promptInfo_; }
			set { promptInfo_ = value; }
		}

		/// <summary> Gets the BeepInfo. An object containing the beep for the dialog.</summary>
		public POSTypes.BeepInfo Beep
		{
			get { return beepInfo_; }
			set { beepInfo_ = value; }
		}

		/// <summary> Gets the TimeOut. The amount of time this request will be rendered for.</summary>
		public TimeSpan TimeOut
		{
			get { return timeOut_; }
			set { timeOut_ = value; }
		}

		/// <summary> Gets the type of icon to display on the table dialog.</summary>
		public POSTypes.IconType Icon
		{
			get { return icon_; }
			set { icon_ = value; }
		}

		/// <summary> Gets the collection of column headers.</summary>
		public ArrayList Columns
		{
			get { return columns_; }
		}

		/// <summary> Gets the collection cells.</summary>
		public ArrayList Cells
		{
			get { return cells_; }
		}

		#endregion
	}

	#region Non-Dialog concrete classes

	/// <summary>
	/// A concrete class of VTSLinkRequest that creates an execute function request.
	/// </summary>
	public class VTSLinkExecuteFunctionRequest : VTSLinkRequest
	{
		private NameValueCollection arguments_ = new NameValueCollection();

		/// <summary>
		/// Primary class constructor
		/// </summary>
		public VTSLinkExecuteFunctionRequest()
			:base()
		{

		}
		/// <summary>
		/// Secondary class constructor
		/// </summary>
		public VTSLinkExecuteFunctionRequest(string requestID, NameValueCollection arguments)
			:base()
		{
			this.RequestID = requestID;
			arguments_ = arguments;
		}
		/// <summary>
		/// Uses an Xml fragment to populate this object.
		/// </summary>
		public override void FromXml(System.Xml.XmlNode node)
		{
			try
			{

				// Each child of the function element must carry a name attribute; a missing one
				// fails the whole message.
				foreach (XmlNode argument in node.FirstChild.ChildNodes)
				{
					string name = argument.Attributes["name"].Value;
					// NameValueCollection merges repeated names into one entry whose values are
					// separated by commas.
					arguments_.Add(name, argument.InnerText);
				}
			}
			catch
			{
				throw new InvalidVTSLinkMessageException("cannot read xml - format exception.");
			}

			base.FromXml(node);

		}
		/// <summary>
		/// Format request to XML.
		/// </summary>
		public override string ToXml()
		{
			// outer node
			string strOutput = "<execute-function>";
			
			// function/tag list
			if(arguments_ != null)
			{
				foreach(string name in arguments_.Keys)
				{
					// The name is placed in a single-quoted attribute, so it goes through the same
					// normalising as the value.
					strOutput += "<argument name='" + VTSLinkMessage.NormaliseXML(name) +  "'>" + VTSLinkMessage.NormaliseXML(arguments_[name]) + "</argument>";
				}
			}
				
			// outer node
			strOutput += "</execute-function>";
				
			// package up and return
			return GenerateRequestWrapper(strOutput);
		}
		/// <summary>
		/// Create the response to this request.
		/// </summary>
		/// <returns>Response object.</returns>
		public override VTSLinkResponse CreateResponse()
		{
			VTSLinkExecuteFunctionResponse vtslinkresponse = new VTSLinkExecuteFunctionResponse();
			vtslinkresponse.RequestID = this.RequestID;
			return vtslinkresponse;
		}

		#region Class properties

		/// <summary>
		/// Gets or sets the arguments collection that will be passed with this function.
		/// </summary>
		public NameValueCollection Arguments
		{
			get { return arguments_;  }
			set { arguments_ = value; }
		}
		#endregion
	}

	/// <summary>
	/// A concrete class of VTSLinkRequest to signal to the POS client that no more requests will be made in this session.
	/// </summary>
	public class VTSLinkEndSessionRequest : VTSLinkRequest
	{
		/// <summary>
		/// Primary class constructor
		/// </summary>
		public VTSLinkEndSessionRequest()
			:base()
		{

		}
		/// <summary>
		/// Secondary class constructor
		/// </summary>
		public VTSLinkEndSessionRequest(string requestID)
			:base()
		{
			this.RequestID = requestID;
		}

		/// <summary>
		/// Uses an Xml fragment to populate this object.
		/// </summary>
		public override void FromXml(System.Xml.XmlNode node)
		{
			// Only the presence of the end-session element is checked; it carries no content.
			if(node["end-session"] == null)
			{
				throw new InvalidVTSLinkMessageException("cannot read xml - format error.");
			}

			base.FromXml(node);
		}
		/// <summary>
		/// Format request to XML
		/// </summary>
		public override string ToXml()
		{
			return GenerateRequestWrapper("<end-session/>");
		}
		/// <summary>
		/// Create the response to this request.
		/// </summary>
		/// <returns>Response object.</returns>
		public override VTSLinkResponse CreateResponse()
		{
			VTSLinkEndSessionResponse vtslinkresponse = new VTSLinkEndSessionResponse();
			vtslinkresponse.RequestID = this.RequestID;
			return vtslinkresponse;
		}
	}
	#endregion
}
