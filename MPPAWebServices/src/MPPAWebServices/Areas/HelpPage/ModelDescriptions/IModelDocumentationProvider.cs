/*
 * Contract for looking up documentation text for a reflected member or a type.
 */
using System;
using System.Reflection;

namespace MPPAWebServices.Areas.HelpPage.ModelDescriptions
{
    public interface IModelDocumentationProvider
    {
        string GetDocumentation(MemberInfo member);

        string GetDocumentation(Type type);
    }
}
