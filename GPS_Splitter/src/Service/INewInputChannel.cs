using System;

namespace Service
{
	/// <summary>
	/// Called with each line an input channel receives.
	/// </summary>
	public delegate void inputDataHandler(string data);

	/// <summary>
	/// A source of NMEA lines.
	/// </summary>
	public interface INewInputChannel
	{
		event inputDataHandler inputDataEvent;
		long start();
		long stop();
	}
}
