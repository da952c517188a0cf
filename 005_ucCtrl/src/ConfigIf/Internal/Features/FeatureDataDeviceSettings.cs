/*
 * Device-setting feature data: a list of ID-tagged property entries plus an optional folder entry
 * for the device pass. The list is exposed both as List<PropertyInfo> and, through a converter
 * built over the same list, as IList<IPropertyInfo>. GetProperty looks up a property by the
 * entry's byte ID. Clone deep-clones the entries and clones DevicePass only when it is set.
 */
using System.Collections.Generic;
using System.Linq;
using ucCtrl.ConfigIf.Data;
using ucCtrl.ConfigIf.Features;
using ucCtrl.ConfigIf.Internal.Data;
using ucCtrl.control.Features;
using SEE;
using SEE.Extensions;

namespace ucCtrl.ConfigIf.Internal.Features
{
    public class FeatureDataDeviceSettings : IFeatureDataDeviceSettings, ICloneable<FeatureDataDeviceSettings>
    {
        private InterfaceList<PropertyInfo, IPropertyInfo> _listConverter;

        #region Properties

        IList<IPropertyInfo> IFeatureDataDeviceSettings.Items => this._listConverter;

        public List<PropertyInfo> Items { get; }
        IFolderInfo IFeatureDataDeviceSettings.DevicePass
        {
            get => this.DevicePass;
            set => this.DevicePass = (value as FolderInfo);
        }

        public FolderInfo DevicePass { get; set; }

        #endregion

        #region .ctor

        public FeatureDataDeviceSettings()
        {
            this.Items = new List<PropertyInfo>();
            this._listConverter = new InterfaceList<PropertyInfo, IPropertyInfo>(this.Items);
        }

        public FeatureDataDeviceSettings(IEnumerable<PropertyInfo> items)
        {
            this.Items = new List<PropertyInfo>(items);
            this._listConverter = new InterfaceList<PropertyInfo, IPropertyInfo>(this.Items);
        }

        /// <summary>
        /// Cast is lazy and the list constructor reads it, so an element that is not a PropertyInfo
        /// throws InvalidCastException there.
        /// </summary>
        public FeatureDataDeviceSettings(IEnumerable<IPropertyInfo> items) : this(items.Cast<PropertyInfo>())
        {
        }

        public FeatureDataDeviceSettings Clone()
        {
            var clone = new FeatureDataDeviceSettings(this.Items.CloneDeep());
            // DevicePass is optional; a null value stays null in the clone instead of being
            // cloned.
            if (this.DevicePass != null)
            {
                clone.DevicePass = this.DevicePass.Clone();
            }
            return clone;
        }

        #endregion

        IFeatureData ICloneable<IFeatureData>.Clone() => Clone();

        public IProperty GetProperty(byte ID)
        {
            // Returns the property of the first entry with that ID and null if none matches. With
            // two entries using ID 5, only the earlier one in the list is found.
            return (from info in this.Items where info.ID == ID select info.Property).FirstOrDefault();
        }
    }
}
