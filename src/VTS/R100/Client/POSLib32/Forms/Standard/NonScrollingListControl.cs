/*
 * Lays the items of a list dialog out as fixed clickable labels in one or two columns and tracks
 * one highlighted selection that arrow keys, clicks and the dialog's default index can move. The
 * selected label's index, held in its Tag, becomes the string result returned by GetResultData,
 * while a double click sends "#OK" to the click handler. The Tag values, currentIndex_ and the
 * order of currentItems_ must all follow the order of dialog_.Items.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
	internal class NonScrollingListControl : DataControl
	{
		private Panel panelList_;

		private readonly ArrayList currentItems_;
		private readonly POSListDialog dialog_;
		private readonly ValidationDelegate listHandler_;
		private readonly ButtonClickDelegate clickHandler_;
		private string resultData_;
		private int currentIndex_;

		public NonScrollingListControl(POSListDialog dialog, ValidationDelegate handler, ButtonClickDelegate clickHandler, Font dataFont)
		{
			this.dialog_ = dialog;
			this.listHandler_ = handler;
			this.clickHandler_ = clickHandler;
			this.currentItems_ = new ArrayList(dialog_.Items.Count);
			this.currentIndex_ = dialog_.DefaultIndex;

			if(dialog.Items.Count > 0)
			{
				// An out-of-range default index falls back to the first item; with an empty list
				// nothing is clamped, ItemSelection finds no label to highlight and the result
				// stays null.
				if(currentIndex_ >= dialog.Items.Count || currentIndex_ < 0)
				{
					currentIndex_ = 0;
				}
			}

			// This call is required by the Windows.Forms Designer.
			InitialiseComponent(dataFont);

			// Set the currently selected extra entry button to highlight.
			ItemSelection(currentIndex_);
			// The validation delegate is called with true once the initial highlight is in place.
			listHandler_(true);
		}

		public override int GetPreferredWidth()
		{
			return this.Width;
		}

		public override void Initialise(int width)
		{
			this.Width = width;
		}

		public override bool ValidateControl()
		{
			return false;
		}

		public override ArrayList GetResultData()
		{
			ArrayList results = new ArrayList();
			results.Add(resultData_);
			return results;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			bool retVal = true;
			// Note: In addition to returning true if up or down
			// is pressed, OnKeyDown is called - if key is up or down
			// set the control to not be handled.
			switch (keyData)
			{
				// Reporting Up and Down as input keys stops the form from using them to move
				// focus, so they reach OnKeyDown and move the selection instead.
				case Keys.Up:
				case Keys.Down:
					break;
				default:
					retVal = base.IsInputKey(keyData);
					break;
			}
			return retVal;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Up:
					// Movement stops at the first and last item rather than wrapping round.
					if (currentIndex_ > 0)
						ItemSelection(currentIndex_ - 1);
					e.Handled = true;
					break;
				case Keys.Down:
					if (currentIndex_ < dialog_.Items.Count - 1)
						ItemSelection(currentIndex_ + 1);
					e.Handled = true;
					break;
			}

			base.OnKeyDown(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Call the base class method
			base.OnPaint(e);
		}


		private void InitialiseComponent(Font dataFont)
		{
			this.Font = dataFont;

			this.panelList_ = new Panel();
			this.panelList_.Font = dataFont;
			this.panelList_.TabStop = false;

			// If more than 5 items, then use two columns
			bool useTwoColumns = dialog_.Items.Count > 5;

			int curx = useTwoColumns ? 10 : 35;
			int cury = 0;
			int maxy = 0;

			int markYAt = 7;
			if (useTwoColumns) 
			{
				// Integer division plus one for odd counts gives the number of rows in the first
				// column; for example 7 items give 7/2=3, plus one for 4, so items 1 to 4 fill
				// column one and 5 to 7 column two. With one column markYAt stays 7, above the
				// five-item limit, so no column break happens.
				double length = dialog_.Items.Count / 2;

				if (dialog_.Items.Count % 2 != 0)
					length++;

				markYAt = Convert.ToInt32(Math.Ceiling(length)); 
			}

			for (int count = 1; count <= dialog_.Items.Count; count++) 
			{
				// maxy grows to 25 pixels below the lowest label top seen, so it ends as the
				// tallest column's height; four rows give 100.
				if (cury >= maxy)
					maxy = cury + 25;

				ClickableLabel itemLabel = new ClickableLabel(dataFont);
				itemLabel.TabStop = false;
				itemLabel.BackColor = SystemColors.Control;
				itemLabel.BorderStyle = BorderStyle.FixedSingle;
				itemLabel.Location = new Point(curx, cury);
				itemLabel.Size = new System.Drawing.Size(150, 24);
				itemLabel.LabelClick += new EventHandler(label_LabelClick);
				itemLabel.DoubleClick += new EventHandler(label_DoubleClick);

				currentItems_.Add(itemLabel);

				if (count % markYAt == 0) 
				{
					curx += 155;
					cury = 0;
				} 
				else 
				{
					cury += 25;
				}
			}

			foreach (ClickableLabel label in currentItems_)
			{
				panelList_.Controls.Add(label);
			}

			AssignLabels();

			panelList_.Location = new Point(5, 0);
			panelList_.Size = new System.Drawing.Size(useTwoColumns ? 330 : 220, maxy);

			this.Controls.Add(panelList_);
			this.Size = new System.Drawing.Size(useTwoColumns ? 335 : 225, maxy);
			this.TabStop = true;

			this.GotFocus +=new EventHandler(NonScrollingListControl_Enter);
			this.LostFocus +=new EventHandler(NonScrollingListControl_Leave);
		}

		private void ItemSelection(int currentSelectedItem)
		{
			foreach (ClickableLabel label in currentItems_)
			{
				label.BackColor = System.Drawing.SystemColors.Control;
				label.ForeColor = Color.Black;
			}

			if (currentSelectedItem >= 0 && currentSelectedItem < currentItems_.Count) 
			{
				ClickableLabel label = (ClickableLabel)currentItems_[currentSelectedItem];
				label.BackColor = System.Drawing.SystemColors.Highlight;
				label.ForeColor = Color.White;
				label.Invalidate();
				currentIndex_ = currentSelectedItem;
				// The result is the item's index as text, not the item's display text.
				resultData_ = label.Tag.ToString();
			}
		}

		private void AssignLabels()
		{
			int count = 0;
			foreach (ClickableLabel label in currentItems_ ) 
			{
				// Labels are filled in creation order, so label k gets item k's text and the
				// integer k as its Tag, which label_LabelClick casts back to int.
				label.Text = dialog_.Items[count].ToString();
				label.Visible = true;
				label.Tag = count;
				label.Invalidate();
				count++;
			}
		}

		private void label_LabelClick(object sender, EventArgs e)
		{
			ClickableLabel currentLabel = (ClickableLabel)sender;
			currentIndex_ = (int)currentLabel.Tag;
			ItemSelection(currentIndex_);
		}

		private void label_DoubleClick(object sender, EventArgs e)
		{
			clickHandler_("#OK");
		}

		private void NonScrollingListControl_Enter(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void NonScrollingListControl_Leave(object sender, EventArgs e)
		{
			Invalidate();
		}
	}
}
