using System;

namespace qualelia.CaptureCAM.Utility.AD
{
    public enum AdHelperErrors
    {
        NotJoinedInDomain,
        BadLogin,
        DomainNotFound,
        UnknownUser,
        CurrentUserNotFound,
        UnknownError
    }

    /// <summary>
    /// A failed domain request; ErrorCode says why, JoinedDomain is the domain this computer is
    /// joined to (empty when none).
    /// </summary>
    public class AdException : Exception
    {
        public AdException(AdHelperErrors errorCode, string joinedDomain, Exception innerException)
            : base(errorCode.ToString(), innerException)
        {
            ErrorCode = errorCode;
            JoinedDomain = joinedDomain ?? string.Empty;
        }

        public AdHelperErrors ErrorCode { get; private set; }
        public string JoinedDomain { get; private set; }
    }
}
