namespace Engine
{
    /// <summary>
    /// An amount of a named resource, such as "Credits".
    /// </summary>
    public class Resource
    {
        public string Name { get; set; }
        public double Count { get; set; }
    }
}
