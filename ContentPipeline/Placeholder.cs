namespace PelteLio.ContentPipeline
{
    // SKELETON: processors and writers go here.
    internal static class Placeholder
    {
    }
}
