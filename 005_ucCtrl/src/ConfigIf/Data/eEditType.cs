namespace ucCtrl.ConfigIf.Data
	{
	/// <summary>
	/// Describes the widget to visualize and/or edit a ucCtrl property of a device
	/// </summary>
	public enum eEditType : byte
		{
		/// <summary>
		/// Simple non editable text
		/// </summary>
		TextBlock = 0,

		/// <summary>
		/// Editable text
		/// </summary>
		TextBox,

		/// <summary>
		/// Edit with a watch symbol
		/// </summary>
		WatchBox,

		/// <summary>
		/// Combobox
		/// </summary>
		ComboBox,

		/// <summary>
		/// Selectionlist
		/// </summary>
		SelectionList,

		/// <summary>
		/// Checkbox
		/// </summary>
		CheckBox,

		/// <summary>
		/// Button
		/// </summary>
		Button,

		/// <summary>
		/// RTC Time
		/// </summary>
		Time,

		/// <summary>
		/// Title
		/// </summary>
		Title,

		/// <summary>
		/// Info text
		/// </summary>
		InfoText,

		/// <summary>
		/// LED Farbe
		/// </summary>
		LEDColor,

		/// <summary>
		/// Password text
		/// </summary>
		Password,

		/// <summary>
		/// GPS map
		/// </summary>
		GpsMap,
		}
	}
