/*
 * Tags a class or method with a numeric feature ID; several can stack, and ProtocolBase collects
 * those on its class.
 */
using System;

namespace ucCtrl.ucCtrl.Protocol
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class FeatureAttribute : Attribute, IucCtrlFeature
    {
        public uint FeatureID
        {
            get;
        }

        public FeatureAttribute(uint featureID)
        {
            this.FeatureID = featureID;
        }
    }
}
