namespace MPPAWebServices.Areas.HelpPage.ModelDescriptions
{
    /// <summary>
    /// Base of the help page's model descriptions.
    /// </summary>
    public abstract class ModelDescription
    {
    }
}
