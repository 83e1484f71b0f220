namespace B1CRBridge
{
    /// <summary>
    /// Values are explicit so that COM callers can pass plain integers.
    /// </summary>
    public enum RptLoadTime
    {
        crRunTime       =   0,      // Runtime-Time loaded
        crDesignTime    =   1,      // Designtime-Time loaded
    };

    public enum ViewerStyle
    {
        layoutViewer    =   0,      // The layout viewer
        reportViewer    =   1,      // The simple viewer of Crystal Report
    };
}
