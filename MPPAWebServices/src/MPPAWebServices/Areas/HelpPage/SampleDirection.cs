using System.Web;

namespace MPPAWebServices.Areas.HelpPage
{
    /// <summary>
    /// Indicates whether the sample is used for request or response
    /// </summary>
    public enum SampleDirection
    {
        /// <summary>
        /// Request is the zero value, so an unset direction means request.
        /// </summary>
        Request = 0,
        Response
    }
}
