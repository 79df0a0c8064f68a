using System;
using System.Text;


namespace Galsabex.Payments.Core.Logging
{
	/// <summary>
	/// Lightweight logging event
	/// </summary>
	[Serializable]
	public class SimpleEvent
	{
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="timeStamp">When the event occured.</param>
        /// <param name="type">The event type.</param>
        /// <param name="level">The event level.</param>
        /// <param name="source">Description where the event originated.</param>
        /// <param name="eventObject">The logging object.</param>
        public SimpleEvent(DateTime timeStamp, EventType type, EventLevel level, string source, object eventObject)
        {
            // eventObject must not be null, because both ToString and ToBytes call its ToString.
            this.timeStamp_ = timeStamp;
            this.type_ = type;
            this.level_ = level;
            this.source_ = source;
            this.eventObject_ = eventObject;
        }
				
        /// <summary>
        /// The event timestamp
        /// </summary>
        public DateTime TimeStamp
        {
            get { return this.timeStamp_; }
        }

        /// <summary>
        /// The event type
        /// </summary>
        public EventType Type
        {
            get { return this.type_; }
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
            StringBuilder buffer = new StringBuilder(250);
            //The calendar specified here results in this conversion to be affected by culcure settings, including 
            //the DateFormat setting which can be user defined, in control panel.
            buffer.Append(this.timeStamp_.ToString("yyyy-MM-dd, "));
            buffer.Append(this.timeStamp_.ToString("HH:mm:ss.fff, "));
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
            // Layout: type byte, timestamp ticks, type, level, then source and message as
            // length-prefixed strings. FromBytes reads the fields in this same order.
            ByteArray body = new ByteArray();

            body.Append((byte) EventEncoder.TypeID.Simple);
            body.Append(EventEncoder.LongToHex(this.timeStamp_.Ticks));
            body.Append(EventEncoder.IntToHex((int)this.type_));
            body.Append(EventEncoder.IntToHex((int)this.level_));
            EventEncoder.AppendString(body, this.source_);
            // Only the message text is encoded, so a decoded event always carries a string as
            // EventObject.
            EventEncoder.AppendString(body, this.eventObject_.ToString());
            return body;
        }

        /// <summary>
        /// Decodes from encoded HEX bytes into this object
        /// </summary>
        /// <param name="source">The encoded bytes</param>
        /// <returns>The object instance</returns>
        public static SimpleEvent FromBytes(ByteArray source)
		{
            // Decoding assumes the timestamp occupies bytes 1 to 8, which is why the remaining
            // fields start at index 9.
            long timeStamp = EventEncoder.HexToLong(source, 1);

            // Convert from ticks back to value
            DateTime time = DateTime.MinValue;
            // Adding the ticks to MinValue rebuilds the time, but DateTime.Kind is not encoded and
            // comes back as Unspecified.
            time = time.AddTicks(timeStamp);

            int index = 9;
            EventType type = (EventType) EventEncoder.GetInt(source, ref index);
            EventLevel level = (EventLevel) EventEncoder.GetInt(source, ref index);
            string description = EventEncoder.GetString(source, ref index);
            string theEvent = EventEncoder.GetString(source, ref index);
            return new SimpleEvent(time, type, level, description, theEvent);
        }

        private DateTime timeStamp_;
        private EventType type_;
        private EventLevel level_;
        private string source_;
        private object eventObject_;
	}
}
