using System;
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// A player's resources by name, ignoring case. A resource the user never held reads as 0.
    /// </summary>
    public class User
    {
        private readonly Dictionary<string, double> resources = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);

        public double Credits
        {
            get { return GetResource("Credits").Count; }
            set { SetResource("Credits", value); }
        }

        public Resource GetResource(string name)
        {
            double count;
            resources.TryGetValue(name, out count);
            return new Resource {Name = name, Count = count};
        }

        public void SetResource(string name, double count)
        {
            resources[name] = count;
        }

        /// <summary>
        /// Adds each resource's count to what the user holds.
        /// </summary>
        public void UpdateResources(List<Resource> granted)
        {
            foreach (var resource in granted)
            {
                SetResource(resource.Name, GetResource(resource.Name).Count + resource.Count);
            }
        }
    }
}
