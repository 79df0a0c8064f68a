/*
 * Paged, selectable list of a POS list dialog's items. The constructor places the default item on
 * a page, builds one label per row and fills them through AssignLabels. Initialise then adds the
 * paging arrows when the items fill every label. Paging, from the arrows or from the Up and Down
 * keys, moves firstIndex_ and lastIndex_ by one less than the label count, so consecutive pages
 * share an item. ItemSelection highlights one label and stores its item index as text in
 * resultData_, which GetResultData returns; a double-click reports "#OK" to the click delegate.
 */
using POSTypes = Galsabex.Payments.VTS.R100.POSTypes;

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
   /// <summary>
   /// Paged list of dialog items shown in defaultItemCount_ labels, or 4 when the count given is
   /// below two, since overlapping pages need two labels. firstIndex_ and lastIndex_ are the item
   /// indexes in the first and last label, and currentIndex_ is the selected item index.
   /// </summary>
   internal class ListControl : DataControl
   {
      /// <summary>
      /// The indexes must be settled before InitialiseComponent, whose AssignLabels fills the
      /// labels starting at firstIndex_.
      /// </summary>
      public ListControl ( POSTypes.POSListDialog dialog, ValidationDelegate handler, int defaultItemCount, ButtonClickDelegate clickHandler, Font dataFont )
      {
         dialog_ = dialog;
         listHandler_ = handler;
			clickHandler_ = clickHandler;
					
         if ( defaultItemCount > 1 )
         {
            defaultItemCount_ = defaultItemCount;
         }
         else
         {
            defaultItemCount_ = 4;
         }

         currentItems_ = new ArrayList ( defaultItemCount_ );
         currentIndex_ = dialog_.DefaultIndex;
         // With no items, firstIndex_ stays 0, lastIndex_ stays -1 and currentIndex_ keeps the
         // dialog's default unchecked.
         if ( dialog.Items.Count > 0 )
         {
            firstIndex_ = lastIndex_ = 0;
            if ( ( currentIndex_ >= dialog.Items.Count ) || ( currentIndex_ < 0 ) )
            {
               // An out-of-range default, such as 9 for five items, falls back to the first item.
               currentIndex_ = 0;
            }
            GetIndexes ();
         }

         InitialiseComponent ( dataFont );

         // Page offset of the selection; with no items the Count test fails for any default index,
         // so nothing is selected.
         int currentSelectedItem = currentIndex_ - firstIndex_;
         if ( ( currentSelectedItem < dialog.Items.Count ) && ( currentSelectedItem >= 0 ) )
         {
            // Do this so the Items[0].Text has something
            ItemSelection ( currentSelectedItem );
         }

         // Signals true to the validation delegate once the control is built.
         listHandler_ ( true );
      }

      public override int GetPreferredWidth ()
      {
         // Width is 225 from InitialiseComponent until Initialise applies the form's width.
         return this.Width;
      }

      public override void Initialise ( int width )
      {
         // Lists shorter than the label count never get arrows added to the panel.
         if ( dialog_.Items.Count >= defaultItemCount_ )
         {
            this.AddImages ();
            this.ArrowVisibility ();
         }

         this.Width = width;
      }

      public override bool ValidateControl ()
      {
         // Always false, whatever is selected.
         return false;
      }

      public override ArrayList GetResultData ()
      {
         ArrayList result = new ArrayList ();

         // One entry: the selected item's index as text, or null if nothing was ever selected.
         result.Add ( this.resultData_ );

         return result;
      }

      private void AddImages ()
      {
         upArrow_.Image = ImageCollection.UpArrow;

         upArrow_.Location = new Point ( 185, 0 );
         upArrow_.Click += new EventHandler ( upArrow_Click );
         this.panelList_.Controls.Add ( upArrow_ );

         downArrow_.Image = ImageCollection.DownArrow;

         // Height is 25 per label, so the down arrow sits at the top of the last row.
         downArrow_.Location = new Point ( 185, this.Height - 25 );
         downArrow_.Click += new EventHandler ( downArrow_Click );
         this.panelList_.Controls.Add ( downArrow_ );
      }
      private void InitialiseComponent ( Font dataFont )
      {
         this.Font = dataFont;
         this.panelList_ = new Panel ();
         this.panelList_.Font = dataFont;
         this.panelList_.TabStop = false;

         int curYPosition = 0;
         // Rows are 24 pixels high at a 25-pixel pitch; four labels sit at 0, 25, 50 and 75,
         // making the control 100 high.
         for ( int count = 0; count < this.defaultItemCount_; count++ )
         {
            ClickableLabel label = new ClickableLabel ( dataFont );
            label.TabStop = false;
            label.BackColor = SystemColors.Control;
            label.BorderStyle = BorderStyle.FixedSingle;
				label.Location = new Point ( 20, curYPosition );
            label.Size = new Size ( 150, 24 );
            label.LabelClick += new EventHandler ( this.label_LabelClick );
            label.DoubleClick += new EventHandler ( this.label_DoubleClick );

				curYPosition += 25;

            currentItems_.Add ( label );
			}

         foreach ( ClickableLabel label in currentItems_ )
         {
            panelList_.Controls.Add ( label );
         }

         AssignLabels ( firstIndex_ );

         upArrow_.Visible = true;
         upArrow_.Font = dataFont;
         upArrow_.TabStop = false;

         downArrow_.Visible = true;
         downArrow_.Font = dataFont;
         downArrow_.TabStop = false;

         panelList_.Location = new Point ( 12, 0 );
         panelList_.Size = new Size ( 220, curYPosition ); 

         Controls.Add ( this.panelList_ );
         this.Size = new Size ( 225, curYPosition );
         TabStop = true;
         this.GotFocus += new EventHandler ( ListControl_Enter );
         this.LostFocus += new EventHandler ( ListControl_Leave );
		}

      /// <summary>
      /// Claiming Up and Down as input keys routes them to OnKeyDown instead of letting them move
      /// focus.
      /// </summary>
      protected override bool IsInputKey( Keys keyData )
      {
         switch (keyData) 
         {
            // return true for keys we want to handle, otherwise call the base class implementation 
            case Keys.Up: 
            case Keys.Down: 
               return true; 
            default: 
               return base.IsInputKey(keyData); 
         } 
      }

      protected override void OnKeyDown( KeyEventArgs e )
      {
         switch (e.KeyCode) 
         { 
            case Keys.Up: 
               if ( currentIndex_ > 0 ) 
               { 
                  // At or above the top of the page the list pages up first, so the label above
                  // the old selection is on screen.
                  while ( currentIndex_ <= firstIndex_ ) 
                  { 
                     upArrow_Click ( null, null ); 
                  } 
                  // With four labels on page 3..6 and item 3 selected, the loop pages to 0..3, and
                  // offset 2 selects item 2.
                  ItemSelection ( currentIndex_ - firstIndex_ - 1 ); 
               } 
               e.Handled = true;		// Prevent OnKeyPress and OnKeyUp for this key
               break; 
            case Keys.Down: 
               if ( currentIndex_ < ( dialog_.Items.Count - 1 ) ) 
               { 
                  // Pages down until the selection lies before the page's last row; from page 0..3
                  // with item 3 selected, this moves to 3..6, and offset 1 selects item 4.
                  while ( currentIndex_ >= lastIndex_ ) 
                  { 
                     downArrow_Click ( null, null ); 
                  } 
                  ItemSelection ( currentIndex_ - firstIndex_ + 1 ); 
               }
               e.Handled = true;		// Prevent OnKeyPress and OnKeyUp for this key
               break; 
         } 
         base.OnKeyDown(e);
      }

      protected override void OnPaint ( PaintEventArgs e )
      {
         base.OnPaint ( e );
      }

      /// <summary>
      /// Steps pages from 0 by the label count minus one until currentIndex_ falls inside, then
      /// clamps lastIndex_ to the last item. It needs lastIndex_ at 0 on entry, as the constructor
      /// sets. With four labels, item 5 selected and seven items, it tries 0..3 and then stops at
      /// 3..6.
      /// </summary>
      private void GetIndexes ()
      {
         bool calcIndex = true;
         //Set up Pageing
         while ( calcIndex )
         {
            firstIndex_ = lastIndex_;
            lastIndex_ = lastIndex_ + defaultItemCount_ - 1;

            if ( ( currentIndex_ <= lastIndex_ ) && ( currentIndex_ >= firstIndex_ ) )
            {
               calcIndex = false;
            }
         }
         if ( lastIndex_ >= dialog_.Items.Count )
         {
            lastIndex_ = dialog_.Items.Count - 1;
         }
      }

      /// <summary>
      /// Clears every highlight, then highlights the label at this page offset and takes its Tag as
      /// the current index and result. An offset of -1 only clears, leaving currentIndex_ and
      /// resultData_ as they were; any other offset must be below the label count.
      /// </summary>
      private void ItemSelection ( int currentSelectedItem )
      {
         //Set Default Colors
         foreach ( ClickableLabel label in currentItems_ )
         {
            label.BackColor = SystemColors.Control;
            label.ForeColor = Color.Black;
         }

			if ( currentSelectedItem >= 0 )
         {
            ClickableLabel label = ( ClickableLabel ) currentItems_[currentSelectedItem];
            label.BackColor = SystemColors.Highlight;
            label.ForeColor = Color.White;
            label.Invalidate ();

            currentIndex_ = firstIndex_ + currentSelectedItem;
            resultData_ = label.Tag.ToString ();
         }
      }

      /// <summary>
      /// Each arrow shows only where a further page exists in its direction.
      /// </summary>
      private void ArrowVisibility ()
      {
         if ( firstIndex_ <= 0 )
         {
            upArrow_.Visible = false;
         }
         else
         {
            upArrow_.Visible = true;
         }

         if ( lastIndex_ >= ( dialog_.Items.Count - 1 ) )
         {
            downArrow_.Visible = false;
         }
         else
         {
            downArrow_.Visible = true;
         }
		}

      /// <summary>
      /// Fills the labels from item currentPos onward; labels past the last item are hidden, and
      /// each shown label's Tag holds its item index for clicks and selection.
      /// </summary>
      private void AssignLabels ( int currentPos )
      {
         foreach ( ClickableLabel label in currentItems_ )
         {
            if ( currentPos < dialog_.Items.Count )
            {
               label.Text = dialog_.Items[currentPos].ToString ();
               label.Visible = true;
               label.Tag = currentPos;
            }
            else
            {
               label.Visible = false;
            }

            label.Invalidate ();
            currentPos++;
         }
      }

      /// <summary>
      /// Moves back one page, where the old first row becomes the new last; with four labels, 3..6
      /// becomes 0..3.
      /// </summary>
      private void upArrow_Click ( object sender, EventArgs e )
      {
         lastIndex_ = firstIndex_;
         firstIndex_ = firstIndex_ - defaultItemCount_ + 1;

         AssignLabels ( firstIndex_ );
         ArrowVisibility ();

         // A selection off the new page loses its highlight, but currentIndex_ still points at it
         // for the next key press.
         if ( ( currentIndex_ >= firstIndex_ ) && ( currentIndex_ <= lastIndex_ ) )
         {
            ItemSelection ( currentIndex_ - firstIndex_ );
         }
         else
         {
            ItemSelection ( -1 );
         }
      }

      private void downArrow_Click ( object sender, EventArgs e )
      {
         // Moves forward one page sharing the old last row, clamped at the final item.
         firstIndex_ = lastIndex_;
         lastIndex_ = firstIndex_ + defaultItemCount_ - 1;
         if ( lastIndex_ >= dialog_.Items.Count )
         {
            lastIndex_ = dialog_.Items.Count - 1;
         }

         AssignLabels ( firstIndex_ );
         ArrowVisibility ();

         if ( ( currentIndex_ >= firstIndex_ ) && ( currentIndex_ <= lastIndex_ ) )
         {
            ItemSelection ( currentIndex_ - firstIndex_ );
         }
         else
         {
            ItemSelection ( -1 );
         }
      }

      private void label_LabelClick ( object sender, EventArgs e )
      {
         ClickableLabel label = ( ClickableLabel ) sender;
         // Tag is the item index set by AssignLabels.
         this.currentIndex_ = ( int ) label.Tag;
         ItemSelection ( currentIndex_ - firstIndex_ );
      }

      private void label_DoubleClick ( object sender, EventArgs e )
      {
         // A double-click reports an "#OK" button click to the form's click delegate.
         this.clickHandler_ ( "#OK" );
      }

      private void ListControl_Enter ( object sender, EventArgs e )
      {
         Invalidate ();
      }

      private void ListControl_Leave ( object sender, EventArgs e )
      {
         Invalidate ();
      }

      private POSTypes.POSListDialog dialog_ = null;
      private ValidationDelegate listHandler_ = null;
      private ArrayList currentItems_ = null;
      private string resultData_;
      private ButtonClickDelegate clickHandler_ = null;
      private int defaultItemCount_ = 0;

      private Panel panelList_ = null;
      /// <summary>
      /// Created up front so InitialiseComponent can set their fonts before Initialise places them.
      /// </summary>
      private ImageButton upArrow_  = new ImageButton ();
      private ImageButton downArrow_ = new ImageButton ();

      private int firstIndex_  = 0;
      private int lastIndex_  = -1;
      private int currentIndex_  = 1;
   }
}
