namespace RalleRex.Data
{
	/// <summary>
	/// ShallowCopy and DeepCopy both return T, so implementers pass their own type.
	/// </summary>
	public interface IClone<T>
	{
		#region instance interfaces
		/// <summary>
		/// erstellt eine ShallowCopy des Objects
		/// </summary>
		/// <returns>eine lokale Kopie des Objekts</returns>
		T ShallowCopy();

		/// <summary>
		/// erstellt eine DeepCopy des Objects
		/// </summary>
		/// <returns>eine lokale Kopie des Objekts</returns>
		T DeepCopy(); 
		#endregion
	}
}
