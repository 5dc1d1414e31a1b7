namespace TelveVo.Licensor.Internal.API
{
	/// <summary>
	/// This computer's id, as the requests send it to the license server; MachineIdFactory serves
	/// it under IMachineIdFactory too.
	/// </summary>
	internal interface IComputerIdFactory
	{
		IMachineId ThisComputer { get; }
	}
}
