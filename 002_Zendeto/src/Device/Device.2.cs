namespace Zendeto.Device
{
    /// <summary>
    /// Every headset reports whether it is present and adds its own entries to the shared metric
    /// pool.
    /// </summary>
    internal interface Device
    {
        bool IsPresent
        {
            get;
        }
        void CreateMetrics();
    }
}
