/*
 * Shows each kind of POS dialog through one DialogHandler and plays the user's part on the open
 * form. Show starts the dialog asynchronously and, when given a user action, passes it the form
 * found by OpenDialog.WaitFor. It then blocks for up to 30 seconds until the handler's completion
 * callback hands over the POSDialogResult. Each test checks the result code and the ResultData the
 * dialog returns. The touchscreen test also sets global settings through ServerAgent and undoes
 * them in a finally, so other tests see the defaults.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Galsabex.Payments.VTS.R100.Client.POSLib32;
using Galsabex.Payments.VTS.R100.Client.POSLib32.DefaultHandlers;
using Galsabex.Payments.VTS.R100.POSTypes;
using Xunit;

namespace Galsabex.Payments.Tests
{
    /// <summary>
    /// Dialogs shown by the default DialogHandler through DialogManager, as a session asks for them.
    /// </summary>
    public class DialogTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets its own
        /// handler, and Dispose releases it after the test.
        /// </summary>
        readonly DialogHandler handler_ = new DialogHandler();

        public void Dispose()
        {
            handler_.Dispose();
        }

        static PromptInfo Prompt(string text)
        {
            // Every test prompt is centred, has a null summary and has the type "info".
            return new PromptInfo(text, null, TextAlignment.AlignCenter, "info");
        }

        POSDialogResult Show(POSDialog dialog, Action<OpenDialog> user)
        {
            POSDialogResult result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The callback runs on the handler's side. result is written before done.Set, and this
            // thread reads it only after WaitOne, so the value is seen here.
            handler_.BeginExecuteDialog(dialog, delegate(POSDialogResult r) { result = r; done.Set(); });
            // With no user action nothing touches the form, and the dialog must end on its own, as
            // by its timeout.
            if (user != null)
                user(OpenDialog.WaitFor("BlankForm"));
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)), "dialog did not complete");
            return result;
        }

        [Fact]
        public void MessageDialogReturnsThePressedButtonsCodeAndShowsItsIcon()
        {
            // The 60-second timeout is far longer than the simulated user needs, so the result
            // comes from the button press.
            POSMessageDialog dialog = new POSMessageDialog("Confirm", Prompt("Accept the amount?"), null, TimeSpan.FromSeconds(60));
            dialog.AddButton(new ButtonInfo("Yes", "#YES"));
            dialog.AddButton(new ButtonInfo("No", "#NO"));
            dialog.IconType = IconType.Question;
            POSDialogResult result = Show(dialog, delegate(OpenDialog form)
            {
                Assert.Equal("Confirm", form.Form.Text);
                // The only image expected on the form is the icon chosen by IconType.Question, so
                // any PictureBox with an image will do.
                Assert.NotNull(form.Find<PictureBox>(p => p.Image != null).Image);
                form.Press("No");
            });
            // The result carries the pressed button's code, "#NO", not its caption "No".
            Assert.Equal("#NO", result.ResultCode);
        }

        [Fact]
        public void InputDialogReturnsTypedTextOnlyOnceValid()
        {
            POSInputDialog dialog = new POSInputDialog("Details", Prompt("Enter"), null, TimeSpan.FromSeconds(60));
            dialog.AddField(new InputField("PIN", InputFieldType.Numeric, 4, 4, ""));
            dialog.AddField(new InputField("Name", InputFieldType.Text, 1, 10, ""));
            POSDialogResult result = Show(dialog, delegate(OpenDialog form)
            {
                Button ok = form.Find<Button>(b => b.Text == "OK");
                form.Type(0, "12a4");
                form.Type(1, "Ann");
                // With the letter 'a' in the numeric field the OK button stays disabled even
                // though the name field is filled. The check runs inside form.Run, like every
                // other read of a control's state here.
                form.Run(delegate { Assert.False(ok.Enabled); });
                form.Type(0, "1234");
                form.Press("OK");
            });
            Assert.Equal("#OK", result.ResultCode);
            // ResultData holds each field's text in the order the fields were added.
            Assert.Equal(new object[] { "1234", "Ann" }, result.ResultData.ToArray());
        }

        [Fact]
        public void TouchscreenKeypadTypesIntoTheInputField()
        {
            XmlDocument config = new XmlDocument();
            config.LoadXml("<poslib-config><vts><host>127.0.0.1</host><port>21000</port></vts><dialogs><scaling>1.5</scaling><touchscreen>true</touchscreen></dialogs></poslib-config>");
            // The file's dot is read as a decimal point under a comma culture too.
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The culture is changed only around Initialise. The test therefore catches a comma
            // misreading only if the scaling value is parsed there, and the finally restores the
            // culture for the rest of the test.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                ServerAgent.Initialise(config.DocumentElement);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            try
            {
                POSInputDialog dialog = new POSInputDialog("PIN", Prompt("Enter"), null, TimeSpan.FromSeconds(60));
                dialog.AddField(new InputField("PIN", InputFieldType.Numeric, 4, 4, ""));
                POSDialogResult result = Show(dialog, delegate(OpenDialog form)
                {
                    Button letters = form.Find<Button>(b => b.Text == "ABC");
                    // 1.5 times the designed size, not 15 times.
                    form.Run(delegate { Assert.InRange(form.Form.Width, 300, 1000); });
                    // The letters key is disabled while the only field is numeric.
                    form.Run(delegate { Assert.False(letters.Enabled); });
                    // The keys give 1, 2, 9, then << removes the 9, then 3 and 4 fill the four
                    // digits. The result "1234" shows that the 5 is not taken.
                    foreach (string key in new string[] { "1", "2", "9", "<<", "3", "4", "5" })
                        form.Press(key);
                    form.Press("OK");
                });
                Assert.Equal(new object[] { "1234" }, result.ResultData.ToArray());
            }
            finally
            {
                // Finalise runs even when the dialog fails, pairing the Initialise above.
                ServerAgent.Finalise();
            }
        }

        [Fact]
        public void ListDialogReturnsTheChosenItemsIndex()
        {
            POSListDialog dialog = new POSListDialog("Pay by", Prompt("Choose"), null, TimeSpan.FromSeconds(60));
            dialog.AddItem("Cash");
            dialog.AddItem("Card");
            Form first = null;
            POSDialogResult result = Show(dialog, delegate(OpenDialog form)
            {
                first = form.Form;
                // The chosen item is found by its label text, and its zero-based index comes back
                // as the string "1".
                form.Click(form.Find<Control>(c => c.GetType().Name == "ClickableLabel" && c.Text == "Card"));
                form.Press("OK");
            });
            Assert.Equal("#OK", result.ResultCode);
            Assert.Equal(new object[] { "1" }, result.ResultData.ToArray());

            // Over 14 items scroll five to a page. Item 6 is on the second page; after paging
            // back up, Down moves on from item 6.
            for (int i = 2; i < 16; i++)
                dialog.AddItem("Item " + i);
            // The list now has 16 items, Cash, Card and Item 2 to Item 15, so index 6 is "Item 6".
            // Clicking up and then pressing Down must give 7.
            dialog.DefaultIndex = 6;
            result = Show(dialog, delegate(OpenDialog shown)
            {
                // The callback's own argument is not used. The form is found again with the first
                // Show's form passed in, while that earlier form may still be closing.
                OpenDialog form = OpenDialog.WaitFor("BlankForm", first);
                Control up = form.Find<Control>(c => c.GetType().Name == "ImageButton" && c.Top == 0);
                Control list = form.Find<Control>(c => c.GetType().Name == "ListControl");
                form.Run(delegate
                {
                    // OnClick and OnKeyDown are protected members of Control, so they are raised
                    // through reflection on the form's thread.
                    typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(up, new object[] { EventArgs.Empty });
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new KeyEventArgs(Keys.Down) });
                });
                form.Press("OK");
            });
            Assert.Equal(new object[] { "7" }, result.ResultData.ToArray());
        }

        [Fact]
        public void CardSwipeDialogCancelledByTheUserReturnsNoData()
        {
            POSCardSwipeDialog dialog = new POSCardSwipeDialog("Card", Prompt("Swipe card"), null, TimeSpan.FromSeconds(60), false);
            // The card swipe dialog is left by its Cancel button.
            POSDialogResult result = Show(dialog, form => form.Press("Cancel"));
            Assert.Equal("#CANCEL", result.ResultCode);
            // A cancelled swipe returns "#CANCEL" with no data at all.
            Assert.Empty(result.ResultData);
        }

        [Fact]
        public void TableDialogTimesOutWithBeeps()
        {
            // The 1-second timeout and the missing user action make the dialog end with
            // "#TIMEOUT". The two beeps, 300 ms apart, fall inside that second.
            POSTableDialog dialog = new POSTableDialog("Totals", Prompt("Summary"), null, TimeSpan.FromSeconds(1));
            TableHeaderInfo header = new TableHeaderInfo();
            header.Text = "Item";
            dialog.AddHeader(header);
            TableCellInfo cell = new TableCellInfo();
            cell.Text = "Coffee";
            dialog.AddCell(cell);
            BeepInfo beep = new BeepInfo();
            beep.NumBeeps = 2;
            beep.BeepInterval = TimeSpan.FromMilliseconds(300);
            dialog.BeepInfo = beep;
            Assert.Equal("#TIMEOUT", Show(dialog, null).ResultCode);
        }

        [Fact]
        public void DialogCancelledByTheServerIsAborted()
        {
            POSMessageDialog dialog = new POSMessageDialog("Wait", Prompt("Processing"), null, TimeSpan.FromSeconds(60));
            // No buttons are added, so only a cancel from outside can end this progress dialog
            // before its 60 seconds.
            dialog.UseProgressIndicator = true;
            // The cancel is asked for only once the form is open, and OnCancelDialog must report
            // true.
            POSDialogResult result = Show(dialog, form => Assert.True(handler_.OnCancelDialog()));
            Assert.Equal("#ABORTED", result.ResultCode);

            // A dialog queued behind the cancelled one still shows and answers.
            POSMessageDialog next = new POSMessageDialog("Next", Prompt("Continue?"), null, TimeSpan.FromSeconds(60));
            next.AddButton(new ButtonInfo("OK", "#OK"));
            POSDialogResult nextResult = null;
            // The same dialog is shown again. While it is open, next is queued behind it, then the
            // open dialog is cancelled. The form that appears after the cancelled one is next's,
            // and its OK is pressed.
            result = Show(dialog, delegate(OpenDialog form)
            {
                handler_.BeginExecuteDialog(next, r => nextResult = r);
                Assert.True(handler_.OnCancelDialog());
                OpenDialog.WaitFor("BlankForm", form.Form).Press("OK");
            });
            Assert.Equal("#ABORTED", result.ResultCode);
            // nextResult is set from the handler's callback with no event to wait on, so it is
            // polled for up to 100 × 100 ms, 10 seconds.
            for (int i = 0; i < 100 && nextResult == null; i++)
                Thread.Sleep(100);
            Assert.Equal("#OK", nextResult.ResultCode);
        }
    }
}
