/*
 * Defines a serializable Exception subclass that adds nothing beyond the four standard
 * constructors, including the one used to rebuild an instance during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace ZALLELOR.IO.Carrier
{
   [Serializable]
   public class CarrierException : Exception
   {
      public CarrierException() { }
      public CarrierException(string message) : base(message) { }
      public CarrierException(string message, Exception inner) : base(message, inner) { }
      protected CarrierException(
       SerializationInfo info,
       StreamingContext context) : base(info, context) { }
   }
}
