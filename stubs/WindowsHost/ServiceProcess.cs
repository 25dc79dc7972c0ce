// Stand-in for the Windows service control manager (System.ServiceProcess), which Mono does not
// implement off Windows: it lists the Win32_Service instances of the WMI stand-in's repository.
using System.Linq;
using System.Management;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController
    {
        public string ServiceName { get; private set; }

        public string DisplayName { get; private set; }

        public ServiceControllerStatus Status { get; private set; }

        public static ServiceController[] GetServices()
        {
            return new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_Service")).Get()
                .Cast<ManagementObject>()
                .Select(o => new ServiceController
                {
                    ServiceName = (string)o["Name"],
                    DisplayName = (string)o["DisplayName"],
                    Status = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), ((string)o["State"]).Replace(" ", ""), true)
                })
                .ToArray();
        }
    }
}
