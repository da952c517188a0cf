/*
 * Feature data snapshot of device errors: two arrays of error descriptions plus a worst severity.
 * The error count comes from the second array.
 */
using System;
using System.Collections.Generic;
using ucCtrl.control.Features;
using ucCtrl.ucCtrl.Data;

namespace ucCtrl.ucCtrl.Features
{
    public partial class DeviceErrorFeatureData : IFeatureData, SEE.ICloneable<DeviceErrorFeatureData>
    {

        private readonly DeviceErrorDescr[] _allErrors;
        /// <summary>
        /// NumError counts this array, not _allErrors, so the two counts may differ.
        /// </summary>
        private readonly DeviceErrorDescr[] _errors;

        public IEnumerable<DeviceErrorDescr> AllErrors => _allErrors;
        public IEnumerable<DeviceErrorDescr> Errors => _errors;

        public DeviceErrorSeverity WorstSeverity { get; }
        public uint NumError => (uint)_errors.Length;


        // ctor
        public DeviceErrorFeatureData(DeviceErrorDescr[] allErrors, DeviceErrorDescr[] errors, DeviceErrorSeverity worstSeverity)
        {
            // The arrays are stored as passed, not copied, so later changes by the caller show
            // through.
            _allErrors = allErrors;
            _errors = errors;
            WorstSeverity = worstSeverity;
        }

        // Clone
        IFeatureData SEE.ICloneable<IFeatureData>.Clone()
        {
            // The explicit interface form routes to the public Clone.
            return Clone();
        }

    }
}
