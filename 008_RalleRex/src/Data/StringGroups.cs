/*
 * An observable list of StringGroup items that shows its Count in the debugger and adds no
 * behavior.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

#endregion

namespace RalleRex.Data
{
	#region Class "StringGroups"

	[DebuggerDisplay("StringGroups ({Count})", Type = "{GetType().Name,nq}")]
	public sealed class StringGroups : ObservableCollection<StringGroup>
	{
	}

	#endregion
}
