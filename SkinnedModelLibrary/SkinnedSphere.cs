namespace SkinnedModelLibrary
{
    /// <summary>
    /// A collision sphere that follows a bone of a skinned model, read from XML content.
    /// </summary>
    public class SkinnedSphere
    {
        public string BoneName;
        public float Radius;
        /// <summary>Distance along the bone's X axis from the bone's origin.</summary>
        public float Offset;
    }
}
