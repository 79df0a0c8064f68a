/*
 * Shows a labelled date field as three text boxes (day, month, year) inside a bordered panel, with
 * a warning icon beside them that ValidateControl shows or hides. The constructor builds the
 * layout, optionally swaps the day and month positions, and fills the boxes from an eight-digit
 * default. After that, every change in any box calls the supplied validation delegate. The host
 * calls ValidateControl and, once it returns true, GetResultData, which joins the three boxes into
 * one YYYYMMDD string. Keys typed into the month and year boxes go through a handler that inserts
 * digits itself.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
	// Summary:
	//		This control displays a date form field, keyed in as separate
	//		day, month and year values.
	internal class DateTimeControl : DataControl
	{
		private PanelBorderControl 	borderedPanel_ = new PanelBorderControl();
		/// <summary>
		/// Warning icon placed to the right of the bordered panel; its Visible state is the only
		/// visible result of ValidateControl.
		/// </summary>
		private ImageButton error_ = new ImageButton(17,17);

		// METHODS

		public DateTimeControl( Galsabex.Payments.VTS.R100.POSTypes.InputField field, InputValidationDelegate handler, bool dateMonthSwap, Font dataFont)
		{
			// Every box and label must exist before the swap below moves them and before
			// DefaultDate writes into them.
			InitialiseComponent( dataFont );
			// The day and month boxes swap places together with their labels. The tab order
			// stays as it was, and the result still reads each value from its own box.
			if(dateMonthSwap)
			{
				Point temp = txtDate_.Location;
				txtDate_.Location = txtMonth_.Location;
				txtMonth_.Location = temp;
				temp = lblDD_.Location;
				lblDD_.Location = lblMM_.Location;
				lblMM_.Location = temp;
			}

			// Set before DefaultDate, because writing a default into a box raises TextChanged,
			// whose handlers call this delegate.
			handler_= handler;

			// Replaces the placeholder caption that InitialiseComponent writes.
			labelDate_.Text = field.Label;
			DefaultDate( field.DefaultValue );
		}


		#region DataControl Methods
		// Summary:
		//		Initialise the control (width)
		public override void Initialise(int width)
		{
			this.Width = width;
			// Centres panel_ horizontally using integer division: a width of 300 and a panel width
			// of 140 give X = 150 - 70 = 80. Y stays where InitialiseComponent put it.
			panel_.Location = new Point(width/2 - (panel_.Width)/2, panel_.Location.Y);
		}

		// Summary:
		//		Get the preferred width of the control
		// Returns:
		//		the width.
		public override int GetPreferredWidth()
		{
			// InitialiseComponent sets panel_'s width to the right edge of the warning icon, so
			// this width covers the boxes plus the icon.
			return panel_.Width;
		}

		// Summary:
		//		Validates the control.
		// Returns:
		//		'true' if valid, else 'false'.
		public override bool ValidateControl()
		{
			bool result = false;
			try
			{
				// The checks run day, month, year and stop at the first failure, so a bad day
				// leaves the month and year unchecked.
				result = ValidateDate();
				if(result)  result = ValidateMonth();
				if(result) result = ValidateYear();
				if (result)
				{
					// The per-field checks allow day 31 in any month, so the parts are joined as
					// year/month/day and parsed. Parse throws for a date the calendar lacks, such
					// as 2023/2/30, and the catch below turns that into false.
					string sDate = txtYear_.Text.Trim()+"/"+txtMonth_.Text.Trim()+"/"+txtDate_.Text.Trim();

					System.DateTime dtCheck = System.DateTime.Parse(sDate);
				}
			}
			catch { result = false; }
			// The icon is shown on every failure, including a caught exception, and hidden on
			// success.
			error_.Visible = !result;
			return result;
		}

		// Summary:
		//		Gets the date entered in the control.
		// Returns:
		//		The date as a string in the form YYYYMMDD.
		public override ArrayList GetResultData()
		{
			ArrayList result = new ArrayList();
			// The arguments are day, month, year, and the format writes them in reverse order: day
			// "5", month "3" and year "2025" give "20250305". The year is copied as typed, and
			// ValidateYear limits it to four digits. Call this only after ValidateControl
			// succeeds, because int.Parse throws on an empty or non-numeric box.
			result.Add( String.Format( "{2}{1}{0}", int.Parse(txtDate_.Text).ToString("0#"),int.Parse(txtMonth_.Text).ToString("0#"),txtYear_.Text ));
			return result;
		}
		#endregion

		private bool ValidateMonth()
		{
			int num;
			bool result = false;
			// The pattern admits no spaces, so the Trim below changes nothing. The range test then
			// keeps 1 to 12 and rejects "0" and "00".
			Regex re = new Regex(@"^\d{1,2}$");
			if( re.IsMatch(txtMonth_.Text))
			{
				// Determine whether month is in range
				try
				{
					// In .NET, \d also matches non-ASCII decimal digits, which int.Parse rejects;
					// the catch maps that to false.
					num = int.Parse(txtMonth_.Text.Trim());
					if( (num > 0) && (num <= 12) )
					{
						result = true;
					}
					else
					{
						result=false;
					}
				}
				catch
				{
					result=false;
				}
			}
			return result;
		}

		private bool ValidateYear()
		{
			// Requires exactly four digits, so any value from 0000 to 9999 passes here; the parse
			// in ValidateControl rejects years that no calendar date allows.
			Regex re = new Regex(@"^\d{4}$");
			return re.IsMatch(txtYear_.Text);
		}

		private bool ValidateDate()
		{
			int num;
			bool result = false;
			// Same shape as ValidateMonth but keeps 1 to 31 for every month; the length of the
			// month is checked only by the parse in ValidateControl.
			Regex re = new Regex(@"^\d{1,2}$");
			if( re.IsMatch(txtDate_.Text))
			{
				// Determine whether day is in range
				try
				{
					num = int.Parse(txtDate_.Text.Trim());
					if( (num > 0) && (num<32) )
					{
						result = true;
					}
					else
					{
						result=false;
					}
				}
				catch
				{
					result=false;
				}
			}
			return result;
		}

		private void DefaultDate( string date )
		{
			// The pattern is anchored only at the start, so any string that begins with eight
			// digits is accepted and the rest is ignored: "20251231xyz" fills year 2025, month 12,
			// day 31. Null or shorter input leaves all three boxes empty. The values are not
			// range-checked here.
			Regex re = new Regex(@"^\d{8}");
			int start = 0;
			if( date != null && re.IsMatch(date) )
			{
				txtYear_.Text = date.Substring(start,4);
				start += 4;
				txtMonth_.Text = date.Substring(start,2);
				start += 2;
				txtDate_.Text = date.Substring(start,2);
			}
		}

		private void InitialiseComponent( Font dataFont )
		{
			// This margin is used twice: the bordered panel is 10 larger than the box panel in
			// each direction, and the control is 20 taller than the bordered panel.
			int border = 10;

			this.Font = dataFont;

			panelDate_		= new Panel(); 
			panelDate_.Font	= dataFont;
			panelDate_.TabStop	= false;

			labelDate_		= new Label(); 
			labelDate_.Font	= dataFont;
			labelDate_.UseCompatibleTextRendering = true;

			txtDate_		= new TextBox();
			txtDate_.Font	= dataFont;

			txtMonth_		= new TextBox();
			txtMonth_.Font	= dataFont;

			txtYear_		= new TextBox();
			txtYear_.Font	= dataFont;

			panel_			= new Panel(); 
			panel_.Font		= dataFont;
			panel_.TabStop	= false;

			panelDetails_	= new Panel(); 
			panelDetails_.Font	= dataFont;
			panelDetails_.TabStop	= false;

			lblDD_			= new Label(); 
			lblDD_.Font		= dataFont;
			lblDD_.UseCompatibleTextRendering = true;

			lblMM_			= new Label(); 
			lblMM_.Font		= dataFont;
			lblMM_.UseCompatibleTextRendering = true;

			lblYY_			= new Label(); 
			lblYY_.Font		= dataFont;
			lblYY_.UseCompatibleTextRendering = true;


			error_.Font						= dataFont;
			error_.Image					= ImageCollection.ValidationWarning;

			panelDetails_.Controls.Add( lblDD_ );
			panelDetails_.Controls.Add( lblMM_ );
			panelDetails_.Controls.Add( lblYY_ );

			panelDetails_.Controls.Add( txtDate_ );
			panelDetails_.Controls.Add( txtMonth_ );
			panelDetails_.Controls.Add( txtYear_ );

			panelDetails_.Location			= new Point(5,5);
			panelDetails_.Size				= new Size(115,30);

			panelDate_.Controls.Add( labelDate_ );
			panelDate_.Location				= new Point(0,0);
			panelDate_.Size					= new Size(115,16);

			borderedPanel_.Controls.Add( panelDetails_ );
			// The inner panel is 115 by 30, so the bordered panel is 125 by 40, placed at Y 16
			// below the 16-pixel caption.
			borderedPanel_.Size				= new Size( panelDetails_.Width + border, panelDetails_.Height + border);
			borderedPanel_.Location			= new Point(0,16);
			borderedPanel_.TabStop			= true;

			// X = 125 + 1 puts the icon just right of the border. Y centres the icon on the
			// border's middle, which is 40/2 + 16 = 36, by subtracting half the icon height.
			error_.Location					= new Point(borderedPanel_.Width + 1, borderedPanel_.Height/2 - error_.Height/2 + borderedPanel_.Location.Y);

			labelDate_.Location				= new Point(0,0);
			labelDate_.Size					= new Size(115, 16);
			labelDate_.Text					= "Expiry Date"; 

			// Labels sit on row 0 and boxes on row 13. Across the row, the day box spans X 0 to
			// 32, month 38 to 70 and year 75 to 115, filling the 115-pixel inner panel.
			lblDD_.Location					= new Point(6,0);
			lblDD_.Size						= new Size(24,13);
			lblDD_.Text						= "DD"; 

			txtDate_.Location				= new Point(0,13);
			txtDate_.MaxLength				= 2;
			txtDate_.Size					= new Size(32,16);
			txtDate_.TextChanged			+= new EventHandler( txtDate_TextChanged );
			

			lblMM_.Location					= new Point(44,0); 
			lblMM_.Size						= new Size(24,13);
			lblMM_.Text						= "MM";

			txtMonth_.Location				= new Point(38,13);
			txtMonth_.MaxLength				= 2;
			txtMonth_.Size					= new Size(32,16);
			txtMonth_.TextChanged			+= new EventHandler( txtMonth_TextChanged );
			// Only the month and year boxes are wired to textBox_KeyPress; the day box takes keys
			// through the TextBox's default handling.
			txtMonth_.KeyPress				+= new System.Windows.Forms.KeyPressEventHandler(textBox_KeyPress);
            txtMonth_.BackColor = Color.White;

			lblYY_.Location					= new Point(79,0);
			lblYY_.Size						= new Size(32,13);
            lblYY_.Text = "YYYY";

			txtYear_.Location				= new Point(75,13);
			txtYear_.MaxLength				= 4;
			txtYear_.Size					= new Size(40,16);
			txtYear_.TextChanged			+= new EventHandler( txtYear_TextChanged );
			txtYear_.KeyPress				+= new System.Windows.Forms.KeyPressEventHandler(textBox_KeyPress);
            txtYear_.BackColor = Color.White;

			panel_.Controls.Add( panelDate_ );
			panel_.Controls.Add( borderedPanel_ );
			panel_.Controls.Add( error_ );

			this.Controls.Add( panel_ );

			// 40 + 2 * 10 = 60.
			this.Height						= borderedPanel_.Height + 2*border;
			// Ends panel_ at the icon's right edge; GetPreferredWidth reports this width and
			// Initialise centres it.
			panel_.Width					= error_.Width + error_.Location.X;

			this.TabStop					= true;
		}

		#region private event handles

		/// <summary>
		/// Each box forwards every text change, whether typed or set in code, to the host's
		/// validation delegate.
		/// </summary>
		private void txtDate_TextChanged(object sender, System.EventArgs e)
		{
			handler_();
		}

		private void txtMonth_TextChanged(object sender, System.EventArgs e)
		{
			handler_();
		}

		private void txtYear_TextChanged(object sender, System.EventArgs e)
		{
			handler_();
		}

		private void textBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{ 
			// The cast holds because only TextBox instances subscribe to this handler.
			TextBox tb = (TextBox)sender;
			Regex digitsOnly = new Regex(@"^\d*$");
			// KeyChar is a single character, so this matches only one digit.
			if (digitsOnly.IsMatch(e.KeyChar.ToString()))
			{
				string oldText = tb.Text;
				// A digit is inserted when the box has room or when there is a selection to
				// replace, so a full box still accepts typing over a selected part.
				if (oldText.Length < tb.MaxLength || tb.SelectionLength > 0)
				{
                    int start = tb.SelectionStart;
					int selectLength = tb.SelectionLength;
					string beforeSel = oldText.Substring(0, tb.SelectionStart);
					string afterSel = oldText.Substring(start+selectLength, tb.Text.Length - (start+selectLength));
					// Replaces the selection with the digit and puts the caret after it. For
					// example, with text "12" and a selection starting at 1 of length 1, the key
					// '5' gives "1" + "5" + "" = "15" with the caret at 2. Writing Text raises
					// TextChanged.
					tb.Text = beforeSel + e.KeyChar.ToString() + afterSel;
					tb.SelectionStart = start + 1;
				}
			}
			// Backspace (0x8) and '.' go on to the TextBox's default handling. Every other key,
			// digits included, is marked handled, so a digit inserted above is not typed a second
			// time and all other characters are dropped.
			if ((e.KeyChar != '.') && (e.KeyChar != (char) 0x8))
			{
				e.Handled = true;
			}
		} 
		#endregion


		// DATA MEMBERS

		private InputValidationDelegate handler_;

		private Panel panelDate_;
		/// <summary>
		/// Outer container holding the caption panel, the bordered panel and the icon; it is the
		/// only child added to this control.
		/// </summary>
		private Panel panel_;
		private Label labelDate_;
		private TextBox txtDate_;
		private TextBox txtMonth_;
		private TextBox txtYear_;
		private Panel panelDetails_;
		private Label lblMM_;
		private Label lblDD_;
		private Label lblYY_;
	}
}
