/*
 * Builds a model name for a type. A non-empty ModelNameAttribute name wins; otherwise the type's
 * own name is used, and generic types are rewritten from their arguments recursively.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace MPPAWebServices.Areas.HelpPage.ModelDescriptions
{
    internal static class ModelNameHelper
    {
        // Modify this to provide custom model name mapping.
        public static string GetModelName(Type type)
        {
            // The attribute is declared with Inherited = false, so a derived type does not pick up
            // its base type's name.
            ModelNameAttribute nameAttribute = type.GetCustomAttribute<ModelNameAttribute>();
            if (nameAttribute != null && !String.IsNullOrEmpty(nameAttribute.Name))
            {
                return nameAttribute.Name;
            }

            string modelName = type.Name;
            if (type.IsGenericType)
            {
                // Format the generic type name to something like: GenericOfAgurment1AndArgument2
                Type genericType = type.GetGenericTypeDefinition();
                Type[] args = type.GetGenericArguments();
                string genericTypeName = genericType.Name;

                // Trim the generic parameter counts from the name
                genericTypeName = genericTypeName.Substring(0, genericTypeName.IndexOf('`'));
                // Each argument is named by this same method, so nested generics nest too:
                // Dictionary<string, List<int>> becomes DictionaryOfStringAndListOfInt32.
                string[] argumentTypeNames = args.Select(t => GetModelName(t)).ToArray();
                modelName = String.Format(CultureInfo.InvariantCulture, "{0}Of{1}", genericTypeName, String.Join("And", argumentTypeNames));
            }

            return modelName;
        }
    }
}
