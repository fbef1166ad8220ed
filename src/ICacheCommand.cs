using Microsoft.Data.Caching.AdminApi;

namespace MDCAdminTool
{
    /// <summary>
    /// An entity whose service status the commands check before they run.
    /// </summary>
    public interface ICacheCommand
    {
        ServiceStatus Status { get; }
    }

    /// <summary>
    /// An entity that adds and removes children of one type.
    /// </summary>
    public interface ICacheCommand<TChild> : ICacheCommand
    {
        void Add(TChild item);
        void Remove(TChild item);
    }
}
