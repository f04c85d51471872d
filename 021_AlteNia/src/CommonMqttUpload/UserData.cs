/*
 * MQTT settings: the client id and three topics, all defaulting to the same topic string.
 */
namespace AlteNia.CommonMqttUpload
{
    public class UserData
    {
        public string OrgldTopic { get; set; } = "demo/tmos";
        public string ClientId { get; set; } = "demotmos00001";
        public string ResultTopic { get; set; } = "demo/tmos";
        public string ResponseTopic { get; set; } = "demo/tmos";
    }
}
