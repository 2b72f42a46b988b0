/*
 * Stand-in for the code-map tooling helper that TodoTask365's constructor calls
 * (FlowchartUtility.AddBuildCodemapAttribute). The tool is not served and does nothing at run
 * time for the program, so neither does this.
 */
internal static class FlowchartUtility
{
    internal static void AddBuildCodemapAttribute()
    {
    }
}
