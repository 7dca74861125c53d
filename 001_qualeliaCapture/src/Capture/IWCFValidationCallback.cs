using System;
using System.ServiceModel;

namespace qualelia.Capture
{
    /// <summary>
    /// Callback through which a validation (GigE manager, grabber, encoder) reports its messages
    /// to the client that asked for it.
    /// </summary>
    public interface IWCFValidationCallback
    {
        [OperationContract(IsOneWay = true)]
        void Report(WCFValidationMessageType level, string message);

        [OperationContract(IsOneWay = true)]
        void EnterContext(bool bShowAlways, string msg, int imageIndex);

        [OperationContract(IsOneWay = true)]
        void LeaveContext();
    }
}
