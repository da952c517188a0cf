/*
 * A control with a name, brand and data type, an Event whose handlers receive the control and the
 * event, and a factory for IControlData.
 */
using ucCtrl.control.Data;

namespace ucCtrl.control
{
	public delegate void ControlEventHandler(IControl control, IControlEvent ev);

	public interface IControl : IControlEventHandler
	{
		IString Name { get; }
		IBrand Brand { get; }
        eControlDataType DataType { get; }

        event ControlEventHandler Event;

        IControlData CreateControlData(eControlDataType dataType = eControlDataType.Unknown);
    }
}
