/*
 * Writes each VTS link request and response type to its wire bytes and parses it back, checking
 * that nothing is lost. RoundTrip reads the way a session does: it takes the 16-byte header to
 * learn the body length, then parses exactly that many bytes. It then checks the type, the full
 * XML and the request ID of the rebuilt message. Further tests check that malformed bodies throw
 * InvalidVTSLinkMessageException and that the text header is validated before its length is
 * trusted.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using Galsabex.Payments.Core;
using Galsabex.Payments.VTS.R100.POSTypes;
using Galsabex.Payments.VTS.R100.VTSLinkRenderer11;
using Xunit;

namespace Galsabex.Payments.Tests
{
    public class VTSLinkMessageTests
    {
        static PromptInfo Prompt()
        {
            // The prompt text holds <, >, & and '. Every message built with it therefore checks
            // that these characters are escaped on write and restored on read.
            return new PromptInfo("Amount <due> & 'tax'", "summary", TextAlignment.AlignLeft, "info");
        }

        // Writes the message as it goes on the wire and reads it back the way a session does:
        // the 16-byte header gives the body length, then the body is parsed.
        static VTSLinkMessage RoundTrip(VTSLinkMessage message)
        {
            ByteArray wire = message.ToBytes();
            // The header is always HeaderSize (16) bytes, so the length it carries must equal the
            // total byte count minus 16.
            int length = VTSLinkHeader.MessageLength(wire.SubArray(0, VTSLinkHeader.HeaderSize));
            Assert.Equal(wire.Count - VTSLinkHeader.HeaderSize, length);
            VTSLinkMessage read = VTSLinkMessage.FromBytes(wire.SubArray(VTSLinkHeader.HeaderSize, length));
            Assert.IsType(message.GetType(), read);
            // Comparing ToXml checks every field at once. The typed asserts after each round trip
            // spot-check individual properties as parsed.
            Assert.Equal(message.ToXml(), read.ToXml());
            // Messages built without a request ID, such as the ping request, come back with an
            // empty string, so null and "" count as equal.
            Assert.Equal(message.RequestID ?? "", read.RequestID);
            return read;
        }

        [Fact]
        public void EveryRequestTypeReadsBackAsWritten()
        {
            NameValueCollection args = new NameValueCollection();
            args.Add("function", "sale");
            args.Add("amount", "12.50");
            VTSLinkStartSessionRequest start = (VTSLinkStartSessionRequest)RoundTrip(new VTSLinkStartSessionRequest("R1", "till1", "Front", args));
            Assert.Equal("till1", start.TerminalName);
            Assert.Equal("12.50", start.SessionArgs["amount"]);

            Assert.Equal(TimeSpan.FromSeconds(30), ((VTSLinkPingRequest)RoundTrip(new VTSLinkPingRequest(TimeSpan.FromSeconds(30)))).Lifetime);
            VTSLinkPrintReceiptRequest print = (VTSLinkPrintReceiptRequest)RoundTrip(new VTSLinkPrintReceiptRequest("R3", "Total 12.50\nThank you", ReceiptType.Merchant));
            Assert.Equal(ReceiptType.Merchant, print.ReceiptType);
            RoundTrip(new VTSLinkCancelDialogRequest("R4"));
            RoundTrip(new VTSLinkEndSessionRequest("R5"));
            Assert.Equal("sale", ((VTSLinkExecuteFunctionRequest)RoundTrip(new VTSLinkExecuteFunctionRequest("R6", args))).Arguments["function"]);

            VTSLinkShowMessageDialogRequest message = new VTSLinkShowMessageDialogRequest("R7", "Title", Prompt(), TimeSpan.FromSeconds(20));
            message.AppendButton(new ButtonInfo("Yes", "#OK"));
            message.AppendButton(new ButtonInfo("No", "#CANCEL"));
            message.Icon = IconType.Question;
            BeepInfo beep = new BeepInfo();
            beep.NumBeeps = 3;
            beep.BeepInterval = TimeSpan.FromSeconds(2);
            message.Beep = beep;
            VTSLinkShowMessageDialogRequest readMessage = (VTSLinkShowMessageDialogRequest)RoundTrip(message);
            // The special characters come back literally, not in escaped form.
            Assert.Equal("Amount <due> & 'tax'", readMessage.Prompt.PromptText);
            Assert.Equal(TextAlignment.AlignLeft, readMessage.Prompt.Alignment);
            Assert.Equal(3, readMessage.Beep.NumBeeps);
            Assert.Equal(2, readMessage.Buttons.Count);

            Assert.True(((VTSLinkCardSwipeDialogRequest)RoundTrip(new VTSLinkCardSwipeDialogRequest("R8", "Card", Prompt(), true, TimeSpan.FromSeconds(9)))).ManualPANEntry);

            VTSLinkInputDialogRequest input = new VTSLinkInputDialogRequest("R9", "Input", Prompt(), TimeSpan.FromSeconds(5));
            input.AppendField(new InputField("PIN", InputFieldType.Numeric, 4, 6, "0000"));
            input.AppendField(new InputField("Name", InputFieldType.Text, 0, 20, ""));
            Assert.Equal(InputFieldType.Numeric, ((InputField)((VTSLinkInputDialogRequest)RoundTrip(input)).InputFields[0]).FieldType);

            VTSLinkListDialogRequest list = new VTSLinkListDialogRequest("R10", "List", Prompt(), TimeSpan.FromSeconds(5));
            list.AppendItem("Visa");
            list.AppendItem("Cash");
            list.DefaultIndex = 1;
            // DefaultIndex is zero-based, so 1 selects the second item, "Cash".
            Assert.Equal(1, ((VTSLinkListDialogRequest)RoundTrip(list)).DefaultIndex);

            VTSLinkTableDialogRequest table = new VTSLinkTableDialogRequest("R11", "Table", Prompt(), TimeSpan.FromSeconds(5));
            TableHeaderInfo header = new TableHeaderInfo();
            header.Text = "Item";
            header.Alignment = TextAlignment.AlignRight;
            table.AppendHeader(header);
            TableCellInfo cell = new TableCellInfo();
            cell.Text = "Coffee";
            cell.Style = TableCellStyle.Negative;
            table.AppendCell(cell);
            VTSLinkTableDialogRequest readTable = (VTSLinkTableDialogRequest)RoundTrip(table);
            Assert.Equal(TextAlignment.AlignRight, ((TableHeaderInfo)readTable.Columns[0]).Alignment);
            Assert.Equal(TableCellStyle.Negative, ((TableCellInfo)readTable.Cells[0]).Style);
        }

        [Fact]
        public void EveryResponseTypeReadsBackAsWritten()
        {
            Assert.Equal("declined", ((VTSLinkStartSessionResponse)RoundTrip(new VTSLinkStartSessionResponse("R1", ResultCode.FAILED, "declined"))).ResultText);
            RoundTrip(new VTSLinkPingResponse("R2"));
            Assert.Equal(ResultCode.FAILED, ((VTSLinkPrintReceiptResponse)RoundTrip(new VTSLinkPrintReceiptResponse("R3", ResultCode.FAILED))).PrintResult);
            Assert.Equal(ResultCode.OK, ((VTSLinkCancelDialogResponse)RoundTrip(new VTSLinkCancelDialogResponse("R4", ResultCode.OK))).CancelResult);
            RoundTrip(new VTSLinkEndSessionResponse("R5"));
            NameValueCollection results = new NameValueCollection();
            results.Add("approved", "yes");
            RoundTrip(new VTSLinkExecuteFunctionResponse("R6", results));

            ArrayList data = new ArrayList();
            data.Add("1234");
            data.Add("a<b");
            VTSLinkDialogResponse dialog = (VTSLinkDialogResponse)RoundTrip(new VTSLinkDialogResponse("R7", new POSDialogResult("#OK", data)));
            Assert.Equal("#OK", dialog.Result.ResultCode);
            // ResultData is an ArrayList, so it is compared as an object array. "a<b" checks
            // escaping inside result data.
            Assert.Equal(new object[] { "1234", "a<b" }, dialog.Result.ResultData.ToArray());
        }

        [Fact]
        public void MalformedMessagesAreRejected()
        {
            // Three cases must all throw InvalidVTSLinkMessageException: an unknown request
            // element, an input dialog missing required content, and text that is not XML.
            Assert.Throws<InvalidVTSLinkMessageException>(() => VTSLinkMessage.CreateMessage("<pipa-request requestID='1'><unknown/></pipa-request>"));
            Assert.Throws<InvalidVTSLinkMessageException>(() => VTSLinkMessage.CreateMessage("<pipa-request requestID='1'><input-dialog><title>x</title></input-dialog></pipa-request>"));
            Assert.Throws<InvalidVTSLinkMessageException>(() => VTSLinkMessage.CreateMessage("not xml"));
        }

        static ByteArray Header(string text)
        {
            // Only the ASCII bytes of the text are used, with no padding, so a short header
            // reaches MessageLength at its real length.
            return new ByteArray(Encoding.ASCII.GetBytes(text));
        }

        [Fact]
        public void PipaHeaderIsCheckedBeforeItsLengthIsUsed()
        {
            // The accepted layout is "PIPA", two digits, a terminator, eight decimal length
            // digits, and the same terminator again: 4 + 2 + 1 + 8 + 1 = 16 bytes. "00000123"
            // parses to 123. Either \n or \r works, and "12" is accepted as well as "21".
            Assert.Equal(123, VTSLinkHeader.MessageLength(Header("PIPA21\n00000123\n")));
            Assert.Equal(5, VTSLinkHeader.MessageLength(Header("PIPA12\r00000005\r")));
            // AttachHeader always writes the \r form, with "00000003" for the three characters of
            // "<a>".
            Assert.Equal("PIPA21\r00000003\r<a>", VTSLinkHeader.AttachHeader("<a>"));
            // Each of these is rejected: 15 bytes, one length digit short; the wrong leading text
            // "PIPO"; mismatched terminators; the digits "09"; and a non-digit inside the length.
            Assert.Throws<ApplicationException>(() => VTSLinkHeader.MessageLength(Header("PIPA21\r0000012")));
            Assert.Throws<ApplicationException>(() => VTSLinkHeader.MessageLength(Header("PIPO21\r00000123\r")));
            Assert.Throws<ApplicationException>(() => VTSLinkHeader.MessageLength(Header("PIPA21\r00000123\n")));
            Assert.Throws<ApplicationException>(() => VTSLinkHeader.MessageLength(Header("PIPA09\r00000123\r")));
            Assert.Throws<ApplicationException>(() => VTSLinkHeader.MessageLength(Header("PIPA21\r0000x123\r")));
        }
    }
}
