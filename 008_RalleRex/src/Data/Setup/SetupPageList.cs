/*
 * An observable list of setup pages that raises change notifications when edited.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace RalleRex.Data.Setup
{
    [Serializable]
    public sealed class SetupPageList : ObservableCollection<SetupPage>
    {
    }
}
