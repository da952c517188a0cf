/*
 * Exception types for the carrier layer, both derived from ucCtrlException. CarrierException lets
 * the caller pick the eType, while CarrierSetupException always reports eType.Error, as the bulk
 * channel does when a packet length is not a multiple of the pipe size.
 */
using System;
namespace ucCtrl.ucCtrl.Carriers
{
    public class CarrierException : ucCtrlException
    {

        public CarrierException(eType type) : base(type) { }

        public CarrierException(eType type, string Message) : base(type, Message) { }

        public CarrierException(eType type, string Message, Exception InnerExcepetion) : base(type, Message, InnerExcepetion) { }
    }

 

    public class CarrierSetupException : ucCtrlException
    {
        public CarrierSetupException() : base(eType.Error) { }
        public CarrierSetupException(string Message) : base(eType.Error, Message) { }
        public CarrierSetupException(string Message, Exception InnerExcepetion) : base(eType.Error, Message, InnerExcepetion) { }
    }

    
}
