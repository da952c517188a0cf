/*
 * Direct-setting feature data as a fixed array of setting groups. Clone builds a new instance from
 * CloneDeep of the array.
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
    public sealed class FeatureDataDirectSettings : IFeatureDataDirectSettings, ICloneable<FeatureDataDirectSettings>
    {
        #region Properties

        IEnumerable<IDirectSettingGroup> IFeatureDataDirectSettings.Items => Items;

        public DirectSettingGroup[] Items { get; }

        #endregion

        #region .ctor

        public FeatureDataDirectSettings()
        {
            // Items stays null with this constructor; only the sequence constructor fills it.
            Items = null;
        }

        public FeatureDataDirectSettings(IEnumerable<DirectSettingGroup> items)
        {
            // ToArray reads the sequence once, so Items does not change if the source changes
            // later.
            Items = items.ToArray();
        }

        #endregion

        public FeatureDataDirectSettings Clone()
        {
            return new FeatureDataDirectSettings(this.Items.CloneDeep());
        }

        IFeatureData ICloneable<IFeatureData>.Clone() => Clone();
    }
}
