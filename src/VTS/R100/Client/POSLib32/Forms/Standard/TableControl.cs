/*
 * Builds a read-only grid from a POSTableDialog inside a panel. The dialog's flat cell list is
 * split into ListView rows by counting cells against the header count, and each cell is coloured
 * by its style. The constructor builds the controls and fills the table, so columns and rows exist
 * before any sizing call. BlankForm then calls GetPreferredWidth followed by Initialise with the
 * width it settled on. Column widths come from one of two modes: the widest measured cell per
 * column, or each column's average share of the total width, which OnResize reapplies.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
	/// <summary>
	/// Summary description for TableControl.
	/// </summary>
	internal class TableControl : DataControl
	{
		private System.Windows.Forms.ListView listView_;
		private System.Windows.Forms.Panel panel_;
		/// <summary>
		/// Fraction of the total width for each column, filled only by the average-width branch of
		/// CreateTable and read by OnResize; an empty array until then.
		/// </summary>
		private float[] averageWidthPercentages_ = new float[0];
		/// <summary>
		/// Chooses between widest-cell column sizing (true) and proportional average-width sizing
		/// that follows resizes (false).
		/// </summary>
		private bool useMaxWidth_ = true;

		//
		// Constructor
		//

		/// <summary>
		/// Initialise a new instance of this class
		/// </summary>
		/// <param name="dialog"></param>
		/// <param name="dataFont"></param>
		public TableControl(POSTableDialog dialog, Font dataFont)
		{
			InitialiseComponent(dataFont);

			CreateTable(dialog);
		}

		//
		// DataControl Overrides
		//

		/// <summary>
		/// Initialize
		/// </summary>
		/// <param name="width"></param>
		public override void Initialise(int width)
		{
			this.Width = width;

			// Copying the list view's size first makes the control's height follow the list view's
			// fixed 100-pixel height.
			panel_.Size = listView_.Size;
			this.Height = panel_.Height;

			listView_.Width = width;

			panel_.Width = width;
			// Because the panel was just given the full width, this always yields x = 0; for
			// example width 301 gives 150 - 150 = 0.
			panel_.Location = new Point(width/2 - panel_.Width/2, 0);
		}

		/// <summary>
		/// Validate control
		/// </summary>
		/// <returns></returns>
		public override bool  ValidateControl()
		{
			return(false);
		}

		/// <summary>
		/// Gets preffered width
		/// </summary>
		/// <returns></returns>
		public override int GetPreferredWidth()
		{
			int width  = 0;

			foreach (ColumnHeader col in listView_.Columns)
			{
				width += col.Width;
			}

			// Add a little bit of extra. 
			listView_.Width = width+(int)(width*0.1);
			this.Width = listView_.Width;
			
			return(listView_.Width);
		}

		/// <summary>
		/// Gets result data
		/// </summary>
		/// <returns></returns>
		public override System.Collections.ArrayList GetResultData()
		{
			return(null);
		}

		#region Create Controls

		/// <summary>
		/// Creates components
		/// </summary>
		/// <param name="dataFont"></param>
		private void InitialiseComponent(Font dataFont)
		{
			this.Font = dataFont;

			listView_ = new ListView();
			listView_.Font = dataFont;

			panel_ = new Panel();
			panel_.Font = dataFont;
			panel_.TabStop =false;

			listView_.Height = 100;
			listView_.Location = new Point(0,0);
			listView_.View = System.Windows.Forms.View.Details;
			listView_.Visible = true;
			listView_.GridLines = true;
			listView_.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			listView_.FullRowSelect = true;

			panel_.Controls.Add(listView_);
			panel_.Size = new Size(340, 100);

			this.Controls.Add(panel_);

			this.TabStop = false;
		}

		/// <summary>
		/// Creates the table control
		/// </summary>
		/// <param name="dialog"></param>
		private void CreateTable(POSTableDialog dialog)
		{
			// This Graphics is used only to measure cell text in the current font.
			System.Drawing.Graphics gContainer = listView_.CreateGraphics();

			if (useMaxWidth_)
			{
				// Calculate the column widths
				float[] widthArray = new float[dialog.Headers.Count];
				for (int i=0; i<widthArray.Length; i++)
				{
					widthArray[i] = 0;
				}

				listView_.Font = Font;

				int col = 0;
				ListViewItem row = null;
				foreach (object obj in dialog.Cells)
				{
					TableCellInfo arrayCell = (TableCellInfo)obj;

					string    cellText = "?";

					if (arrayCell.Text != null)
					{
						cellText = (arrayCell.Text.Trim());
					}

					// Two extra characters are measured with the text so that each column gets
					// some padding beyond the text itself.
					SizeF cellSize = gContainer.MeasureString(cellText+"We", Font);

					// Keeps the widest measurement seen so far in this column, rounded up to a
					// whole pixel.
					widthArray[col] = Math.Max((float)Math.Ceiling(cellSize.Width), widthArray[col]);

					// Cells arrive row by row. The first cell of a row becomes the item and later
					// cells become sub-items. Turning off UseItemStyleForSubItems lets each cell
					// keep its own colours.
					if (row == null)
					{
						row = new ListViewItem(cellText);

						row.SubItems[0].BackColor = this.GetBackColor(arrayCell.Style);
						row.SubItems[0].ForeColor = this.GetForeColor(arrayCell.Style);
						row.UseItemStyleForSubItems = false;
					}
					else
					{
						ListViewItem.ListViewSubItem cell = new ListViewItem.ListViewSubItem(row, cellText);

						cell.ForeColor = this.GetForeColor(arrayCell.Style);
						cell.BackColor = this.GetBackColor(arrayCell.Style);

						row.SubItems.Add(cell);
					}

					col++;

					// A row is added only once it has one cell per header, so a trailing partial
					// row is never added to the list.
					if (col == dialog.Headers.Count)
					{
						listView_.Items.Add(row);

						col = 0;
						row = null;
					}
				}

				col = 0;

				foreach (object header in dialog.Headers)
				{
					TableHeaderInfo arrayHeader = (TableHeaderInfo)header;

					string text = "?";

					if(arrayHeader.Text != null)
					{
						text = (arrayHeader.Text.Trim());
					}

					// The float width is truncated to an int here; it was already rounded up when
					// measured.
					listView_.Columns.Add(text, (int)widthArray[col], HorizontalAlignment.Center);

					col++;
				}
			}
			else
			{
				// Calculate the column widths
				float[] widthArray = new float[dialog.Headers.Count];
				for (int i=0; i<widthArray.Length; i++)
				{
					widthArray[i] = 0;
				}

				listView_.Font = Font;

				int col = 0;
				ListViewItem row = null;
				foreach (object obj in dialog.Cells)
				{
					TableCellInfo arrayCell = (TableCellInfo)obj;

					string    cellText = "?";

					if (arrayCell.Text != null)
					{
						cellText = (arrayCell.Text.Trim());
					}

					SizeF cellSize = gContainer.MeasureString(cellText+"We", Font);

					// Accumulates the total width per column, so the loop below can average it
					// over the rows.
					widthArray[col] += cellSize.Width;

					if (row == null)
					{
						row = new ListViewItem(cellText);

						row.SubItems[0].BackColor = this.GetBackColor(arrayCell.Style);
						row.SubItems[0].ForeColor = this.GetForeColor(arrayCell.Style);
						row.UseItemStyleForSubItems = false;
					}
					else
					{
						ListViewItem.ListViewSubItem cell = new ListViewItem.ListViewSubItem(row, cellText);

						cell.ForeColor = this.GetForeColor(arrayCell.Style);
						cell.BackColor = this.GetBackColor(arrayCell.Style);

						row.SubItems.Add(cell);
					}

					col++;

					if (col == dialog.Headers.Count)
					{
						listView_.Items.Add(row);

						col = 0;
						row = null;
					}
				}

				float totalWidth = 0;

				for (int i=0; i<widthArray.Length; i++)
				{
					// Turns each total into a per-row average; for example, totals of 120 and 180
					// over 2 rows give 60 and 90.
					widthArray[i] = widthArray[i]/listView_.Items.Count;
					totalWidth+=widthArray[i];
				}

				averageWidthPercentages_ = new float[widthArray.Length];

				for (int i=0; i<averageWidthPercentages_.Length; i++)
				{
					// Each column's share of the summed averages; averages of 60 and 90 give 0.4
					// and 0.6.
					averageWidthPercentages_[i] = widthArray[i]/totalWidth;
				}

				col = 0;

				// Uses the control's width at construction time; OnResize recomputes the columns
				// from the same fractions later.
				float newTotalWidth = Width;

				foreach (object header in dialog.Headers)
				{
					TableHeaderInfo arrayHeader = (TableHeaderInfo)header;

					string text = "?";

					if(arrayHeader.Text != null)
					{
						text = (arrayHeader.Text.Trim());
					}

					listView_.Columns.Add(text, (int)(averageWidthPercentages_[col]*newTotalWidth), HorizontalAlignment.Center);

					col++;
				}
			}
		}

		/// <summary>
		/// resize screen
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)	
		{
			if (!useMaxWidth_)
			{
				// Width reserved for a vertical scroll bar. When the list view holds a VScrollBar,
				// 1.5 times its width is used instead. For example, width 400 with the default 42
				// leaves 358, so a 0.4 column becomes 143.
				float objectWidth = 42;

				foreach (Control control in listView_.Controls)
				{
					if (control is VScrollBar)
					{
						objectWidth = control.Width * 1.5f;
						break;
					}
				}

				float newTotalWidth = Width -  objectWidth;

				int col = 0;

				foreach (ColumnHeader header in listView_.Columns)
				{
					header.Width = (int)(averageWidthPercentages_[col]*newTotalWidth);
					col++;
				}
			}

			base.OnResize (e);
		}


		#endregion

		#region Table Scheme Control Methods

		/// <summary>
		/// Gets background color for the table
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		private Color GetBackColor(TableCellStyle style)
		{
			// Red is the fallback for any style not listed below.
			Color col = Color.Red;
			switch (style)
			{
				case TableCellStyle.Alternate: col = Color.LemonChiffon; break;
				case TableCellStyle.Inverse: col = Color.Black; break;
				case TableCellStyle.Negative: col = Color.IndianRed; break;
				case TableCellStyle.Positive: col = Color.YellowGreen; break;
				case TableCellStyle.Normal: col = Color.White; break;
			}
			return col;
		}

		/// <summary>
		/// Gets foreground color of the table
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		private Color GetForeColor(TableCellStyle style)
		{
			// Black text for every style except Inverse, which pairs white text with its black
			// background.
			Color col = Color.Black;
			switch (style)
			{
				case TableCellStyle.Alternate: 
				case TableCellStyle.Negative: 
				case TableCellStyle.Normal: 
				case TableCellStyle.Positive: col = Color.Black; break;
				case TableCellStyle.Inverse: col = Color.White; break;
			}
			return col;
		}
		#endregion
	}
}
