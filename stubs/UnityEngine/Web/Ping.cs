// Stands in for the engine's Ping: a real ICMP echo in the background; time stays -1 without a reply.
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class Ping
	{
		volatile bool done;
		volatile int roundTrip = -1;

		public Ping(string address)
		{
			ip = address;
			Task.Run(async () =>
			{
				try
				{
					using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
					{
						System.Net.NetworkInformation.PingReply reply = await ping.SendPingAsync(address, 5000);
						if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
						{
							roundTrip = (int)reply.RoundtripTime;
							done = true;
						}
					}
				}
				catch (System.Exception)
				{
				}
			});
		}

		public string ip { get; private set; }
		public bool isDone { get { return done; } }
		public int time { get { return roundTrip; } }
	}
}
