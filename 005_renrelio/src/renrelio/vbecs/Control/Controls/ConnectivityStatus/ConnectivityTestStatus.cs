namespace renrelio.vbecs.Control.Controls.ConnectivityStatus
{
    /// <summary>
    /// State of a connection test; Unknown (the default) until one has run.
    /// </summary>
    public enum ConnectivityTestStatus
    {
        Unknown = 0,
        Testing,
        Success,
        Failed,
        Connected,
        NotConnected
    }
}
