namespace SessionFileLib
{
    /// <summary>
    /// One target of a session: its name and product, the three windows, and the comms,
    /// dashboard and config settings. The members are fields so the loaders can fill them by ref.
    /// </summary>
    public class TargetDescriptor
    {
        public string TargetName;
        public OzProductIds productId = new OzProductIds();
        public WindowSetup comms;
        public WindowSetup dash;
        public WindowSetup config;
        public CommsSetup CommsSettings;
        public DashboardSetup DashboardSettings;
        public ConfigSetup ConfigSettings;
    }

    /// <summary>
    /// A saved window size; built as (height, width).
    /// </summary>
    public struct WSize
    {
        public int Height;
        public int Width;

        public WSize(int height, int width)
        {
            Height = height;
            Width = width;
        }
    }

    /// <summary>
    /// A saved window location.
    /// </summary>
    public struct WPoint
    {
        public int X;
        public int Y;

        public WPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
