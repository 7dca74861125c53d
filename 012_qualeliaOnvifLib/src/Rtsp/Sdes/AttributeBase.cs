/*
 * Keeps SDP attributes keyed by their type and converts their raw text to typed values on request.
 * AddAttribute stores one attribute per type under a lock. The typed properties go through
 * GetAttributeValue, which looks up the type and returns the caller's default when it is absent.
 */
using System;
using System.Collections.Generic;
using qualelia.Logging;

namespace qualelia.OnvifLib.Rtsp.Sdes
{
	class AttributeBase
	{
		private Dictionary<AttributeType, DescriptionAttribute> attributes = new Dictionary<AttributeType, DescriptionAttribute>();
		private object attributesLock = new object();
		
		public double Attribute_Framerate
		{
			get
			{
				return this.GetAttributeValue<double>(AttributeType.framerate, 0.0);
			}
		}

		public bool Attribute_ReceiveOnly
		{
			get
			{
				return this.GetAttributeValue<bool>(AttributeType.recvonly, false);
			}
		}

		public bool Attribute_SendReceive
		{
			get
			{
				return this.GetAttributeValue<bool>(AttributeType.sendrecv, false);
			}
		}

		public bool Attribute_SendOnly
		{
			get
			{
				return this.GetAttributeValue<bool>(AttributeType.sendonly, false);
			}
		}

		public string Attribute_RTPMap
		{
			get
			{
				return this.GetAttributeValue<string>(AttributeType.rtpmap, String.Empty);
			}
		}

		public string Attribute_Control
		{
			get
			{
				return this.GetAttributeValue<string>(AttributeType.control, String.Empty);
			}
		}

		public FormatAttribute Attribute_Format
		{
			get
			{
				return this.GetAttributeValue<FormatAttribute>(AttributeType.fmtp, null);
			}
		}

		/// <summary>
		/// The first attribute of each type is kept and later ones are only logged, so a second
		/// rtpmap or fmtp line on the same instance is not stored.
		/// </summary>
		public virtual void AddAttribute(DescriptionAttribute att)
		{
			if (att == null) return;

			lock (attributesLock)
			{
				if (attributes == null)
				{
					attributes = new Dictionary<AttributeType,DescriptionAttribute>();
				}
				if (!attributes.ContainsKey(att.AttributeType))
				{
					attributes.Add(att.AttributeType, att);
				}
				else
				{
					qualeliaLogger.DebugFormat("RTSP AttributeBase, found duplicate key for type {0}", att.AttributeType);
				}
			}
		}

		/// <summary>
		/// Returns false with a null attribute when the type was never added.
		/// </summary>
		public bool GetAttribute(AttributeType aType, out DescriptionAttribute att)
		{
			return attributes.TryGetValue(aType, out att);
		}

		/// <summary>
		/// T picks the conversion. A string gets the raw text, while int and double are parsed and
		/// give 0 on failure. Doubles always use en-US rules, so 29.97 reads as 29.97 on any
		/// machine culture. A bool returns true because presence is the flag, and FormatAttribute
		/// is built from the raw text. Other types go through Convert.ChangeType and fall back to
		/// the default on failure.
		/// </summary>
		protected T GetAttributeValue<T>(AttributeType aType, T defaultValue)
		{
			DescriptionAttribute tempAtt = null;
			if (!this.GetAttribute(aType, out tempAtt))
				return defaultValue;

			string rawValue = tempAtt.RawValue;
			if (typeof(T) == typeof(string))
			{
				return (T)(object)rawValue;
			}

			if (typeof(T) == typeof(int))
			{
				int integer = 0;
				int.TryParse(rawValue, out integer);

				return (T)(object)integer;
			}

			if (typeof(T) == typeof(double))
			{
				double doub = 0.0;
				double.TryParse(rawValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), out doub);
				return (T)(object)doub;
			}

			if (typeof(T) == typeof(bool))
			{
				return (T)(object)true;
			}

			if (typeof(T) == typeof(FormatAttribute))
			{
				return (T)(object)new FormatAttribute(rawValue);
			}

			try
			{
				return (T)Convert.ChangeType(rawValue, typeof(T));
			}
			catch (Exception ex)
			{
				qualeliaLogger.Log(ex);
				return defaultValue;
			}
		}
	}
}
