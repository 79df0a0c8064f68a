using System;

namespace Galsabex.Payments.VTS.R100.POSTypes
{
	/// <summary>
	/// POSDialog base type. 
	/// </summary>
	public abstract class POSDialog
	{
		/// <summary>
		/// POSDialog constructor
		/// </summary>
		/// <param name="title">Dialog title</param>
		/// <param name="prompt">Dialog prompt information</param>
		/// <param name="beepInfo">Dialog beep information</param>
		/// <param name="timeout">Dialog timeout</param>
		public POSDialog(string title, PromptInfo prompt, BeepInfo beepInfo, TimeSpan timeout)
		{
			title_=title;
			prompt_=prompt;
			beepInfo_=beepInfo;
			timeout_=timeout;
		}

		#region class help methods

		/// <summary>
		/// Gets the dialog type name.
		/// </summary>
		public string DialogType
		{
			// Uses the runtime type name, so each subclass reports its own name with no override
			// needed.
			get
			{
				return GetType().Name;
			}
		}

		#region Object overrides

		/// <summary>
		/// Returns whether the supplied object is equivalent to this object.
		/// </summary>
		/// <param name="obj">The object to compare</param>
		/// <returns>Boolean indicating whether the obj is equivalent to this object</returns>
		public override bool Equals(object obj)
		{
			// Equality compares ToString output, so two dialogs are equal when every listed field,
			// including the subclass fields, prints the same text.
			bool ret=false;

			// Objects of a different type, or null, compare unequal without throwing.
			POSDialog o=obj as POSDialog;
			if (o!=null)
			{
				ret=ToString()==o.ToString();
			} 

			return ret;
		}

		/// <summary>
		/// Gets the hash code for this object.
		/// </summary>
		/// <returns>Returns the hash code</returns>
		public override int GetHashCode()
		{
			// Hashes only the title, which agrees with Equals because equal ToString output
			// implies equal titles; a null title hashes as zero.
			return title_ == null ? 0 : title_.GetHashCode();
		}

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>Returns the string representation</returns>
		public override string ToString()
		{
			// Prompt and beep print through their own ToString, so Equals depends on how those
			// types format.
			return string.Format("[Type='{0}', Title='{1}', Prompt='{2}', Beep='{3}', Timeout='{4}']", 
				DialogType, title_, prompt_, beepInfo_, timeout_);
		}

		#endregion Object overrides

		#endregion class help methods
			
		#region Properties
		
		/// <summary>
		/// Gets or sets the dialog title.
		/// </summary>
		public string Title
		{
			get
			{
				return title_;
			}
			set
			{
				title_=value;
			}
		}

		/// <summary>
		/// Gets or sets the dialog prompt information.
		/// </summary>
		public PromptInfo Prompt
		{
			get
			{
				return prompt_;
			}
			set
			{
				prompt_=value;
			}
		}

		/// <summary>
		/// Gets or sets the dialog beep information.
		/// </summary>
		public BeepInfo BeepInfo
		{
			get
			{
				return beepInfo_;
			}
			set
			{
				beepInfo_=value;
			}
		}
	
		/// <summary>
		/// Gets or sets the dialog timeout.
		/// </summary>
		public TimeSpan Timeout
		{
			get
			{
				return timeout_;
			}
			set
			{
				timeout_=value;
			}
		}

		#endregion Properties

		#region Instance data

		private string title_;
		private PromptInfo prompt_;
		private BeepInfo beepInfo_;
		private TimeSpan timeout_;

		#endregion Instance data
	}


	/// <summary>
	/// POS card swipe dialog type.
	/// </summary>
	public class POSCardSwipeDialog : POSDialog
	{
		/// <summary>
		/// POSCardSwipeDialog constructor.
		/// </summary>
		/// <param name="title">Dialog title</param>
		/// <param name="prompt">Dialog prompt information</param>
		/// <param name="beepInfo">Dialog beep information</param>
		/// <param name="timeout">Dialog timeout</param>
		/// <param name="allowManualPAN">Dialog Allow Manual PAN</param>
		public POSCardSwipeDialog(string title, PromptInfo prompt, BeepInfo beepInfo, TimeSpan timeout, bool allowManualPAN)
									: base(title, prompt, beepInfo, timeout)
		{
			allowManualPAN_=allowManualPAN;
		}

		#region class help methods		

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>Returns the string representation</returns>
		public override string ToString()
		{
			// The subclass appends its flag, so dialogs that differ only in manual PAN entry are
			// unequal.
			return string.Format("[{0}, ManPAN='{1}']", base.ToString(), allowManualPAN_);
		}

		#endregion class help methods

		#region Properties
		
		/// <summary>
		/// Gets or sets the Allow PAN key entry indication.
		/// </summary>
		public bool AllowManualPAN
		{
			get
			{
				return allowManualPAN_;
			}
			set
			{
				allowManualPAN_=value;
			}
		}

		#endregion Properties

		#region Instance data
		private bool allowManualPAN_;
		#endregion Instance data	
	}


	/// <summary>
	/// POS input dialog type.
	/// </summary>
	public class POSInputDialog : POSDialog
	{
		/// <summary>
		/// POSInputDialog constructor.
		/// </summary>
		/// <param name="title">Dialog title</param>
		/// <param name="prompt">Dialog prompt information</param>
		/// <param name="beepInfo">Dialog beep information</param>
		/// <param name="timeout">Dialog timeout</param>
		public POSInputDialog(string title, PromptInfo prompt, BeepInfo beepInfo, TimeSpan timeout)
							: base(title, prompt, beepInfo, timeout)
		{
		}

		#region class help methods		

		/// <summary>
		/// Add a new entry field.
		/// </summary>
		/// <param name="field">The field info</param>
		public void AddField(InputField field)
		{
			// Fields are kept in insertion order, and that order appears in ToString and so in
			// Equals.
			fields_.Add(field);
		}

		/// <summary>
		/// Fields collection
		/// </summary>
		public System.Collections.ArrayList Fields
		{
			// Returns the live list, so callers can add or remove entries without going through
			// AddField.
			get
			{
				return fields_;
			}
		}

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>Returns the string representation</returns>
		public override string ToString()
		{
			// Builds a comma-joined list, with no comma before the first entry; an empty list
			// gives "()".
			string fieldString="(";
			bool isFirst=true;
			// Each entry is cast to InputField, so an entry of another type added through Fields
			// throws here.
			foreach (InputField field in fields_)
			{
				if (isFirst==false)
				{
					fieldString+=string.Format(",{0}", field);
				} 
				else
				{
					fieldString+=string.Format("{0}", field);
					isFirst=false;
				}
			}
			fieldString+=")";

			return string.Format("[{0}, Fields='{1}']", base.ToString(), fieldString);
		}

		#endregion class help methods
			
		#region Instance data

		private System.Collections.ArrayList fields_=new System.Collections.ArrayList();

		#endregion Instance data
	}


	/// <summary>
	/// POS list dialog type.  Used to present a list of selections.
	/// </summary>
	public class POSListDialog : POSDialog
	{
		/// <summary>
		/// POSListDialog constructor.
		/// </summary>
		/// <param name="title">Dialog title</param>
		/// <param name="prompt">Dialog prompt information</param>
		/// <param name="beepInfo">Dialog beep information</param>
		/// <param name="timeout">Dialog timeout</param>
		public POSListDialog(string title, PromptInfo prompt, BeepInfo beepInfo, TimeSpan timeout)
							: base(title, prompt, beepInfo, timeout)
		{
		}

		#region class help methods		

		/// <summary>
		/// Add a new list item.
		/// </summary>
		/// <param name="item">The item text</param>
		public void AddItem(string item)
		{
			items_.Add(item);
		}

		/// <summary>
		/// Items collection
		/// </summary>
		public System.Collections.ArrayList Items
		{
			get
			{
				return items_;
			}
		}

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>Returns the string representation</returns>
		public override string ToString()
		{
			string itemString="(";
			bool isFirst=true;
			// The items are cast to string; a non-string added through Items throws
			// InvalidCastException.
			foreach (string item in items_)
			{
				if (isFirst==false)
				{
					itemString+=string.Format(",{0}", item);
				} 
				else
				{
					itemString+=string.Format("{0}", item);
					isFirst=false;
				}
			}
			itemString+=")";

			// The default index is not checked against the item count, so it may point past the
			// end of the list.
			return string.Format("[{0}, Items='{1}', Default='{2}']", base.ToString(), itemString, defaultIndex_);
		}

		#endregion class help methods
			
		#region Properties
		
		/// <summary>
		/// Gets or sets the default item index.
		/// </summary>
		public int DefaultIndex
		{
			get
			{
				return defaultIndex_;
			}
			set
			{
				defaultIndex_=value;
			}
		}

		#endregion Properties

		#region Instance data

		/// <summary>
		/// Index zero selects the first item; an empty list still reports a default of zero.
		/// </summary>
		private int defaultIndex_=0;
		private System.Collections.ArrayList items_=new System.Collections.ArrayList();

		#endregion Instance data
	}


	/// <summary>
	/// POS message dialog type.
	/// </summary>
	public class POSMessageDialog : POSDialog
	{
		/// <summary>
		/// POSMessageDialog constructor.
		/// </summary>
		/// <param name="title">Dialog title</param>
		/// <param name="prompt">Dialog prompt information</param>
		/// <param name="beepInfo">Dialog beep information</param>
		/// <param name="timeout">Dialog timeout</param>
		public POSMessageDialog(string title, PromptInfo prompt, BeepInfo beepInfo, TimeSpan timeout)
							: base(title, prompt, beepInfo, timeout)
		{
		}

		#region class help methods		

		/// <summary>
		/// Add a new button.
		/// </summary>
		/// <param name="button">The button info</param>
		public void AddButton(ButtonInfo button)
		{
			buttons_.Add(button);
		}

		/// <summary>
		/// Buttons collection
		/// </summary>
		public System.Collections.ArrayList Buttons
		{
			get
			{
				return buttons_;
			}
		}		

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>Returns the string representation</returns>
		public override string ToString()
		{
			string buttonString="(";
			bool isFirst=true;
			foreach (ButtonInfo button in buttons_)
			{
				if (isFirst==false)
				{
					buttonString+=string.Format(",{0}", button);
				} 
				else
				{
					buttonString+=string.Format("{0}", button);
					isFirst=false;
				}
			}
			buttonString+=")";

			// The progress flag and icon take part in equality through this string.
			return string.Format("[{0}, Buttons='{1}', Progress='{2}', Icon='{3}']", 
									base.ToString(), buttonString, useProgressIndicator_, icon_);
		}

		#endregion class help methods

		#region Properties
		
		/// <summary>
		/// Gets or sets progress indicator.
		/// </summary>
		public bool UseProgressIndicator
		{
			get
			{
				return useProgressIndicator_;
			}
			set
			{
				useProgressIndicator_=value;
			}
		}

		/// <summary>
		/// Gets or sets icon type.
		/// </summary>
		public IconType IconType
		{
			get
			{
				return icon_;
			}
			set
			{
				icon_=value;
			}
		}

		#endregion Properties

		#region Instance data

		bool useProgressIndicator_=false;
		private IconType icon_=IconType.None;
		private System.Collections.ArrayList buttons_=new System.Collections.ArrayList();

		#endregion Instance data
	}

	/// <summary>
	/// POS table dialog type.  
	/// </summary>
	public class POSTableDialog : POSDialog
	{
		/// <summary>
		/// POSTableDialog constructor.
		/// </summary>
		/// <param name="title">Dialog title</param>
		/// <param name="prompt">Dialog prompt information</param>
		/// <param name="beepInfo">Dialog beep information</param>
		/// <param name="timeout">Dialog timeout</param>
		public POSTableDialog(string title, PromptInfo prompt, BeepInfo beepInfo, TimeSpan timeout)
			: base(title, prompt, beepInfo, timeout)
		{
		}

		#region class help methods		

		/// <summary>
		/// Add a table header.
		/// </summary>
		/// <param name="header">The header</param>
		public void AddHeader(TableHeaderInfo header)
		{
			headers_.Add(header);
		}

		/// <summary>
		/// Add a table cell.
		/// </summary>
		/// <param name="cell">The cell</param>
		public void AddCell(TableCellInfo cell)
		{
			cells_.Add(cell);
		}

		/// <summary>
		/// Headers collection
		/// </summary>
		public System.Collections.ArrayList Headers
		{
			get
			{
				return headers_;
			}
		}

		/// <summary>
		/// Cells collection
		/// </summary>
		public System.Collections.ArrayList Cells
		{
			get
			{
				return cells_;
			}
		}

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>Returns the string representation</returns>
		public override string ToString()
		{
			string headerString="(";
			bool isFirst=true;
			// Headers and cells are listed separately, so a cell's position relative to the
			// headers is not in the string.
			foreach (TableHeaderInfo header in headers_)
			{
				if (isFirst==false)
				{
					headerString+=string.Format(",{0}", header);
				} 
				else
				{
					headerString+=string.Format("{0}", header);
					isFirst=false;
				}
			}
			headerString+=")";

			string cellString="(";
			isFirst=true;
			foreach (TableCellInfo cell in cells_)
			{
				if (isFirst==false)
				{
					cellString+=string.Format(",{0}", cell);
				} 
				else
				{
					cellString+=string.Format("{0}", cell);
					isFirst=false;
				}
			}
			cellString+=")";

			return string.Format("[{0}, Headers='{1}', Cells='{2}', Icon='{3}']", 
				base.ToString(), headerString, cellString, icon_);
		}

		#endregion class help methods


		#region Properties
		
		/// <summary>
		/// Gets or sets icon type.
		/// </summary>
		public IconType IconType
		{
			get
			{	
				return icon_;
			}
			set
			{
				icon_=value;
			}
		}


		#endregion Properties

		#region Instance data

		private IconType icon_=IconType.None;
		private System.Collections.ArrayList headers_=new System.Collections.ArrayList();
		private System.Collections.ArrayList cells_=new System.Collections.ArrayList();

		#endregion Instance data
	}
}
