#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Linq;

#endregion

namespace RalleRex.Data
{
	#region Class "ValueList"

	/// <summary>
	/// Collection of text values; ToString gives a short summary for display.
	/// </summary>
	[Serializable]
	public sealed class ValueList : Collection<string>
	{
		#region Methods

		/// <summary>
		/// Gibt eine Zeichenfolge zurück die das aktuelle Objekt repräsentiert.
		/// </summary>
		/// <returns>Zeichenfolge, die das aktuelle Object darstellt.</returns>
		public override string ToString()
		{
			string sSafe = string.Format("Werteliste: {0} Elemente - ", this.Count);
			// Lists at most the first three entries; "..." marks that there are more.
			for (int nI = 0; nI < Math.Min(this.Count, 3); nI++)
			{
				if (nI == 0)
				{
					sSafe += string.Format("{0}", this[nI]);
				}
				else
				{
					sSafe += string.Format(", {0}", this[nI]);
				}
			}

			if (this.Count > 3)
			{
				sSafe += ", ...";
			}

			return (sSafe);
		}

		#endregion
	}

	#endregion
}
