using System.Net.Http;

namespace Velvetec.WebServices
{
    /// <summary>
    /// A request body as ChangePasswordPage holds it: taken from a RequestParameter builder's
    /// StringContent and handed to CallWebService.wsCallPost as that StringContent.
    /// </summary>
    public class HeaderRequestParameter
    {
        readonly StringContent content;

        HeaderRequestParameter(StringContent content)
        {
            this.content = content;
        }

        public static implicit operator HeaderRequestParameter(StringContent content) => new HeaderRequestParameter(content);

        public static implicit operator StringContent(HeaderRequestParameter parameter) => parameter.content;
    }
}
