/*
 * A named group of direct-setting pages together with a ushort right value. Clone copies the name
 * and clones each page, and the constructor reads the pages once into a private array.
 */
using System.Collections.Generic;
using System.Linq;
using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Data;
using SEE;
using SEE.Extensions;

namespace ucCtrl.ConfigIf.Internal.Data
{
    public class DirectSettingGroup : IDirectSettingGroup, ICloneable<DirectSettingGroup>
    {
        IString IDirectSettingGroup.Name => Name;

        #region Properties

        public IDString Name { get; }

        public ushort Right { get; private set; }

        IEnumerable<IDirectSettingPage> IDirectSettingGroup.Pages => this.Pages;

        /// <summary>
        /// Private and fixed at construction; outside code sees the pages only as the read-only
        /// interface sequence.
        /// </summary>
        private DirectSettingPage[] Pages { get; }

        #endregion

        public DirectSettingGroup(IDString name, ushort right, IEnumerable<DirectSettingPage> pages)
        {
            this.Pages = pages.ToArray();
            this.Name = name;
            this.Right = right;
        }

        public DirectSettingGroup Clone()
        {
            return new DirectSettingGroup(Name.Clone(), Right, Pages.Select(page => page.Clone()));
        }
        IDirectSettingGroup ICloneable<IDirectSettingGroup>.Clone() => Clone();
    }
}
