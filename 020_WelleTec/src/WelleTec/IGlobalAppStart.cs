namespace WelleTec
{
    /// <summary>
    /// The launcher looks for exactly one exported type implementing this and calls it.
    /// </summary>
    public interface IGlobalAppStart
    {
        // Main serves as the application entry point for the module.
        int Main(string[] args);
    }
}
