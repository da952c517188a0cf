/*
 * A direct-setting page is a handle plus a name, and Clone builds a new page from clones of both.
 */
using ucCtrl.ConfigIf.Data;
using ucCtrl.control.Data;
using SEE;

namespace ucCtrl.ConfigIf.Internal.Data
{
    public class DirectSettingPage : IDirectSettingPage, ICloneable<DirectSettingPage>
    {
        IString IDirectSettingPage.Name => Name;

        #region Properties
        public IDString Name { get; }

        IHandle IDirectSettingPage.Handle => Handle;

        /// <summary>
        /// The concrete UInt32Handle is public for internal code, while the interface member widens
        /// it to IHandle.
        /// </summary>
        public UInt32Handle Handle { get; }

        #endregion

        public DirectSettingPage(UInt32Handle handle, IDString name)
        {
            this.Name = name;
            this.Handle = handle;
        }

        public DirectSettingPage Clone()
        {
            return new DirectSettingPage(Handle.Clone(), Name.Clone());
        }
        IDirectSettingPage ICloneable<IDirectSettingPage>.Clone() => Clone();
    }
}
