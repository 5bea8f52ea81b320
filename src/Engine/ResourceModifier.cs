namespace Engine
{
    /// <summary>
    /// A configured grant: the resource's name and the amount an operation scales its payout by.
    /// </summary>
    public class ResourceModifier
    {
        public string Name { get; set; }
        public double Amount { get; set; }
    }
}
