/*
 * Holds a parameter's name, documentation, type description and annotations.
 */
using System.Collections.ObjectModel;

namespace MPPAWebServices.Areas.HelpPage.ModelDescriptions
{
    public class ParameterDescription
    {
        public ParameterDescription()
        {
            // The setter is private, so callers add to this collection rather than replacing it.
            Annotations = new Collection<ParameterAnnotation>();
        }

        public Collection<ParameterAnnotation> Annotations { get; private set; }

        public string Documentation { get; set; }

        public string Name { get; set; }

        public ModelDescription TypeDescription { get; set; }
    }
}
