/*
 * Holds the settings of one entry field of a POS input dialog as plain properties. The
 * five-argument constructor sets them all at once, and the empty one keeps the defaults below.
 */
using System;

namespace Galsabex.Payments.VTS.R100.POSTypes
{
	/// <summary>
	/// One entry field of a POS input dialog.
	/// </summary>
	public class InputField
	{
		public InputField()
		{
		}

		/// <summary>
		/// The lengths are stored as given, and nothing checks that the minimum is not above the
		/// maximum or that the default value fits them.
		/// </summary>
		public InputField(string label, InputFieldType fieldType, int minFieldLength, int maxFieldLength, string defaultValue)
		{
			label_=label;
			fieldType_=fieldType;
			minFieldLength_=minFieldLength;
			maxFieldLength_=maxFieldLength;
			defaultValue_=defaultValue;
		}

		public override string ToString()
		{
			return string.Format("[Label='{0}', Type='{1}', Min='{2}', Max='{3}', Default='{4}']", 
				label_, fieldType_, minFieldLength_, maxFieldLength_, defaultValue_);
		}

		public string Label
		{
			get { return label_; }
			set { label_=value; }
		}

		public InputFieldType FieldType
		{
			get { return fieldType_; }
			set { fieldType_=value; }
		}

		public int MinFieldLength
		{
			get { return minFieldLength_; }
			set { minFieldLength_=value; }
		}

		public int MaxFieldLength
		{
			get { return maxFieldLength_; }
			set { maxFieldLength_=value; }
		}

		public string DefaultValue
		{
			get { return defaultValue_; }
			set { defaultValue_=value; }
		}

		/// <summary>
		/// A field made with the empty constructor is a Text field with an empty label and default
		/// value and both lengths zero.
		/// </summary>
		private string label_="";
		private InputFieldType fieldType_=InputFieldType.Text;
		private int minFieldLength_=0;
		private int maxFieldLength_=0;
		private string defaultValue_="";
	}
}
