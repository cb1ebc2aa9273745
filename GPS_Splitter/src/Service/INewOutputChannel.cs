using System;

namespace Service
{
	/// <summary>
	/// A channel each received line is forwarded to.
	/// </summary>
	public interface INewOutputChannel
	{
		long start();
		long stop();
		int send(string message);
		bool isRunning();
	}
}
