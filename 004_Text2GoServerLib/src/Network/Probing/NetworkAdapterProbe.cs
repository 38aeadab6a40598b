/*
 * Reports whether any adapter that has IP addresses has an IP connection metric of exactly 2.
 * Adapters are queried through WMI only when Windows reports that a network is present.
 */
using System;
using System.Management;
using System.Windows.Forms;

namespace Network.Probing
{
	class NetworkAdapterProbe
	{
		internal static bool HasMatchingAdapter()
		{
			// When Windows reports no network, the method returns false without running the WMI
			// query.
			bool hasAdapter = System.Windows.Forms.SystemInformation.Network;
			if (hasAdapter)
			{
				hasAdapter = false;
				ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration");
				ManagementObjectCollection results = null;
				try
				{
				results = searcher.Get();
				foreach (System.Management.ManagementObject adapter in results)
					if (adapter["ipaddress"] != null)
						if (System.Convert.ToInt32(adapter["IPConnectionMetric"]).Equals(2))
						{
							hasAdapter = true;
							break;
						}
				}
				finally
				{
				if (results != null)
					results.Dispose();
				// The searcher is disposed after the loop ends, whether by finishing, by
				// break or by an exception.
				searcher.Dispose();
				}
			}
			return hasAdapter;
		}
	}
}
