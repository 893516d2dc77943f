/*
 * Holds an annotation attribute together with its documentation text.
 */
using System;

namespace MPPAWebServices.Areas.HelpPage.ModelDescriptions
{
    public class ParameterAnnotation
    {
        public Attribute AnnotationAttribute { get; set; }

        public string Documentation { get; set; }
    }
}
