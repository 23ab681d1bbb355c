// Stand-in for the .NET Framework's System.AddIn.AddInAttribute, which marks the class that a host
// activates as an add-in.
namespace System.AddIn
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        public AddInAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public string Version { get; set; }

        public string Description { get; set; }

        public string Publisher { get; set; }
    }
}
