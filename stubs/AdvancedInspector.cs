// Stand-in for the AdvancedInspector editor attributes; with no editor they only mark fields.
using System;

namespace AdvancedInspector
{
    public class InspectAttribute : Attribute
    {
        public string condition;

        public InspectAttribute() { }
        public InspectAttribute(string condition) { this.condition = condition; }
    }

    public class RestrictAttribute : Attribute
    {
        public string method;

        public RestrictAttribute(string method) { this.method = method; }
    }

    public class CollectionAttribute : Attribute { }
}
