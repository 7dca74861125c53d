/*
 * Holds the display state of one license option: whether it is licensed, demo, unlicensed or in
 * error, its quantity and how many licenses remain, and turns that into text and a colour for the
 * UI. UpdateOption, UpdateUsage and SetError with a non-empty message all raise OnOptionChanged so
 * views can refresh. A LicensesLeft of -1 marks an option with no usage count, and the usage texts
 * then stay blank.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using qualelia.CaptureCAM.Properties;
using static qualelia.CaptureCAM.Utility.FormSkinManager;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.License
{
	[Obfuscation(Feature = "rename", ApplyToMembers = true, Exclude = false)]
	public class CCLicenseOption
	{
		/// <summary>
		/// Foreground looks LicenseType up here, so a type missing from this table makes the getter
		/// throw.
		/// </summary>
		static Dictionary<LicenseOptionType, Color> licenseTypeColors = new Dictionary<LicenseOptionType, Color>()
		{
			{LicenseOptionType.NotLicensed, QualeliaColors.Red},
			{LicenseOptionType.Licensed, QualeliaColors.Green},
			{LicenseOptionType.Demo, QualeliaColors.Orange},
			{LicenseOptionType.Error, DefaultColors.ForeGroundDark},
		};
		/// <summary>
		/// Keys are the indices accepted by SetDescription; an index not listed leaves Description
		/// unchanged.
		/// </summary>
		static Dictionary<int, string> Descriptions = new Dictionary<int, string>()
		{
			{ 0, Resources.LicenseOption_Recording },
			{ 1, Resources.LicenseOption_GigE  },
			{ 4, Resources.LicenseOption_Virtual  },
			{ 5, Resources.LicenseOption_DisplayOnly  },
			{ 7, Resources.LicenseOption_PDA },
			{ 8, Resources.LicenseOption_RTSPServer }
		};

		public event EventHandler OnOptionChanged;
		public string Description { get; set; }
		public LicenseOptionType LicenseType { get; set; }
		public string Value { get; set; }
		public int Amount { get; set; }
		public int LicensesLeft { get; private set; }

		public string InUseText
		{
			get
			{
				if (!ServerIsReady)
					return Resources.LicenseOption_ServerLoading;
				// Example: Amount 5 with LicensesLeft 2 shows 3 in use; Amount 1 with LicensesLeft
				// 3 would give -2 and is clamped to 0.
				if (LicensesLeft <= -1)
					return string.Empty;
				return Math.Max(Amount - LicensesLeft, 0).ToString();
			}
		}

		public string LeftText
		{
			get
			{
				if (!ServerIsReady)
					return Resources.LicenseOption_ServerLoading;
				if (LicensesLeft <= -1)
					return string.Empty;
				return LicensesLeft.ToString();
			}
		}

		public Color Foreground => licenseTypeColors[LicenseType];

		public string DemoTextString
		{
			get
			{
				if (LicenseType != LicenseOptionType.Demo)
					return string.Empty;
				return Resources.License_OptionDemo;
			}
		}
		public bool ServerIsReady { get; set; }

		public CCLicenseOption(bool isLicensed, bool isDemo, int amount, int leftLicenses)
		{
			UpdateOption(isLicensed, isDemo, amount, leftLicenses);
		}
		public CCLicenseOption(bool isLicensed, bool isDemo)
		{
			UpdateOption(isLicensed, isDemo, isLicensed ? Resources.License_OptionLicensed : Resources.License_OptionNotLicensed);
		}

		public CCLicenseOption(string errorMsg)
		{
			SetError(errorMsg);
		}

		public void UpdateOption(bool isLicensed, bool isDemo, string value)
		{
			// A plain licensed flag counts as one license, and LicensesLeft -1 blanks the usage
			// texts.
			Amount = isLicensed ? 1 : 0;
			Value = value;
			LicensesLeft = -1;
			UpdateOption(isLicensed, isDemo);
		}

		public void UpdateOption(bool isLicensed, bool isDemo, int amount, int leftLicenses)
		{
			Value = amount.ToString();
			Amount = amount;
			// Negative counts from the caller are clamped to 0, so only the string overload can
			// produce the -1 no-count marker.
			LicensesLeft = Math.Max(leftLicenses, 0);
			UpdateOption(isLicensed, isDemo);
		}

		public void UpdateUsage(int leftLicenses)
		{
			LicensesLeft = Math.Max(leftLicenses, 0);
			OnOptionChanged?.Invoke(this, EventArgs.Empty);
		}

		private void UpdateOption(bool isLicensed, bool isDemo)
		{
			// Not licensed takes priority over the demo flag, so isDemo matters only for licensed
			// options.
			if (!isLicensed)
				LicenseType = LicenseOptionType.NotLicensed;
			else if (isDemo)
				LicenseType = LicenseOptionType.Demo;
			else
				LicenseType = LicenseOptionType.Licensed;

			OnOptionChanged?.Invoke(this, EventArgs.Empty);
		}

		public void SetError(string msg)
		{
			// Null or empty messages are ignored and raise no event, so the error constructor then
			// leaves LicenseType and Value unset.
			if (string.IsNullOrEmpty(msg))
			{
				return;
			}

			Value = msg;
			LicenseType = LicenseOptionType.Error;
			OnOptionChanged?.Invoke(this, EventArgs.Empty);
		}

		public void SetDescription(int index)
		{
			string desc = string.Empty;
			if (Descriptions.TryGetValue(index, out desc))
			{
				Description = desc;
			}
		}
	}
}
