/*
 * Attribute that overrides the model name on a class, struct or enum; ModelNameHelper uses its
 * Name when it is non-empty.
 */
using System;

namespace MPPAWebServices.Areas.HelpPage.ModelDescriptions
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, AllowMultiple = false, Inherited = false)]
    public sealed class ModelNameAttribute : Attribute
    {
        public ModelNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
