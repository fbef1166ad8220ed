/*
 * Contract for services that can be started, stopped, restarted and report their status.
 */
using Microsoft.Data.Caching.AdminApi;

namespace MDCAdminTool
{
    public interface IServiceCommand
    {
        void Start();
        void Stop();
        void Restart();
        ServiceStatus Status { get; set; }

    }
}
