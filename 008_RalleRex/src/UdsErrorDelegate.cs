namespace RalleRex
{
	using System;
	using RalleRex.Protocol;
	using RalleRex.Data;

	/// <summary>
	/// definiert ein Delegat für <see cref="UdsDebug"/> Angaben
	/// </summary>
	public delegate void UdsDeviceDebugDelegate(UdsDevice oDevice, UdsDebug oDebug);

	/// <summary>
	/// definiert ein Delegat für <see cref="UdsEvent"/> Angaben
	/// </summary>
	public delegate void UdsDeviceEventDelegate(UdsDevice oDevice, UdsEvent oEvent);

	/// <summary>
	/// definiert ein Delegat für <see cref="Exception"/>
	/// </summary>
	public delegate void UdsDeviceErrorDelegate(UdsDevice oDevice, Exception oException);

	/// <summary>
	/// definiert ein Delegat für geänderte Konfigurationswerte
	/// </summary>
	public delegate void CfgValueChangedDelegate(UdsDevice oDevice, Setting oSetting, Property oProperty);

	/// <summary>
	/// definiert ein Delegat für geänderte Inhalte einer <see cref="Setting"/>
	/// </summary>
	public delegate void ContentChangedDelegate(UdsDevice oDevice, Setting oSetting);

	/// <summary>
	/// definiert ein Delegat für geänderte <see cref="Property"/> Angaben
	/// </summary>
	public delegate void PropertyChangedDelegate(UdsDevice oDevice, Setting oSetting, Property oProperty);

	/// <summary>
	/// definiert ein Delegat für geänderte <see cref="Setting"/> Angaben
	/// </summary>
	public delegate void SettingsChangedDelegate(UdsDevice oDevice, Setting oSetting);
}
