using System;
using System.Net;
using System.Diagnostics;
using System.Threading;
using System.Text;


namespace Galsabex.Payments.Core.Logging
{
	/// <summary>
	/// Represents an information event.
	/// </summary>
	/// <remarks>
	/// <p>The standard event class. This class includes more information about the event and is capable of serialising
    /// itself for use remotely. A lot of the extra bandwidth is mainly here incase there are circumstances in which the
    /// logging events from different machines or runtimes have to be correlated. For most logging needs, the SimpleEvent
    /// class will be more sufficient. Note that this class can consume quite a lot of processor time because of the requests
    /// to the runtime.</p>
	/// </remarks>
	[Serializable]
	public class Event
	{
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="timeStamp">When the event occured.</param>
        /// <param name="type">The event type.</param>
        /// <param name="level">The event level.</param>
        /// <param name="source">Description where the event originated.</param>
        /// <param name="eventObject">The logging object.</param>
        public Event(DateTime timeStamp, EventType type, EventLevel level, string source, object eventObject)
        {
            this.timeStamp_ = timeStamp;
            this.type_ = type;
            this.level_ = level;
            this.source_ = source;
            this.eventObject_ = eventObject;
            // Captured from the constructing thread, so an event must be created on the thread it
            // describes.
            this.threadId_ = Thread.CurrentThread.ManagedThreadId;
            this.processId_ = localProcessId_;
            this.machine_ = localMachine_;
        }

        /// <summary>
        /// Process ID and host name are read once per process and given to every event created
        /// here, since both lookups are costly. A failure here surfaces as
        /// TypeInitializationException on the first use of Event, which Logger.Log reports on the
        /// console.
        /// </summary>
        static Event()
        {
            Process thisProcess = System.Diagnostics.Process.GetCurrentProcess();

            localProcessId_ = thisProcess.Id;

            // Put these here because of performance considerations in getting

            localMachine_ = Dns.GetHostName();
        }
				
        /// <summary>
        /// The event timestamp
        /// </summary>
        public DateTime TimeStamp
        {
            get { return this.timeStamp_; }
        }

        /// <summary>
        /// The event machine name. Note that this is cached initially to optimise performance
        /// </summary>
        public string HostName
        {
            get { return machine_; }
        }

        /// <summary>
        /// The event process ID. Note that this element is cached.
        /// </summary>
        public int ProcessId
        {
            get { return processId_; }
        }

        /// <summary>
        /// The event thread ID
        /// </summary>
        public int ThreadId
        {
            get { return this.threadId_;}
        }

        /// <summary>
        /// The event type
        /// </summary>
        public EventType Type
        {
            get { return this.type_;}
        }

        /// <summary>
        /// The event level
        /// </summary>
        public EventLevel Level
        {
            get { return this.level_; }
        }
        
        /// <summary>
        /// The event source
        /// </summary>
        public string Source
        {
            get { return this.source_; }
        }

        /// <summary>
        /// The event object
        /// </summary>
        public object EventObject
        {
            get { return this.eventObject_; }
        }

        /// <summary>
        /// Converts this object to a string representation
        /// </summary>
        /// <returns>A string version of this instance</returns>
        public override string ToString()
        {
            // After the date and time, the line holds the host, then process and thread IDs in
            // parentheses such as (4120:9), then type, level, source and message. A null
            // eventObject makes this throw.
            StringBuilder buffer = new StringBuilder(250);
            //The calendar specified here results in this conversion to be affected by culcure settings, including 
            //the DateFormat setting which can be user defined, in control panel.
            buffer.Append(this.timeStamp_.ToString("yyyy-MM-dd, "));
            buffer.Append(this.timeStamp_.ToString("HH:mm:ss.fff, "));

            // Host name
            buffer.Append(machine_);
            buffer.Append(", ");
            buffer.Append("(");
            buffer.Append(processId_.ToString());
            buffer.Append(":");
            buffer.Append(this.threadId_.ToString());
            buffer.Append("), ");
            buffer.Append(this.type_.ToString());
            buffer.Append(", ");
            buffer.Append(this.level_.ToString());
            buffer.Append(", ");
            buffer.Append(this.source_);
            buffer.Append(", ");
            buffer.Append(this.eventObject_.ToString());
            return buffer.ToString();
        }

        /// <summary>
        /// Converts this object instance to a series of hex bytes
        /// </summary>
        /// <returns>This object as HEX bytes</returns>
        public ByteArray ToBytes()
        {
            ByteArray body = new ByteArray();

            // Starts with the same fields as SimpleEvent.ToBytes, then adds thread ID, process ID
            // and host name. Only the leading type byte tells the two layouts apart, so changes
            // here must be matched in FromBytes.
            body.Append((byte) EventEncoder.TypeID.Standard);
            body.Append(EventEncoder.LongToHex(this.timeStamp_.Ticks));
            body.Append(EventEncoder.IntToHex((int)this.type_));
            body.Append(EventEncoder.IntToHex((int)this.level_));
            EventEncoder.AppendString(body, this.source_);
            EventEncoder.AppendString(body, this.eventObject_.ToString());
            body.Append(EventEncoder.IntToHex(this.threadId_));
            body.Append(EventEncoder.IntToHex(processId_));
            EventEncoder.AppendString(body, machine_);
            return body;
        }

        /// <summary>
        /// Decodes from encoded HEX bytes into this object
        /// </summary>
        /// <param name="source">The encoded bytes</param>
        /// <returns>The object instance</returns>
        public static Event FromBytes(ByteArray source)
        {
            long timeStamp = EventEncoder.HexToLong(source, 1);

            // Convert from ticks back to value
            DateTime time = DateTime.MinValue;
            time = time.AddTicks(timeStamp);

            // Index 9 follows the type byte and the timestamp read at bytes 1 to 8.
            int index = 9;
            EventType type = (EventType) EventEncoder.GetInt(source, ref index);
            EventLevel level = (EventLevel) EventEncoder.GetInt(source, ref index);
            string description = EventEncoder.GetString(source, ref index);
            string theEvent = EventEncoder.GetString(source, ref index);
            int threadId = EventEncoder.GetInt(source, ref index);
            int processId = EventEncoder.GetInt(source, ref index);
            string hostName = EventEncoder.GetString(source, ref index);
			
            Event e = new Event(time, type, level, description, theEvent);
            e.threadId_ = threadId;
            e.processId_ = processId;
            e.machine_ = hostName;
            return e;
        }

        private DateTime timeStamp_;
        private int threadId_;
        private EventType type_;
        private EventLevel level_;
        private string source_;
        private object eventObject_;

        private string machine_;
        private int processId_;

        /// <summary>
        /// Host name and process ID of this process, read once.
        /// </summary>
        private static string localMachine_;
        private static int localProcessId_;
	}
}
