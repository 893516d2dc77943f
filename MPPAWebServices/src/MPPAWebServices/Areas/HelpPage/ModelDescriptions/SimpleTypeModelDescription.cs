/*
 * Model description variant that adds no members beyond ModelDescription.
 */
namespace MPPAWebServices.Areas.HelpPage.ModelDescriptions
{
    public class SimpleTypeModelDescription : ModelDescription
    {
    }
}
