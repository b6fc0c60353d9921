using System.Xml;
using SolvaRia.TspCommon.Model;

namespace SolvaRia.TspCommon
{
    /// <summary>
    /// The registry service's answer to RegisterClient and UpdateClient: the TAPI line given to the
    /// application, if any.
    /// </summary>
    public class RegistrationResponse
    {
        public string TapiLineName { get; set; } = string.Empty;
        public int PermanentLineId { get; set; }
        public RegistrationState RegistrationState { get; set; }

        /// <summary>
        /// Missing or unreadable attributes keep their defaults: no line name, line id 0, NotRegistered.
        /// </summary>
        public static RegistrationResponse ParseRegistrationResponse(XmlNode responseContent)
        {
            var attributes = responseContent.Attributes;
            int.TryParse(attributes?["permanentLineId"]?.Value, out var permanentLineId);
            Enum.TryParse(attributes?["registrationState"]?.Value, out RegistrationState registrationState);
            return new RegistrationResponse
            {
                TapiLineName = attributes?["tapiLineName"]?.Value ?? string.Empty,
                PermanentLineId = permanentLineId,
                RegistrationState = registrationState
            };
        }
    }
}
