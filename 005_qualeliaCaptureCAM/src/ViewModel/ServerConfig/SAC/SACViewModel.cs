/*
 * Binds SAC licenses and network ranges to the UI, writing each edited property straight through
 * to the wrapped SACLicense or SACNetworkRange and raising a change notification only when the
 * value actually differs. Each view model keeps an ErrorType and ErrorMessage pair that its
 * Validate method recomputes, first from the constructor and then after each edit to a validated
 * property. A license is invalid only when its name is empty, and a range only when its start
 * address is greater than its end address. The priority and reserved license view models each add
 * one property, read by casting the shared License field to their own license type.
 */
using System;
using System.Linq;
using System.ComponentModel;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.SAC
{
    [System.Reflection.Obfuscation]
    public abstract class SACLicenseVM : BaseBindingObject, IValidationItem
    {
        /// <summary>
        /// Shared with the derived view models, which cast it to their own license type in each
        /// getter and setter.
        /// </summary>
        public SACLicense License;

        /// <summary>
        /// Computed once per process; IsLocalClient compares ignoring case, so the upper-casing
        /// does not change its result.
        /// </summary>
        private static string LocalMachineName = Environment.MachineName.ToUpper();

        private SACErrorType _errorType;

        public string Name
        { 
            get 
            { 
                return License.Name; 
            }
            set
            {
                if (!License.Name.Equals(value))
                {
                    License.Name = value;
                    // ErrorType and ErrorMessage raise no notification of their own, so validating
                    // before raising Name lets a view refreshed by that notification see the new
                    // error state.
                    Validate();
                    RaisePropertyChanged("Name");
                }
            }
        }

        public SACErrorType ErrorType
        {
            get
            {
                return _errorType;
            }
            set
            {
                // Any value other than LicenseEmptyClientName is stored as None with an empty
                // message, so this setter only ever holds those two states.
                if (_errorType != value)
                {
                    if (value == SACErrorType.LicenseEmptyClientName)
                    {
                        ErrorMessage = Properties.Resources.SACLicenseEmptyClientName;
                        _errorType = value;
                    }
                    else
                    {
                        ErrorMessage = "";
                        _errorType = SACErrorType.None;
                    }
                }
            }
        }

        public string ErrorMessage
        {
            get;
            private set;
        }

        public bool IsLocalClient
        {
            get
            {
                // Ignores case: a license named "pc01" matches a machine named PC01.
                return string.Compare(Name, LocalMachineName, true) ==0;
            }
        }

        protected SACLicenseVM(SACLicense lic)
        {
            License = lic;
            // Runs at construction, so a license loaded with an empty name starts out with its
            // error already set.
            Validate();
        }


        protected virtual void Validate()
        {
            // Null and empty names both count as missing; a name made only of spaces passes.
            if (string.IsNullOrEmpty(Name))
                ErrorType = SACErrorType.LicenseEmptyClientName;
            else
                ErrorType = SACErrorType.None;
        }



    }


    [System.Reflection.Obfuscation]
    public class SACPriorityLicenseVM: SACLicenseVM
    {
        public int Priority
        {
            get
            {
                return ((SACPriorityLicense)License).Priority;
            }
            set
            {
                // Priority has no validation rule, so a change here does not call Validate.
                if (((SACPriorityLicense)License).Priority != value)
                {
                    ((SACPriorityLicense)License).Priority = value;
                    RaisePropertyChanged("Priority");
                }
            }
        }

        /// <summary>
        /// Pass-through for the public constructor below, which only accepts a SACPriorityLicense
        /// so the casts in Priority match the object given at construction.
        /// </summary>
        protected SACPriorityLicenseVM(SACLicense lic) : base(lic) { }

        public SACPriorityLicenseVM(SACPriorityLicense lic) : this((SACLicense)lic) { }
    }



    [System.Reflection.Obfuscation]
    public class SACReservedLicenseVM : SACLicenseVM
    {
        public bool PDALicense
        {
            get
            {
                return ((SACReservedLicense)License).PDALicense;
            }
            set
            {
                if (((SACReservedLicense)License).PDALicense != value)
                {
                    ((SACReservedLicense)License).PDALicense = value;
                    RaisePropertyChanged("PDALicense");
                }
            }
        }
        /// <summary>
        /// Pass-through for the public constructor below, which only accepts a SACReservedLicense
        /// so the casts in PDALicense match the object given at construction.
        /// </summary>
        protected SACReservedLicenseVM(SACLicense lic) : base(lic) { }

        public SACReservedLicenseVM(SACReservedLicense lic) : this((SACLicense)lic) { }
    }

    [System.Reflection.Obfuscation]
    public class SACNetworkRangeVM : BaseBindingObject, IValidationItem
    {
        /// <summary>
        /// Validate reads its From and To values, while the address properties read and write
        /// FromAddress and ToAddress.
        /// </summary>
        public SACNetworkRange Range;

        private SACErrorType _errorType;

        public string Name
        {
            get
            {
                return Range.Name;
            }
            set
            {
                // Name has no validation rule, so unlike the address setters it does not call
                // Validate.
                if (!Range.Name.Equals(value))
                {
                    Range.Name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public string FromAddress
        {
            get
            {
                return Range.FromAddress;
            }
            set
            {
                if (!Range.FromAddress.Equals(value))
                {
                    Range.FromAddress = value;
                    // Either end of the range can make the range invalid, so both address setters
                    // revalidate.
                    Validate();
                    RaisePropertyChanged("FromAddress");
                }
            }
        }

        public string ToAddress
        {
            get
            {
                return Range.ToAddress;
            }
            set
            {
                if (!Range.ToAddress.Equals(value))
                {
                    Range.ToAddress = value;
                    Validate();
                    RaisePropertyChanged("ToAddress");
                }
            }
        }

        public SACErrorType ErrorType
        {
            get
            {
                return _errorType;
            }
            set
            {
                if (_errorType != value)
                {
                    if (value == SACErrorType.RangeFromBiggerThanTo)
                    {
                        ErrorMessage = Properties.Resources.SACRangeFromBiggerThanTo;
                        _errorType = value;
                    }
                    else
                    {
                        ErrorMessage = "";
                        _errorType = SACErrorType.None;
                    }
                }
            }
        }

        public string ErrorMessage
        {
            get;
            private set;
        }

        public SACNetworkRangeVM(SACNetworkRange range)
        {
            Range = range;
            Validate();
        }

        protected virtual void Validate()
        {
            // Resetting first means a previously invalid range becomes valid unless the loop below
            // finds a larger start byte.
            ErrorType = SACErrorType.None;
            //From must be smaller (or equal) than To

            byte[] from = Range.From.GetAddressBytes();
            byte[] to = Range.To.GetAddressBytes();

            // The first byte that differs decides. Example: start bytes 10,0,5,1 against end bytes
            // 10,0,4,9 tie twice, then 5 > 4 sets RangeFromBiggerThanTo; equal addresses never
            // differ, so a single-address range passes.
            for (int i = 0; i < from.Length; i++)
            {
                if (from[i] < to[i])
                    break;

                if (from[i] > to[i])
                { 
                    ErrorType = SACErrorType.RangeFromBiggerThanTo;
                    break;
                }
            }
        }



    }



}
